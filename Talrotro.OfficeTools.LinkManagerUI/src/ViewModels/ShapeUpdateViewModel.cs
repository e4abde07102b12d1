using Talrotro.OfficeTools.DataModel;
using Talrotro.OfficeTools.LinkManagerUI.Models;
using Talrotro.OfficeTools.LinkManagerUI.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using LinkState = Talrotro.OfficeTools.DataModel.LinkState;

namespace Talrotro.OfficeTools.LinkManagerUI.ViewModels
{
    public class ShapeUpdateViewModel : ViewModelBase
    {
        /// <summary>
        /// Cached wrappers for the model's current and new files, resolved on first read; _newFile
        /// is reset to null whenever the model reports a NewFile change, so the next read resolves
        /// it again.
        /// </summary>
        private ShapeAndSourceFileViewModel _currentFile;
        private ShapeAndSourceFileViewModel _newFile;
        /// <summary>
        /// Recomputed from scratch on every NewestFile read; the field only holds the last result.
        /// </summary>
        private ShapeAndSourceFileViewModel newestFile;
        private ShapePriorityByUser _CurrentShapeUpdatePriority;
        private Dispatcher _myDispatcher;
        private RelayCommand _ToggleLockUpdateCommand;
        private string _proceedCommandText;
        private RelayCommand _proceedCommand;
        private RelayCommand _doUpdateCommand;
        private RelayCommand _doAddMoreFilesCommand;
        private RelayCommand _dismissFileBrowserContentsWarningCommand;
        private RelayCommand _selectCurrentCommand;
        private RelayCommand _selectNewestCommand;
        private RelayCommand updateNewestCommand;
        private RelayCommand updateCurrentCommand;
        private bool _showAllFilesToggle;
        private RelayCommand _showDirectorySelectionDialog;
        private Visibility _visibility = System.Windows.Visibility.Visible;
        private BitmapImage _originalThumbnailImage;
        private ShapeAndSourceFileViewModel _lastUpdatedFile;
        private ShapeUpdate _shapeUpdate;
        /// <summary>
        /// Debounces re-sorting: OnShapeAndSourceFileCollectionChanged stops and restarts it, so a
        /// burst of additions leads to one sort 500 ms after the last one.
        /// </summary>
        private System.Timers.Timer _sortTimer;
        /// <summary>
        /// Key of the last applied search: path, mask and the subfolder flag joined as text. The
        /// start value cannot equal a real key, because real keys end in "True" or "False", so the
        /// first search is always allowed.
        /// </summary>
        string lastFileMaskUpdate = "StartEmpty";

        public ShapeUpdateViewModel(ShapeUpdate shapeUpdate)
        {
            _shapeUpdate = shapeUpdate;
            _shapeUpdate.PropertyChanged += OnContentPropertyChanged;
            this.CurrentShapeUpdatePriority = ShapePriorityByUser.NormalPriority;

            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the sort handler is
            // marshalled back to the thread that built this object before it touches the bound
            // collection.
            _myDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            _sortTimer = new System.Timers.Timer();
            _sortTimer.Interval = 500;
            // Single-shot: the timer fires once per Start and does not repeat.
            _sortTimer.AutoReset = false;
            _sortTimer.Elapsed += (d, e) => {
                _myDispatcher.BeginInvoke((System.Action)(() => {
                    SortShapeAndSourceFileList();
                    updateShapeAndSourcefileItemVisibilities();
                    OnPropertyChanged("SourceFileList");
                }), System.Array.Empty<object>());
            };

            // The toggle is true only when the RunningMode key exists and its text compares equal
            // to "LinkManager"; any other value or a missing key gives false. At this point the
            // candidate list is not built yet, so the visibility refresh its change notification
            // triggers does nothing.
            if ((ApplicationProperties.GlobalProperties.ContainsKey("RunningMode")))
            {
                if ((ApplicationProperties.GlobalProperties["RunningMode"].ToString().CompareTo("LinkManager") == 0))
                {
                    ShowAllFilesToggle = true;
                }
                else
                {
                    ShowAllFilesToggle = false;
                }
            }
            else
            {
                ShowAllFilesToggle = false;
            }
        }

        public string ShapeName
        {
            get { return _shapeUpdate.ShapeRef.ShapeName; }
        }

        public int SlideNumber
        {
            get { return _shapeUpdate.ShapeRef.SlideNumber; }
        }

        /// <summary>
        /// Lazily resolves the current file, reading SourceFileList first (which builds the list if
        /// needed) so an existing entry with the same FullPath is reused and selection flags and
        /// events are shared with the list.
        /// </summary>
        public ShapeAndSourceFileViewModel CurrentFile
        {
            get
            {
                if ((_currentFile == null))
                {
                    if ((this.SourceFileList.Count > 0))
                    {
                        _currentFile = System.Linq.Enumerable.ToList(this.SourceFileList).Find(item => ((item.FullPath == _shapeUpdate.CurrentFile.SourceFile.FullPath)));
                    }

                    if ((_currentFile == null))
                    {
                        // No matching list entry: the model's current file gets its own wrapper,
                        // subscribed like list entries.
                        _currentFile = new ShapeAndSourceFileViewModel(_shapeUpdate.CurrentFile, this);
                        _currentFile.PropertyChanged += OnContentPropertyChanged;
                    }
                }

                return _currentFile;
            }
        }

        public ShapeAndSourceFileViewModel NewFile
        {
            get
            {
                // Stays null while the model has no new file; otherwise resolved the same way as
                // CurrentFile.
                if (((_newFile == null) && (_shapeUpdate.NewFile != null)))
                {
                    if ((this.SourceFileList.Count > 0))
                    {
                        _newFile = System.Linq.Enumerable.ToList(this.SourceFileList).Find(item =>((item.FullPath == _shapeUpdate.NewFile.SourceFile.FullPath)));
                    }

                    if ((_newFile == null))
                    {
                        _newFile = new ShapeAndSourceFileViewModel(_shapeUpdate.NewFile, this);
                        _newFile.PropertyChanged += OnContentPropertyChanged;
                    }
                }

                return _newFile;
            }
            set
            {
                // The setter only changes the view model's choice; the model's NewFile is written
                // by DoUpdate. The previous choice is mapped to the list entry with the same path
                // so that entry's IsSelectedAsNew binding refreshes; if no entry matches, nothing
                // is raised for it.
                ShapeAndSourceFileViewModel previousNewFile = _newFile;
                _newFile = value;
                if ((previousNewFile != null))
                {
                    if ((this.SourceFileList.Count > 0))
                    {
                        previousNewFile = System.Linq.Enumerable.ToList(this.SourceFileList).Find(item => ((item.FullPath == previousNewFile.FullPath)));
                    }

                    if ((previousNewFile != null))
                    {
                        previousNewFile.OnPropertyChanged("IsSelectedAsNew");
                    }
                }
                OnPropertyChanged("NewFile");
                OnPropertyChanged("ThumbnailImage");
            }
        }

        public ShapeAndSourceFileViewModel NewestFile
        {
            get
            {
                newestFile = null;
                // In the ChangedTo state the newest file is simply the chosen new file.
                if ((this.CurrentLinkState == LinkState.ChangedTo))
                {
                    newestFile = this.NewFile;
                }
                else if ((this.SourceFileList.Count > 0))
                {
                    // Scan from the first element and move only to a valid item with a strictly
                    // later LastEdit. Example: [A invalid 10:00, B valid 09:00, C valid 11:00]
                    // gives A, then C; a tie keeps the earlier item. If the result is still
                    // invalid, no newest file is reported.
                    ShapeAndSourceFileViewModel mostRecentShapeAndSourceFile = System.Linq.Enumerable.ElementAt(this.SourceFileList, 0);
                    foreach (ShapeAndSourceFileViewModel item in this.SourceFileList)
                    {
                        if (((item.ValidationStatus != Talrotro.OfficeTools.DataModel.ShapeAndSourceFileValidationStatus.Invalid) && (item._shapeAndSourceFile.SourceFile.LastEdit > mostRecentShapeAndSourceFile._shapeAndSourceFile.SourceFile.LastEdit)))
                        {
                            mostRecentShapeAndSourceFile = item;
                        }
                    }
                    if ((mostRecentShapeAndSourceFile.ValidationStatus != Talrotro.OfficeTools.DataModel.ShapeAndSourceFileValidationStatus.Invalid))
                    {
                        newestFile = mostRecentShapeAndSourceFile;
                    }
                }
                return newestFile;
            }
        }

        public Visibility NewestSourceVisibility
        {
            get
            {
                if ((this.NewestFile != null))
                {
                    return System.Windows.Visibility.Visible;
                }
                return System.Windows.Visibility.Collapsed;
            }
        }

        public string OriginalThumbnailPath
        {
            get { return _shapeUpdate.ShapeRef.OriginalThumbnailPath; }
        }

        public LinkState CurrentLinkState
        {
            get { return _shapeUpdate.CurrentLinkState; }
        }

        public ShapeUpdateStatus CurrentShapeUpdateStatus
        {
            get { return _shapeUpdate.CurrentShapeUpdateStatus; }
            set { _shapeUpdate.CurrentShapeUpdateStatus = value; }
        }

        /// <summary>
        /// Writes straight through to the model; only the dependent ToggleLockText is raised here.
        /// </summary>
        public bool IsLockedForUpdates
        {
            get { return _shapeUpdate.IsLockedForUpdates; }
            set
            {
                _shapeUpdate.IsLockedForUpdates = value;
                OnPropertyChanged("ToggleLockText");
            }
        }

        public ShapePriorityByUser CurrentShapeUpdatePriority
        {
            get { return _CurrentShapeUpdatePriority; }
            set
            {
                _CurrentShapeUpdatePriority = value;
                OnPropertyChanged("CurrentShapeUpdatePriority");
            }
        }

        /// <summary>
        /// Flips the lock flag; disabled while the update status is Updating.
        /// </summary>
        public RelayCommand ToggleLockUpdateCommand
        {
            get
            {
                if ((_ToggleLockUpdateCommand == null))
                {
                    _ToggleLockUpdateCommand = new RelayCommand((param) =>
                    {
                        if ((this.IsLockedForUpdates))
                        {
                            this.IsLockedForUpdates = false;
                        }
                        else
                        {
                            this.IsLockedForUpdates = true;
                        }
                    }, (param) => ((CurrentShapeUpdateStatus != ShapeUpdateStatus.Updating)));
                }
                return _ToggleLockUpdateCommand;
            }
        }

        /// <summary>
        /// Fixed on first read from the link state: one state gives "Convert", another "Strip Tag
        /// info", every other state "Select Source". Later link state changes do not alter the
        /// cached text.
        /// </summary>
        public string ProceedCommandText
        {
            get
            {
                if ((_proceedCommandText == null))
                {
                    if ((CurrentLinkState == LinkState.DealMavenReady))
                    {
                        _proceedCommandText = "Convert";
                    }
                    else if ((CurrentLinkState == LinkState.DealMavenBroken))
                    {
                        _proceedCommandText = "Strip Tag info";
                    }
                    else
                    {
                        _proceedCommandText = "Select Source";
                    }
                }
                return _proceedCommandText;
            }
        }

        public string ToggleLockText
        {
            get
            {
                if ((this.IsLockedForUpdates))
                {
                    return "Unlock";
                }
                return "Lock";
            }
        }

        /// <summary>
        /// Like the text, the command is chosen once by link state on first read. In the convert
        /// state it runs DoUpdate and is enabled only while the status is ClickForAction; in the
        /// default branch it pushes a view for the model and is enabled whenever the status is not
        /// the enum's default value.
        /// </summary>
        public RelayCommand ProceedCommand
        {
            get
            {
                if ((_proceedCommand == null))
                {
                    if ((this.CurrentLinkState == LinkState.DealMavenReady))
                    {
                        _proceedCommand = new RelayCommand((param) =>
                        {
                            this.DoUpdate();
                        }, (param) => ((this._shapeUpdate.CurrentShapeUpdateStatus == ShapeUpdateStatus.ClickForAction)));
                    }
                    else if ((this.CurrentLinkState == LinkState.DealMavenBroken))
                    {
                        _proceedCommand = new RelayCommand((param) =>
                        {
                        }, (param) => true);
                    }
                    else
                    {
                        _proceedCommand = new RelayCommand((param) =>
                        {
                            onPushView(_shapeUpdate);
                        }, (param) => ((CurrentShapeUpdateStatus != default(ShapeUpdateStatus))));
                    }
                }
                return _proceedCommand;
            }
        }

        /// <summary>
        /// Sets the status to Updating before handing over the new file, so listeners of the file
        /// change already see an update in progress. Does nothing while NewFile is null.
        /// </summary>
        public void DoUpdate()
        {
                if ((NewFile == null))
                {
                    return;
                }
                this._shapeUpdate.CurrentShapeUpdateStatus = ShapeUpdateStatus.Updating;
                this._shapeUpdate.NewFile = NewFile._shapeAndSourceFile;
        }

        public RelayCommand DoUpdateCommand
        {
            get
            {
                if ((_doUpdateCommand == null))
                {
                    // Starts the update and then leaves the view; enabled only while a new file is
                    // chosen.
                    _doUpdateCommand = new RelayCommand((param) =>
                    {
                        this.DoUpdate();
                        onPopView();
                    }, (param) => ((this.NewFile != null)));
                }
                return _doUpdateCommand;
            }
        }

        public RelayCommand DoAddMoreFilesCommand
        {
            get
            {
                if ((_doAddMoreFilesCommand == null))
                {
                    // Applies the edited path and mask to the model, shows all files, records the
                    // search key so the same combination is disabled next time, and clears any
                    // browser warning. The subfolder flag is part of the key, so toggling it alone
                    // re-enables the command with an unchanged path and mask.
                    _doAddMoreFilesCommand = new RelayCommand((param) =>
                    {
                        if (((this.CurrentSourceFileSearchPath != "") 
                            & (this.CurrentSourceFileSearchMask != ""))){
                            this.ShowAllFilesToggle = true;
                            _shapeUpdate.CurrentSourceFileSearchPath = this.CurrentSourceFileSearchPath;
                            _shapeUpdate.CurrentSourceFileSearchMask = this.CurrentSourceFileSearchMask;
                            this.lastFileMaskUpdate = this.CurrentSourceFileSearchPath + this.CurrentSourceFileSearchMask + this.IncludeSubfoldersInCurrentSearch.ToString();
                            this.FileBrowserContentsWarning = "";
                        }
                    }, (param) =>
                    {
                        // Enabled only with a non-empty path and mask, a mask accepted by the
                        // filename validation rule, and a key different from the last applied one.
                        return ((this.CurrentSourceFileSearchPath != "")
                               & (this.CurrentSourceFileSearchMask != "")
                               && ExcelFilenameValidationRule.ValidateStr(this._currentSourceFileSearchMask)
                               && (this.lastFileMaskUpdate.CompareTo(this.CurrentSourceFileSearchPath + this.CurrentSourceFileSearchMask + this.IncludeSubfoldersInCurrentSearch.ToString()) != 0));
                    });
                }
                return _doAddMoreFilesCommand;
            }
        }

        public RelayCommand DismissFileBrowserContentsWarningCommand
        {
            get
            {
                if ((_dismissFileBrowserContentsWarningCommand == null))
                {
                    // Clears the warning through the property, which also hides it; enabled only
                    // while a warning is present.
                    _dismissFileBrowserContentsWarningCommand = new RelayCommand((param) => {
                        this.FileBrowserContentsWarning = "";
                    }, (param) =>
                    {
                        return ((this.FileBrowserContentsWarning != ""));
                    });
                }
                return _dismissFileBrowserContentsWarningCommand;
            }
        }

        /// <summary>
        /// Explains why DoAddMoreFilesCommand is disabled, testing the same conditions as its
        /// CanExecute and in the same order.
        /// </summary>
        public string DoAddMoreFilesTooltip
        {
            get
            {
                if ((CurrentSourceFileSearchPath == "" || CurrentSourceFileSearchMask == ""))
                {
                    return "The Search Folder and File mask cannot be empty";
                }
                else if ((!ExcelFilenameValidationRule.ValidateStr(this._currentSourceFileSearchMask)))
                {
                    return "A valid extension should be specified in the File mask.";
                }
                else if ((this.lastFileMaskUpdate.CompareTo(this.CurrentSourceFileSearchPath + this.CurrentSourceFileSearchMask + this.IncludeSubfoldersInCurrentSearch.ToString()) == 0))
                {
                    return "The current Search Folder/File mask combination was just evaluated.";
                }
                return "Click to refresh the list with new source files.";
            }
        }

        public RelayCommand SelectCurrentCommand
        {
            get
            {
                if ((_selectCurrentCommand == null))
                {
                    // First looks for a list entry whose path equals the current file's path
                    // exactly and marks it selected if it is valid.
                    _selectCurrentCommand = new RelayCommand((param) =>
                    {
                        if ((this.SourceFileList.Count > 0))
                        {
                            ShapeAndSourceFileViewModel save_SelectCurrent = System.Linq.Enumerable.ToList(this.SourceFileList).Find(item => ((item.FullPath.CompareTo(this.CurrentFile.FullPath) == 0)));
                            if ((save_SelectCurrent != null) && (save_SelectCurrent.ValidationStatus != Talrotro.OfficeTools.DataModel.ShapeAndSourceFileValidationStatus.Invalid))
                            {
                                save_SelectCurrent.IsSelectedAsNew = true;
                            }
                            else
                            {
                                // Fallback: the current file's name placed under the model's
                                // applied search folder, not the edited path held here, compared
                                // ignoring case. Example: current "X\\a.xls" with search folder
                                // "Y" looks for "y\\a.xls" in lower case.
                                string tmpFullPath = this._shapeUpdate.CurrentSourceFileSearchPath + "\\" + System.IO.Path.GetFileName(this.CurrentFile.FullPath);
                                save_SelectCurrent = System.Linq.Enumerable.ToList(this.SourceFileList).Find(item => ((item.FullPath.ToLower().CompareTo(tmpFullPath.ToLower()) == 0)));
                                if((save_SelectCurrent != null))
                                    if ((save_SelectCurrent.ValidationStatus != Talrotro.OfficeTools.DataModel.ShapeAndSourceFileValidationStatus.Invalid))
                                    {
                                        save_SelectCurrent.IsSelectedAsNew = true;
                                    }
                            }
                        }
                        // Independently of the list lookup, a valid current file becomes the new
                        // file and is marked selected; an invalid current file leaves NewFile
                        // unchanged.
                        if ((this.CurrentFile.ValidationStatus != Talrotro.OfficeTools.DataModel.ShapeAndSourceFileValidationStatus.Invalid))
                        {
                            this.NewFile = this.CurrentFile;
                            this.NewFile.IsSelectedAsNew = true;
                        }
                    }, (param) => ((true)));
                }
                return _selectCurrentCommand;
            }
        }

        public RelayCommand SelectNewestCommand
        {
            get
            {
                if ((_selectNewestCommand == null))
                {
                    // Same scan as NewestFile, but the result is only marked through its
                    // IsSelectedAsNew flag; NewFile is not assigned here.
                    _selectNewestCommand = new RelayCommand((param) =>
                    {
                        if ((this.SourceFileList.Count > 0))
                        {
                            ShapeAndSourceFileViewModel mostRecentShapeAndSourceFile = System.Linq.Enumerable.ElementAt(this.SourceFileList, 0);
                            foreach (ShapeAndSourceFileViewModel item in this.SourceFileList)
                            {
                                if (((item.ValidationStatus != Talrotro.OfficeTools.DataModel.ShapeAndSourceFileValidationStatus.Invalid) && (item._shapeAndSourceFile.SourceFile.LastEdit > mostRecentShapeAndSourceFile._shapeAndSourceFile.SourceFile.LastEdit)))
                                {
                                    mostRecentShapeAndSourceFile = item;
                                }
                            }
                            if ((mostRecentShapeAndSourceFile.ValidationStatus != Talrotro.OfficeTools.DataModel.ShapeAndSourceFileValidationStatus.Invalid))
                            {
                                mostRecentShapeAndSourceFile.IsSelectedAsNew = true;
                            }
                        }
                    }, (param) => ((this.SourceFileList.Count > 0)));
                }
                return _selectNewestCommand;
            }
        }

        public RelayCommand UpdateNewestCommand
        {
            get
            {
                if ((updateNewestCommand == null))
                {
                    // Selection must run before DoUpdate, which reads NewFile; if no new file
                    // results, DoUpdate returns without changing the status.
                    this.updateNewestCommand = new RelayCommand((param) =>
                    {
                        this.SelectNewestCommand.Execute(this);
                        this.DoUpdate();
                    }, (param) => ((this.SelectNewestCommand.CanExecute(this))));
                }
                return updateNewestCommand;
            }
        }

        public RelayCommand UpdateCurrentCommand
        {
            get
            {
                if ((updateCurrentCommand == null))
                {
                    // Same pairing for the current file; since SelectCurrentCommand is always
                    // enabled, so is this command.
                    this.updateCurrentCommand = new RelayCommand((param) =>
                    {
                        this.SelectCurrentCommand.Execute(this);
                        this.DoUpdate();
                    }, (param) => ((this.SelectCurrentCommand.CanExecute(this))));
                }
                return updateCurrentCommand;
            }
        }

        /// <summary>
        /// Raising the change runs updateShapeAndSourcefileItemVisibilities through the
        /// OnPropertyChanged override.
        /// </summary>
        public bool ShowAllFilesToggle
        {
            get { return _showAllFilesToggle; }
            set
            {
                _showAllFilesToggle = value;
                OnPropertyChanged("ShowAllFilesToggle");
            }
        }

        public RelayCommand ShowDirectorySelectionDialog
        {
            get
            {
                if ((_showDirectorySelectionDialog == null))
                {
                    // Only an OK result replaces the search path; the new path stays local until
                    // DoAddMoreFilesCommand applies it to the model.
                    _showDirectorySelectionDialog = new RelayCommand((param) =>
                    {

                        // Initializes a new instance of FolderBrowserDialogEx
                        FolderBrowserDialogEx dialog = new FolderBrowserDialogEx();
                        System.Windows.Forms.FolderBrowserDialog overalldialog = new System.Windows.Forms.FolderBrowserDialog();


                        // Assigns a description
                        dialog.Description = "Select a folder for additional Source Workbooks";

                        // Hides the 'Make New Folder' button
                        dialog.ShowNewFolderButton = false;

                        // Allows editing if using an EditBox
                        dialog.ShowEditBox = true;

                        // The initial selected path - should not be required as we reset
                        // it if the selection is 'OK' - see below
                        dialog.SelectedPath = CurrentSourceFileSearchPath;

                        // Specifies that the EditBox shows the full path 
                        dialog.ShowFullPathInEditBox = true;

                        // Shows the dialog and captures return value
                        if (dialog.ShowDialog() ==  System.Windows.Forms.DialogResult.OK)
                        {
                            // 'OK'
                            CurrentSourceFileSearchPath = dialog.SelectedPath;
                        }

                    });
                }
                return _showDirectorySelectionDialog;
            }
        }
        /// <summary>
        /// Raises a change only when the value actually differs.
        /// </summary>
        public Visibility Visibility
        {
            get
            {
                return _visibility;
            }
            set
            {
                if ((_visibility != value))
                {
                    _visibility = value;
                    OnPropertyChanged("Visibility");
                }
            }
        }

        /// <summary>
        /// Hidden rather than Collapsed, so the progress indicator keeps its layout space when not
        /// shown.
        /// </summary>
        public Visibility UpdateProgressVisibility
        {
            get
            {
                if ((CurrentShapeUpdateStatus == ShapeUpdateStatus.Updating))
                {
                    return System.Windows.Visibility.Visible;
                }
                return Visibility.Hidden;
            }
        }

        /// <summary>
        /// An empty path gives the no-preview image. A null image or the waiting icon triggers a
        /// load attempt: the runtime cache first, then a direct load for .png, or a background
        /// rasterisation for .emf. Any other extension leaves the image null.
        /// </summary>
        public BitmapImage OriginalThumbnailImage
        {
            get
            {
                if (((this._originalThumbnailImage == null) && (OriginalThumbnailPath == "")))
                {
                    this._originalThumbnailImage = ResourceUtil.NoPreviewShapeImg;
                }
                else if ((this._originalThumbnailImage == null || ReferenceEquals(_originalThumbnailImage, ResourceUtil.WaitingIconImg) ))
                {
                    object rImg = RuntimeResourceCache.GetResource(OriginalThumbnailPath);
                    if (rImg != null)
                    {
                        _originalThumbnailImage = (BitmapImage)rImg;
                        return _originalThumbnailImage;
                    }

                    // True when the lower-cased path ends in ".png". Example: "thumb.PNG" has
                    // length 9 and its last ".png" starts at index 5 = 9 - 4.
                    if ((OriginalThumbnailPath.ToLower().LastIndexOf(".png") == OriginalThumbnailPath.Length - 4))
                    {
                        this._originalThumbnailImage = new BitmapImage(new Uri(OriginalThumbnailPath, UriKind.RelativeOrAbsolute));
                        if ((this._originalThumbnailImage != null))
                        {
                            RuntimeResourceCache.SetResource(OriginalThumbnailPath, _originalThumbnailImage);
                        }
                    }
                    else if ((OriginalThumbnailPath.ToLower().LastIndexOf(".emf") == OriginalThumbnailPath.Length - 4))
                    {
                        // The waiting icon stands in until the background task delivers the image,
                        // which keeps ShowAnimatedWaiting true meanwhile.
                        this._originalThumbnailImage = ResourceUtil.WaitingIconImg;
                        HelperTaskDispatcher.EnqueueHighPriorityTask(
                        new Talrotro.Util.Threading.CommandAdapter.ExecuteDelegate(() =>
                        {
                            // Any failure in loading, scaling or encoding is caught here, so the
                            // waiting icon stays in place and nothing is cached.
                            try
                            {
                                Bitmap tmpImg = null;
                                bool goodImageLoaded = false;
                                try
                                {
                                    // it looks like that if I load a corrupted emf, it load right the image from a precedently loaded sane EMF file.
                                    // in order to avoid that, I need to copy it.
                                    var im = System.Drawing.Image.FromFile(OriginalThumbnailPath);
                                    // Caps the longest side at 1000 pixels while keeping the
                                    // aspect ratio. Example: 2000x500 gives scale 0.5 and
                                    // 1000x250; 800x600 keeps scale 1.
                                    float maxSize = 1000;
                                    float scale = 1;
                                    float imgMaxs= System.Math.Max(im.Width, im.Height);
                                    if (maxSize < imgMaxs)
                                    {
                                        scale = maxSize / imgMaxs;
                                    }
                                    tmpImg = new Bitmap(im, new System.Drawing.Size((int)(scale * im.Width), (int)(scale * im.Height)));

                                    // Redraws the metafile onto a white background, so transparent
                                    // regions become white in the bitmap.
                                    var graph = Graphics.FromImage(tmpImg);
                                    graph.Clear(System.Drawing.Color.White);
                                    graph.DrawImage(im, 0, 0, scale * im.Width, scale * im.Height);
                                    graph.Dispose();
                                    im.Dispose();
                                    goodImageLoaded = true;
                                }
                                catch (Exception ex)
                                {
                                    throw ex;
                                }
                                // The GDI+ bitmap is encoded to PNG in memory and disposed on the
                                // worker thread; only the byte stream crosses to the UI thread,
                                // where the WPF image is created.
                                MemoryStream ms = new MemoryStream();
                                tmpImg.Save(ms, ImageFormat.Png);
                                tmpImg.Dispose();
                                _myDispatcher.BeginInvoke((System.Action)(() =>
                                {
                                    var bi = new BitmapImage();
                                    bi.BeginInit();
                                    ms.Seek(0, SeekOrigin.Begin);
                                    bi.StreamSource = ms;
                                    // OnLoad makes EndInit read the whole stream, so closing it
                                    // afterwards does not affect the image.
                                    bi.CacheOption = BitmapCacheOption.OnLoad;
                                    bi.EndInit();
                                    ms.Seek(0, SeekOrigin.Begin);
                                    bi.DecodePixelHeight = 100;
                                    ms.Close();
                                    this._originalThumbnailImage = bi;
                                    // ThumbnailImage is raised because it falls back to this image
                                    // while no file has been updated.
                                    OnPropertyChanged("ThumbnailImage");
                                    // we can cache the EMF only if we loaded something good
                                    if (goodImageLoaded)
                                    {
                                        RuntimeResourceCache.SetResource(OriginalThumbnailPath, _originalThumbnailImage);
                                    }
                                }), System.Array.Empty<object>());
                            }
                            catch (Exception)
                            {
                            }
                        }));
                    }
                }
                return _originalThumbnailImage;
            }
        }

        public ShapeAndSourceFileViewModel LastUpdatedFile
        {
            get { return _lastUpdatedFile; }
            // Set from OnContentPropertyChanged when the model reports Updated; after that
            // ThumbnailImage shows this file's thumbnail instead of the original.
            set
            {
                _lastUpdatedFile = value;
                OnPropertyChanged("ThumbnailImage");
            }
        }

        public virtual BitmapImage ThumbnailImage
        {
            get
            {
                if ((LastUpdatedFile != null))
                {
                    // Reference check against the shared placeholder. While the updated file still
                    // shows it, each read starts a thread that waits one second and re-raises
                    // ThumbnailImage, so bound views read again about once per second until a real
                    // thumbnail arrives.
                    if ((LastUpdatedFile.ThumbnailImage == ResourceUtil.NoPreviewShapeImg))
                    {
                        (new Thread(new ThreadStart(() => {
                            Thread.Sleep(1000);
                            _myDispatcher.BeginInvoke((System.Action)(() =>
                            {
                                OnPropertyChanged("ThumbnailImage");
                            }), System.Array.Empty<object>());
                        }))).Start();
                    }
                    return LastUpdatedFile.ThumbnailImage;
                }
                return OriginalThumbnailImage;
            }
        }

        /// <summary>
        /// Re-raised through the OnPropertyChanged override whenever ThumbnailImage is raised.
        /// </summary>
        public virtual bool ShowAnimatedWaiting
        {
            get
            {
                return ReferenceEquals(this.ThumbnailImage, ResourceUtil.WaitingIconImg);
            }
        }

        /// <summary>
        /// The warning text lives on the model; setting it raises both the text and its visibility.
        /// </summary>
        public string FileBrowserContentsWarning
        {
            get { return _shapeUpdate.FileBrowserContentsWarning; } 
            set {
                _shapeUpdate.FileBrowserContentsWarning = value;
                OnPropertyChanged("FileBrowserContentsWarning");
                OnPropertyChanged("FileBrowserContentsWarningVisibility");
            }
        }

        public Visibility FileBrowserContentsWarningVisibility
        {
            get
            {
                if ((this._shapeUpdate.FileBrowserContentsWarning.CompareTo("") != 0))
                {
                    return System.Windows.Visibility.Visible;
                }
                return Visibility.Hidden;
            }
        }

        /// <summary>
        /// Detaches from the model and disposes the cached current and new file wrappers, which may
        /// also be entries of the candidate list.
        /// </summary>
        public override void Dispose()
        {
            _shapeUpdate.PropertyChanged -= OnContentPropertyChanged;
            if ((_currentFile != null))
            {
                _currentFile.Dispose();
            }

            if ((_newFile != null))
            {
                _newFile.Dispose();
            }

            base.Dispose();
        }

        /// <summary>
        /// View models mirroring the model's source file list, in sorted order.
        /// </summary>
        ObservableCollection<ShapeAndSourceFileViewModel> _shapeAndSourceFileListVM;
        public ObservableCollection<ShapeAndSourceFileViewModel> SourceFileList
        {
            get
            {
                // Built once: every model item gets a wrapper subscribed to
                // OnContentPropertyChanged, the list is sorted and filtered, and only then is the
                // model's collection watched for additions.
                if ((_shapeAndSourceFileListVM == null))
                {
                    _shapeAndSourceFileListVM = new ObservableCollection<ShapeAndSourceFileViewModel>();
                    foreach (ShapeAndSourceFile item in _shapeUpdate.SourceFileList)
                    {
                        ShapeAndSourceFileViewModel tmpVM = null;
                        _shapeAndSourceFileListVM.Add(tmpVM = (new ShapeAndSourceFileViewModel(item, this)));
                        tmpVM.PropertyChanged -= OnContentPropertyChanged;
                        tmpVM.PropertyChanged += OnContentPropertyChanged;
                    }
                    SortShapeAndSourceFileList();
                    updateShapeAndSourcefileItemVisibilities();
                    this._shapeUpdate.SourceFileList.CollectionChanged += OnShapeAndSourceFileCollectionChanged;
                }
                return _shapeAndSourceFileListVM;
            }
        }

        /// <summary>
        /// Orders valid entries before invalid ones; within each group newer LastEdit comes first,
        /// and equal times fall back to a case-insensitive file name comparison. Example: valid A
        /// 10:00, valid "b" 10:00, invalid C 12:00 sorts as A, b, C.
        /// </summary>
        private class ListItemComparer : IComparer<ShapeAndSourceFileViewModel>
        {
            #region IComparer<ShapeAndSourceFile> Members

            public int Compare(ShapeAndSourceFileViewModel x, ShapeAndSourceFileViewModel y)
            {
                if ((x.ValidationStatus != ShapeAndSourceFileValidationStatus.Invalid && y.ValidationStatus != ShapeAndSourceFileValidationStatus.Invalid))
                {
                    if ((x._shapeAndSourceFile.SourceFile.LastEdit > y._shapeAndSourceFile.SourceFile.LastEdit))
                    {
                        return -1;
                    }
                    else if ((x._shapeAndSourceFile.SourceFile.LastEdit == y._shapeAndSourceFile.SourceFile.LastEdit))
                    {
                        return string.Compare(x._shapeAndSourceFile.SourceFile.FileName, y._shapeAndSourceFile.SourceFile.FileName, true);
                    }
                    return 1;
                }
                else if (x.ValidationStatus == ShapeAndSourceFileValidationStatus.Invalid && y.ValidationStatus == ShapeAndSourceFileValidationStatus.Invalid)
                {
                    if (x._shapeAndSourceFile.SourceFile.LastEdit > y._shapeAndSourceFile.SourceFile.LastEdit)
                    {
                        return -1;
                    }
                    else if (x._shapeAndSourceFile.SourceFile.LastEdit == y._shapeAndSourceFile.SourceFile.LastEdit)
                    {
                        return string.Compare(x._shapeAndSourceFile.SourceFile.FileName, y._shapeAndSourceFile.SourceFile.FileName, true);
                    }
                    return 1;
                }
                else if (x.ValidationStatus != ShapeAndSourceFileValidationStatus.Invalid && y.ValidationStatus == ShapeAndSourceFileValidationStatus.Invalid)
                {
                    return -1;
                }
                return 1;
            }

            #endregion
        }

        /// <summary>
        /// Handles additions only: events without new items, such as removals or resets, return at
        /// once. New wrappers are appended unsorted, and the debounce timer puts them in order
        /// later.
        /// </summary>
        public void OnShapeAndSourceFileCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if ((e.NewItems == null))
            {
                return;
            }
            foreach (ShapeAndSourceFile item in e.NewItems)
            {
                ShapeAndSourceFileViewModel tmpVM = null;
                _shapeAndSourceFileListVM.Add(tmpVM = (new ShapeAndSourceFileViewModel(item, this)));
                tmpVM.PropertyChanged -= OnContentPropertyChanged;
                tmpVM.PropertyChanged += OnContentPropertyChanged;
            }
            if (e.NewItems.Count > 0)
            {
                _sortTimer.Stop();
                _sortTimer.Start();
            }
        }

        /// <summary>
        /// The collection is copied, sorted and refilled, so bound views see one reset followed by
        /// one add per item.
        /// </summary>
        private void SortShapeAndSourceFileList()
        {
            List<ShapeAndSourceFileViewModel> sortedItems = System.Linq.Enumerable.ToList(_shapeAndSourceFileListVM);
            sortedItems.Sort(new ListItemComparer());
            this._shapeAndSourceFileListVM.Clear();
            sortedItems.ForEach(item =>
            {
                this._shapeAndSourceFileListVM.Add(item);
            });
        }

        /// <summary>
        /// With ShowAllFilesToggle off the two conditions reduce to this: in ClickForAction status
        /// an item is collapsed when it is older than the current file; in any other status it is
        /// collapsed when a new file is chosen and the item is older than that file. Example:
        /// ClickForAction, current 10:00, an item at 09:00 is collapsed and one at 10:00 stays
        /// visible.
        /// </summary>
        private void updateShapeAndSourcefileItemVisibilities()
        {
            if (_shapeAndSourceFileListVM != null)
            {
                foreach (ShapeAndSourceFileViewModel item in _shapeAndSourceFileListVM)
                {
                    if ((!ShowAllFilesToggle))
                    {
                        if (((this.CurrentShapeUpdateStatus != ShapeUpdateStatus.ClickForAction) || (item._shapeAndSourceFile.SourceFile.LastEdit < this.CurrentFile._shapeAndSourceFile.SourceFile.LastEdit)))
                        {
                            if (((this.CurrentShapeUpdateStatus == ShapeUpdateStatus.ClickForAction) || (this.NewFile != null && item._shapeAndSourceFile.SourceFile.LastEdit < this.NewFile._shapeAndSourceFile.SourceFile.LastEdit)))
                            {
                                item.Visibility = System.Windows.Visibility.Collapsed;
                                continue;
                            }
                        }
                    }
                    item.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Taken from the model on first read; edits stay local until DoAddMoreFilesCommand applies
        /// them.
        /// </summary>
        string _currentSourceFileSearchMask;
        public string CurrentSourceFileSearchMask
        { 
            get {
                if ((this._currentSourceFileSearchMask == null) )
                {
                    this._currentSourceFileSearchMask = this._shapeUpdate.CurrentSourceFileSearchMask;
                }
                return this._currentSourceFileSearchMask; }
            set 
            {
                // The value is stored before the check, so an invalid mask still reaches the
                // tooltip and CanExecute, which read this field; the exception then skips both
                // change notifications.
                this._currentSourceFileSearchMask = value;
                if ((!ExcelFilenameValidationRule.ValidateStr(this._currentSourceFileSearchMask)))
                {
                    throw new System.ApplicationException("Only valid Excel files are allowed.");
                }
                OnPropertyChanged("CurrentSourceFileSearchMask");
                OnPropertyChanged("DoAddMoreFilesTooltip");
            }
        }
        /// <summary>
        /// Same lazy copy of the model's applied path; the setter performs no validation.
        /// </summary>
        string _currentSourceFileSearchPath;
        public string CurrentSourceFileSearchPath
        {
            get
            {
                if ((this._currentSourceFileSearchPath == null))
                {
                    this._currentSourceFileSearchPath = this._shapeUpdate.CurrentSourceFileSearchPath;
                }
                return this._currentSourceFileSearchPath;
            }
            set
            {
                this._currentSourceFileSearchPath = value;
                OnPropertyChanged("CurrentSourceFileSearchPath");
                OnPropertyChanged("DoAddMoreFilesTooltip");
            }
        }
        /// <summary>
        /// Unlike path and mask, the subfolder flag goes straight to the model, yet it is still
        /// part of the search key that enables DoAddMoreFilesCommand.
        /// </summary>
        public bool IncludeSubfoldersInCurrentSearch
        {
            get
            {
                return this._shapeUpdate.IncludeSubfoldersInCurrentSearch;
            }
            set
            {
                this._shapeUpdate.IncludeSubfoldersInCurrentSearch = value;
                OnPropertyChanged("DoAddMoreFilesTooltip");
                OnPropertyChanged("CurrentSourceFileSearchPath");
            }
        }

        /// <summary>
        /// Receives changes from the model and from every candidate wrapper and matches on the
        /// property name only, not on the sender.
        /// </summary>
        public override void OnContentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.CompareTo("NewFile") == 0)
            {
                // Dropping the cache makes the next NewFile read resolve the model's new file
                // again.
                this._newFile = null;
                this.OnPropertyChanged("ThumbnailImage");

            }
            else if (e.PropertyName.CompareTo("ThumbnailImage") == 0)
            {
                this.OnPropertyChanged("ThumbnailImage");
            }
            else if (e.PropertyName.CompareTo("CurrentShapeUpdateStatus") == 0)
            {
                if ((this.CurrentShapeUpdateStatus == ShapeUpdateStatus.Updated))
                {
                    // Reading NewFile here re-resolves it from the model when the cache was
                    // cleared.
                    this.LastUpdatedFile = NewFile;
                }
                this.OnPropertyChanged("ThumbnailImage");
                this.OnPropertyChanged("UpdateProgressVisibility");
            }
            else if (e.PropertyName.CompareTo("ValidationStatus") == 0)
            {
                // When the chosen new file turns invalid, the choice falls back to a valid current
                // file, or else is cleared.
                if ((NewFile != null && NewFile.FullPath != "" && NewFile.ValidationStatus == Talrotro.OfficeTools.DataModel.ShapeAndSourceFileValidationStatus.Invalid))
                {
                    if ((this.CurrentFile.ValidationStatus != Talrotro.OfficeTools.DataModel.ShapeAndSourceFileValidationStatus.Invalid))
                    {
                        this.NewFile = this.CurrentFile;
                    }
                    else
                    {
                        this.NewFile = null;
                    }
                    OnPropertyChanged("NewestSourceVisibility");
                }
                OnPropertyChanged("SourceFileList");
            }
            base.OnContentPropertyChanged(sender, e);
        }

        /// <summary>
        /// Refreshes item visibilities before announcing ShowAllFilesToggle, and announces
        /// ShowAnimatedWaiting ahead of every ThumbnailImage change.
        /// </summary>
        public override void OnPropertyChanged(string propertyName)
        {
            if ((propertyName.CompareTo("ShowAllFilesToggle") == 0))
            {
                this.updateShapeAndSourcefileItemVisibilities();
            }
            else if ((propertyName.CompareTo("ThumbnailImage") == 0))
            {
                base.OnPropertyChanged("ShowAnimatedWaiting");
            }
            base.OnPropertyChanged(propertyName);
        }
    }
}
