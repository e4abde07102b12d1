/*
 * Holds the in-memory model behind the link manager form: ShapeUpdate, SourceFile, Shape and
 * ShapeAndSourceFile objects, each kept in a dictionary, so adding an existing key returns the
 * instance already stored. Each newly stored object has its PropertyChanged routed to
 * OnContentPropertyChanged, and additions raise notifications such as AllShapes for bound views.
 * Read-only flags scan the ShapeUpdate statuses to tell whether conversions or updates are pending
 * and whether the form may quit. The running mode is read once from the global application
 * properties and then cached.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Talrotro.OfficeTools.DataModel;
using Talrotro.OfficeTools.Infrastructure.Preferences;
using NLog;

namespace Talrotro.OfficeTools.LinkManagerUI.Models
{
    public class DataMonitor : ModelBase
    {
        /// <summary>
        /// SourceFile.Create returns the shared SourceFile.EmptyObject for an empty path, so this
        /// field holds that same instance. Static initializers run in textual order, so this field
        /// and NullShape must stay above NullShapeAndSourceFile, which reads them.
        /// </summary>
        public static SourceFile NullSourceFile = SourceFile.Create("", "", DateTime.MinValue, false);
        public static Shape NullShape = Shape.Create("", "", 0, "");
        /// <summary>
        /// Because NullSourceFile is SourceFile.EmptyObject, ShapeAndSourceFile.Create returns its
        /// shared EmptyObject here. getShapeAndSourceFile hands out this sentinel instead of null.
        /// </summary>
        public static ShapeAndSourceFile NullShapeAndSourceFile = ShapeAndSourceFile.Create(NullShape, NullSourceFile, "", ShapeAndSourceFileValidationStatus.Invalid);

        /// <summary>
        /// Keyed by ShapeRef.ShapeID, compared case-sensitively.
        /// </summary>
        private Dictionary<string, ShapeUpdate> _shapeUpdates;
        /// <summary>
        /// Keyed by the lowercased FullPath, so paths that differ only in case share one entry.
        /// </summary>
        private Dictionary<string, SourceFile> _sourceFiles;
        private Dictionary<string, Shape> _shapes;
        /// <summary>
        /// One bindable list per shape ID, created on first lookup by getSourceFileListForShapeID.
        /// </summary>
        private Dictionary<string, ObservableCollection<ShapeAndSourceFile>> _shapeAndSourceFilesByShapeID;
        /// <summary>
        /// Mirrors the values of _shapeUpdates in insertion order for binding, and is created
        /// lazily by ShapeUpdatesCollection.
        /// </summary>
        private ObservableCollection<ShapeUpdate> _shapeUpdatesCollection;

        private bool _LinkManagerMode;
        /// <summary>
        /// Marks that _LinkManagerMode has been read, so the property lookup happens at most once.
        /// </summary>
        private bool _LinkManagerModeSet;

        private bool _closeFormAfterCompletion;

        private bool _userHasEngagedTheForm;

        private string _workerStatus = "";

        public DataMonitor()
        {
            _sourceFiles = new Dictionary<string, SourceFile>();
            _shapes = new Dictionary<string, Shape>();
            _shapeAndSourceFilesByShapeID = new Dictionary<string, ObservableCollection<ShapeAndSourceFile>>();
            _shapeUpdates = new Dictionary<string, ShapeUpdate>();
        }

        public ObservableCollection<ShapeUpdate> ShapeUpdatesCollection
        {
            get
            {
                if (_shapeUpdatesCollection == null)
                {
                    _shapeUpdatesCollection = new ObservableCollection<ShapeUpdate>();
                }
                return _shapeUpdatesCollection;
            }
        }

        /// <summary>
        /// Moves each ShapeUpdate one step per call: ClickForAction becomes Updating with link
        /// state ChangedTo, Updating becomes Updated, and every other status stays. A marker suffix
        /// is appended to the matching source file's path. A missing dictionary entry or null on
        /// the way is swallowed, and the status change made before the try still stands.
        /// </summary>
        public void AdvanceAllStatusesForDebugging()
        {
            foreach (ShapeUpdate su in _shapeUpdates.Values)
            {
                switch (su.CurrentShapeUpdateStatus)
                {
                    case ShapeUpdateStatus.ClickForAction:
                        su.CurrentShapeUpdateStatus = ShapeUpdateStatus.Updating;
                        su.CurrentLinkState = LinkState.ChangedTo;

                        try
                        {
                            _sourceFiles[su.CurrentFile.SourceFile.FullPath.ToLower()].FullPath += ".-._";
                        }
                        catch (Exception) { }

                        break;

                    case ShapeUpdateStatus.Updating:
                        su.CurrentShapeUpdateStatus = ShapeUpdateStatus.Updated;

                        try
                        {
                            _sourceFiles[su.NewFile.SourceFile.FullPath.ToLower()].FullPath += ".+.+";
                        }
                        catch (Exception) { }

                        break;

                    case ShapeUpdateStatus.Updated:
                        break;

                    case ShapeUpdateStatus.NoAlternative:
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Constant false; nothing in this class changes it.
        /// </summary>
        public bool RequiresUserInteraction { get { return false; } }
        /// <summary>
        /// The flag is set before the try, so if reading RunningMode throws, the result stays false
        /// and the lookup is not retried.
        /// </summary>
        public bool LinkManagerMode
        {
            get
            {
                if (!_LinkManagerModeSet)
                {
                    _LinkManagerModeSet = true;
                    try
                    {
                        if (ApplicationProperties.GlobalProperties["RunningMode"].ToString().CompareTo("LinkManager") == 0)
                        {
                            _LinkManagerMode = true;
                        }
                        else
                        {
                            _LinkManagerMode = false;
                        }
                    }
                    catch (Exception) { }
                }

                return _LinkManagerMode;
            }
        }
        /// <summary>
        /// In LinkManager mode, quitting is blocked only while some update is Updating. Otherwise
        /// it is blocked by any status other than Updated, Locked, Current or NoAction, and also
        /// when every update is Locked. Example: two Locked and one Current gives 2 of 3 locked, so
        /// the result is true. With no updates at all, 0 equals 0, so the result is false outside
        /// LinkManager mode and true inside it.
        /// </summary>
        public bool MayQuitSafely
        {
            get
            {
                bool mayQuit = true;
                int numberOfLockedFilesFoundInWorkbook = 0;
                int numberOfFilesFound = 0;

                if (LinkManagerMode)
                {
                    foreach (ShapeUpdate su in _shapeUpdates.Values)
                    {
                        ++numberOfFilesFound;
                        if (su.CurrentShapeUpdateStatus == ShapeUpdateStatus.Updating)
                        {
                            mayQuit = false;
                        }
                    }
                }
                else
                {
                    foreach (ShapeUpdate su in _shapeUpdates.Values)
                    {
                        ++numberOfFilesFound;
                        if (su.CurrentShapeUpdateStatus != ShapeUpdateStatus.Updated &&
                            su.CurrentShapeUpdateStatus != ShapeUpdateStatus.Locked &&
                            su.CurrentShapeUpdateStatus != ShapeUpdateStatus.Current &&
                            su.CurrentShapeUpdateStatus != ShapeUpdateStatus.NoAction)
                        {
                            mayQuit = false;
                        }

                        if (su.CurrentShapeUpdateStatus == ShapeUpdateStatus.Locked)
                        {
                            ++numberOfLockedFilesFoundInWorkbook;
                        }
                    }

                    if (numberOfLockedFilesFoundInWorkbook == numberOfFilesFound)
                    {
                        mayQuit = false;
                    }
                }

                return mayQuit;
            }
        }
        /// <summary>
        /// True as soon as one update is in ClickForAction and has the LinkState member ending in
        /// Ready. The loop stops at the first hit.
        /// </summary>
        public bool ConvertionsRequired
        {
            get
            {
                bool _needsUpdate = false;
                foreach (ShapeUpdate su in _shapeUpdates.Values)
                {
                    if (su.CurrentShapeUpdateStatus == ShapeUpdateStatus.ClickForAction &&
                        su.CurrentLinkState == LinkState.DealMavenReady)
                    {
                        _needsUpdate = true;
                        break;
                    }
                }
                return _needsUpdate;
            }
        }
        /// <summary>
        /// Unlike ConvertionsRequired, this ignores the update status: any update whose LinkState
        /// is the Ready or Converted member of that same group makes it true.
        /// </summary>
        public bool ConvertionsCommandRequired
        {
            get
            {
                bool _needsCommand = false;
                foreach (ShapeUpdate su in _shapeUpdates.Values)
                {
                    if (su.CurrentLinkState == LinkState.DealMavenReady
                        || su.CurrentLinkState == LinkState.DealMavenConverted)
                    {
                        _needsCommand = true;
                        break;
                    }
                }
                return _needsCommand;
            }
        }
        /// <summary>
        /// True for an update in ClickForAction unless its LinkState is the Ready or Broken member
        /// of that group. It is also true for any update in OpenWorkbook, whatever its status, and
        /// it stops at the first match.
        /// </summary>
        public bool UpdatesRequired
        {
            get
            {
                bool _needsUpdate = false;
                foreach (ShapeUpdate su in _shapeUpdates.Values)
                {
                    if ((su.CurrentShapeUpdateStatus == ShapeUpdateStatus.ClickForAction
                        && su.CurrentLinkState != LinkState.DealMavenReady
                        && su.CurrentLinkState != LinkState.DealMavenBroken)
                        || su.CurrentLinkState == LinkState.OpenWorkbook)
                    {
                        _needsUpdate = true;
                        break;
                    }
                }
                return _needsUpdate;
            }
        }

        public string WorkerStatus
        {
            get
            {
                return _workerStatus;
            }
            set
            {
                // Raises WorkerStatus on every assignment, even when the value is unchanged.
                _workerStatus = value;
                OnPropertyChanged("WorkerStatus");
            }
        }

        /// <summary>
        /// Deduplicates by ShapeRef.ShapeID. If the ID is already stored, the stored instance is
        /// returned and obj is neither subscribed nor added to ShapeUpdatesCollection, so callers
        /// continue with the returned object. A new entry goes into both the dictionary and the
        /// bindable collection, and then AllShapes is raised.
        /// </summary>
        public ShapeUpdate addShapeUpdate(ShapeUpdate obj)
        {
            ShapeUpdate candidate = obj;
            if (!_shapeUpdates.TryGetValue(obj.ShapeRef.ShapeID, out candidate))
            {
                candidate = obj;
                _shapeUpdates.Add(obj.ShapeRef.ShapeID, obj);
                obj.PropertyChanged += OnContentPropertyChanged;

                ShapeUpdatesCollection.Add(obj);

                OnPropertyChanged("AllShapes");
            }

            return candidate;
        }

        /// <summary>
        /// Returns null when nothing is stored under that exact, case-sensitive ID.
        /// </summary>
        public ShapeUpdate getShapeUpdate(string ShapeID)
        {
            ShapeUpdate ret = null;
            _shapeUpdates.TryGetValue(ShapeID, out ret);
            return ret;
        }

        /// <summary>
        /// The first registration of a path wins: a later object whose path differs only in case
        /// gets the stored instance back and is not subscribed. A null FullPath throws on ToLower.
        /// </summary>
        public SourceFile addSourceFile(SourceFile obj)
        {
            if (!_sourceFiles.ContainsKey(obj.FullPath.ToLower()))
            {
                _sourceFiles.Add(obj.FullPath.ToLower(), obj);
                obj.PropertyChanged += OnContentPropertyChanged;
                return obj;
            }
            else
            {
                return _sourceFiles[obj.FullPath.ToLower()];
            }
        }

        /// <summary>
        /// Case-insensitive lookup that matches addSourceFile's keys; returns null when absent.
        /// </summary>
        public SourceFile getSourceFile(string FullPath)
        {
            if (_sourceFiles.ContainsKey(FullPath.ToLower()))
            {
                return _sourceFiles[FullPath.ToLower()];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Same first-wins rule as addSourceFile, but the ShapeID key is case-sensitive.
        /// </summary>
        public Shape addShape(Shape obj)
        {
            if (!_shapes.ContainsKey(obj.ShapeID))
            {
                _shapes.Add(obj.ShapeID, obj);
                obj.PropertyChanged += OnContentPropertyChanged;
                return obj;
            }
            else
            {
                return _shapes[obj.ShapeID];
            }
        }

        /// <summary>
        /// Returns null when the ID is absent.
        /// </summary>
        public Shape getShape(string ShapeID)
        {
            if (_shapes.ContainsKey(ShapeID))
            {
                return _shapes[ShapeID];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Never returns null: a missing key gets a new empty list stored under it, so even a plain
        /// lookup adds an entry. Later additions to the returned list show through this map.
        /// </summary>
        public ObservableCollection<ShapeAndSourceFile> getSourceFileListForShapeID(string key)
        {
            ObservableCollection<ShapeAndSourceFile> rows = null;
            if (!_shapeAndSourceFilesByShapeID.TryGetValue(key, out rows))
            {
                rows = new ObservableCollection<ShapeAndSourceFile>();
                _shapeAndSourceFilesByShapeID[key] = rows;
            }
            return rows;
        }

        /// <summary>
        /// Compares paths case-insensitively, and if several rows match, the last one wins. When
        /// nothing matches it returns NullShapeAndSourceFile rather than null, so callers test for
        /// that sentinel. An unknown shape ID also gets an empty list created for it.
        /// </summary>
        public ShapeAndSourceFile getShapeAndSourceFile(string ShapeID, string FullPath)
        {
            ShapeAndSourceFile ret = null;

            ObservableCollection<ShapeAndSourceFile> rows = getSourceFileListForShapeID(ShapeID);

            if (rows != null)
            {
                foreach (ShapeAndSourceFile row in rows)
                {
                    if (row.SourceFile.FullPath.ToLower() == FullPath.ToLower())
                    {
                        ret = row;
                    }
                }
            }

            if (ret == null)
            {
                ret = NullShapeAndSourceFile;
            }

            return ret;
        }

        /// <summary>
        /// A row counts as present when its SourceFile == obj.SourceFile, not when paths match as
        /// in getShapeAndSourceFile. Using SourceFile instances returned by addSourceFile keeps the
        /// two consistent. A new row is appended, SourceFileList and AllShapes are raised, and the
        /// row is subscribed.
        /// </summary>
        public ShapeAndSourceFile addShapeAndSourceFile(ShapeAndSourceFile obj)
        {
            ShapeAndSourceFile ret = null;
            string key = obj.Shape.ShapeID;

            ObservableCollection<ShapeAndSourceFile> rows = getSourceFileListForShapeID(key);
            if (rows != null)
            {
                foreach (ShapeAndSourceFile row in rows)
                {
                    if (row.SourceFile == obj.SourceFile)
                    {
                        ret = row;
                    }
                }
            }

            if (ret == null)
            {
                rows.Add(obj);
                OnPropertyChanged("SourceFileList");
                OnPropertyChanged("AllShapes");
                obj.PropertyChanged += OnContentPropertyChanged;
                return obj;
            }
            else
            {
                return ret;
            }
        }

        public bool CloseFormAfterCompletion
        {
            get
            {
                return _closeFormAfterCompletion;
            }
            // Preferences are reloaded on every assignment, and the value is stored only while
            // HideFormAfterCompletion is on. Otherwise the assignment is ignored and the previous
            // value, initially false, stays.
            set
            {
                PreferencesManager.Instance.LoadPreferences();
                if (PreferencesManager.Instance.Preferences.LinkManagerPreferences.HideFormAfterCompletion)
                {
                    _closeFormAfterCompletion = value;
                }
            }
        }

        public bool UserHasEngagedTheForm
        {
            get
            {
                return _userHasEngagedTheForm;
            }
            set
            {
                _userHasEngagedTheForm = value;
            }
        }

        /// <summary>
        /// Stored children are subscribed to this handler, which passes each event to ModelBase
        /// unchanged.
        /// </summary>
        public override void OnContentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnContentPropertyChanged(sender, e);
        }
    }
}
