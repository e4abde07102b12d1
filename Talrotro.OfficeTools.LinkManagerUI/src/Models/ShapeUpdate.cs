/*
 * Holds one row of update work for a shape and announces each property change by name through
 * ModelBase. The constructor and the CurrentFile and NewFile setters subscribe
 * OnContentPropertyChanged to the shape and to the current and new pairings, so their changes are
 * relayed through this row. DataMonitor.addShapeUpdate keys each row by ShapeRef.ShapeID and also
 * subscribes to it, so a change in a file pairing reaches the store by way of the row. The lock
 * flag overrides the reported status without erasing the stored one.
 */
using System.Collections.ObjectModel;
using Talrotro.OfficeTools.DataModel;
using NLog;

namespace Talrotro.OfficeTools.LinkManagerUI.Models
{
    /// <summary>
    /// One row of update work for a shape: its current and proposed source files, candidate list,
    /// link state and progress.
    /// </summary>
    public class ShapeUpdate : ModelBase
    {
        /// <summary>
        /// Never null-checked; the constructor subscribes to it at once.
        /// </summary>
        private Shape _shapeRef;
        private ShapeAndSourceFile _currentFile;
        private ShapeAndSourceFile _newFile;
        /// <summary>
        /// Kept as the caller's collection and not subscribed, so changes to its items are not
        /// relayed through this row.
        /// </summary>
        private ObservableCollection<ShapeAndSourceFile> _sourceFileList;
        private LinkState _currentLinkState;
        /// <summary>
        /// The stored status, which the getter hides behind Locked while the row is locked.
        /// </summary>
        private ShapeUpdateStatus _currentShapeUpdateStatus;

        /// <summary>
        /// The search path and mask default to empty strings through Create; the subfolder flag is
        /// not a constructor argument and starts false.
        /// </summary>
        private string _currentSourceFileSearchPath;
        private string _currentSourceFileSearchMask;
        private bool _includeSubfoldersInCurrentSearch;

        private bool _isLockedForUpdates;

        /// <summary>
        /// Only forwards to the constructor, adding defaults so that a plain call gives empty
        /// search strings and an unlocked row.
        /// </summary>
        public static ShapeUpdate Create(Shape shapeRef, ShapeAndSourceFile currentFile, ShapeAndSourceFile newFile, ObservableCollection<ShapeAndSourceFile> sourceFileList, LinkState currentLinkState, ShapeUpdateStatus currentShapeUpdateStatus, string currentSourceFileSearchPath = "", string currentSourceFileSearchMask = "", bool isLockedForUpdates = false)
        {
            return new ShapeUpdate(shapeRef, currentFile, newFile, sourceFileList, currentLinkState, currentShapeUpdateStatus, currentSourceFileSearchPath, currentSourceFileSearchMask, isLockedForUpdates);
        }

        /// <summary>
        /// Starts empty and is set only through its property.
        /// </summary>
        private string _fileBrowserContentsWarning = "";

        public ShapeUpdate(Shape shapeRef, ShapeAndSourceFile currentFile, ShapeAndSourceFile newFile, ObservableCollection<ShapeAndSourceFile> sourceFileList, LinkState currentLinkState, ShapeUpdateStatus currentShapeUpdateStatus, string currentSourceFileSearchPath, string currentSourceFileSearchMask, bool isLockedForUpdates = false)
        {
            _shapeRef = shapeRef;
            // A null shapeRef throws NullReferenceException here.
            _shapeRef.PropertyChanged += OnContentPropertyChanged;
            _currentFile = currentFile;
            // The current and new files may be null here, so subscription is guarded.
            if (_currentFile != null)
            {
                _currentFile.PropertyChanged += OnContentPropertyChanged;
            }
            _newFile = newFile;
            if (_newFile != null)
            {
                _newFile.PropertyChanged += OnContentPropertyChanged;
            }
            _sourceFileList = sourceFileList;
            _currentLinkState = currentLinkState;
            _currentShapeUpdateStatus = currentShapeUpdateStatus;
            _currentSourceFileSearchPath = currentSourceFileSearchPath;
            _currentSourceFileSearchMask = currentSourceFileSearchMask;
            // Assigned directly, so none of the IsLockedForUpdates setter's reset logic runs and
            // no change events are raised during construction.
            _isLockedForUpdates = isLockedForUpdates;
        }

        /// <summary>
        /// Its ShapeID is the key DataMonitor uses for this row.
        /// </summary>
        public Shape ShapeRef { get { return _shapeRef; } private set { _shapeRef = value; } }
        public ShapeAndSourceFile CurrentFile
        {
            get
            {
                return _currentFile;
            }
            set
            {
                // Null is allowed both before and after; unsubscribes the old file before
                // swapping so the old file stops raising events through this row.
                if (_currentFile != null)
                {
                    _currentFile.PropertyChanged -= OnContentPropertyChanged;
                }
                _currentFile = value;
                if (_currentFile != null)
                {
                    _currentFile.PropertyChanged += OnContentPropertyChanged;
                }
                OnPropertyChanged("CurrentFile");
            }
        }
        public ShapeAndSourceFile NewFile
        {
            get
            {
                return _newFile;
            }
            set
            {
                // Null is allowed both before and after, so each side of the swap is checked.
                if (_newFile != null)
                {
                    _newFile.PropertyChanged -= OnContentPropertyChanged;
                }
                _newFile = value;
                if (_newFile != null)
                {
                    _newFile.PropertyChanged += OnContentPropertyChanged;
                }
                OnPropertyChanged("NewFile");
            }
        }
        /// <summary>
        /// Raises the event on every set, even when the value is unchanged.
        /// </summary>
        public LinkState CurrentLinkState { get { return _currentLinkState; } set { _currentLinkState = value; OnPropertyChanged("CurrentLinkState"); } }
        /// <summary>
        /// A lock overrides the stored status: while locked this reads Locked, and the stored value
        /// is kept for when the lock is released.
        /// </summary>
        public ShapeUpdateStatus CurrentShapeUpdateStatus
        {
            get
            {
                // For example, with the stored status Updated and the lock on, this returns
                // Locked, and DataMonitor.MayQuitSafely then counts the row as Locked.
                if (IsLockedForUpdates)
                {
                    return ShapeUpdateStatus.Locked;
                }
                else
                {
                    return _currentShapeUpdateStatus;
                }
            }
            set
            {
                // A set while locked still changes the stored value, but readers keep seeing
                // Locked until the lock is cleared.
                _currentShapeUpdateStatus = value;
                OnPropertyChanged("CurrentShapeUpdateStatus");
            }
        }

        public bool IsLockedForUpdates
        {
            get
            {
                return _isLockedForUpdates;
            }
            set
            {
                // Leaving a locked state while the stored status is Updating resets the row to
                // ClickForAction and NotCurrent.
                if (_isLockedForUpdates && (_currentShapeUpdateStatus == ShapeUpdateStatus.Updating))
                {
                    // The check reads only the old lock, so assigning true while already locked
                    // with Updating stored also resets the row. For example, Updating plus locked,
                    // set to false, gives ClickForAction and NotCurrent.
                    CurrentShapeUpdateStatus = ShapeUpdateStatus.ClickForAction;
                    CurrentLinkState = LinkState.NotCurrent;
                }
                // The reset above raises its own events before the lock changes, so listeners see
                // those changes first.
                _isLockedForUpdates = value;
                OnPropertyChanged("IsLockedForUpdates");
                // The effective status depends on the lock, so its change is also announced.
                OnPropertyChanged("CurrentShapeUpdateStatus");
            }
        }

        /// <summary>
        /// Returns the same collection passed to the constructor, and no setter exists.
        /// </summary>
        public ObservableCollection<ShapeAndSourceFile> SourceFileList { get { return _sourceFileList; } }
        public string CurrentSourceFileSearchPath
        {
            get
            {
                return _currentSourceFileSearchPath;
            }
            set
            {
                _currentSourceFileSearchPath = value;
                // Raises the event without checking whether the value has changed.
                OnPropertyChanged("CurrentSourceFileSearchPath");
            }
        }
        public string CurrentSourceFileSearchMask
        {
            get
            {
                return _currentSourceFileSearchMask;
            }
            set
            {
                _currentSourceFileSearchMask = value;
                OnPropertyChanged("CurrentSourceFileSearchMask");
            }
        }
        public bool IncludeSubfoldersInCurrentSearch
        {
            get
            {
                return _includeSubfoldersInCurrentSearch;
            }
            set
            {
                _includeSubfoldersInCurrentSearch = value;
                OnPropertyChanged("IncludeSubfoldersInCurrentSearch");
            }
        }
        /// <summary>
        /// Read-only for the constructor and reset by nothing shown, so a warning stays until a
        /// caller overwrites it.
        /// </summary>
        public string FileBrowserContentsWarning
        {
            get
            {
                return _fileBrowserContentsWarning;
            }
            set
            {
                _fileBrowserContentsWarning = value;
                OnPropertyChanged("FileBrowserContentsWarning");
            }
        }
    }
}
