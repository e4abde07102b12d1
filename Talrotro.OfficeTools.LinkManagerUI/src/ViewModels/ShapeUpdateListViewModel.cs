/*
 * Mirrors the DataMonitor's shape updates as ShapeUpdateViewModel items in AllShapes and keeps
 * that list sorted and filtered for display. Each wrapped item's property changes and view push
 * and pop events are routed back through this class. Sorting runs once at construction, then
 * through a 500 ms one-shot timer that is restarted whenever the monitor reports an AllShapes
 * change or its collection grows; the timer hands the sort to the dispatcher captured at
 * construction. Item status changes and the two filter flags both lead to updateVisibilities, and
 * the bulk commands call DoUpdate on items whose status and link state match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Talrotro.OfficeTools.LinkManagerUI;
using Talrotro.OfficeTools.LinkManagerUI.Models;
using Talrotro.OfficeTools.LinkManagerUI.Utils;
using System.Windows.Threading;
using System.Timers;
using Talrotro.OfficeTools.DataModel;
using System.Windows;

namespace Talrotro.OfficeTools.LinkManagerUI.ViewModels
{
    /// <summary>
    /// List of all shape updates with bulk update and convert actions, plus filters hiding locked
    /// or completed items.
    /// </summary>
    public class ShapeUpdateListViewModel : ViewModelBase
    {
        /// <summary>
        /// Pairs an item with its position before sorting. ArrayList.Sort is not stable by itself,
        /// so the comparer needs this index to keep tied items in their original order.
        /// </summary>
        private class SortElement
        {
            private object _item;
            public object Item
            {
                get { return _item; }
            }
            private int _index;
            public int Index
            {
                get { return _index; }
            }
            public SortElement(int i, object o)
            {
                _index = i;
                _item = o;
            }
        }

        /// <summary>
        /// Both arguments must be SortElements wrapping ShapeUpdateViewModel, or the casts throw
        /// InvalidCastException. For example, if one item's status and priority cast to 3 and 2
        /// (product 6) and another's to 2 and 2 (product 4), the first sorts ahead.
        /// </summary>
        private class ListItemComparer : IComparer
        {
            public int Compare(object x, object y)
            {
                ShapeUpdateViewModel shp1 =
                    (ShapeUpdateViewModel)((ShapeUpdateListViewModel.SortElement)x).Item;
                ShapeUpdateViewModel shp2 =
                    (ShapeUpdateViewModel)((ShapeUpdateListViewModel.SortElement)y).Item;
                int origindex1 = ((ShapeUpdateListViewModel.SortElement)x).Index;
                int origindex2 = ((ShapeUpdateListViewModel.SortElement)y).Index;

                // Items order by status times priority, highest first. Ties keep their original
                // index, which makes the sort stable.
                if ((int)shp1.CurrentShapeUpdateStatus *
                    (int)shp1.CurrentShapeUpdatePriority >
                    (int)shp2.CurrentShapeUpdateStatus *
                    (int)shp2.CurrentShapeUpdatePriority)
                {
                    // A negative result places x before y, so a larger product moves toward the
                    // top.
                    return -1;
                }
                else if ((int)shp1.CurrentShapeUpdateStatus *
                    (int)shp1.CurrentShapeUpdatePriority ==
                    (int)shp2.CurrentShapeUpdateStatus *
                    (int)shp2.CurrentShapeUpdatePriority)
                {
                    // Equal products fall back to the indexes captured before sorting. For
                    // example, originals at 1 and 4 compare as -1, so 1 stays ahead.
                    if (origindex1 < origindex2)
                    {
                        return -1;
                    }
                    else if (origindex1 > origindex2)
                    {
                        return 1;
                    }
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
        }


        /// <summary>
        /// Supplies the shape update models, the command enablement flags and the worker status
        /// text. The constructor rejects null.
        /// </summary>
        private readonly DataMonitor _dataMonitor;

        private Timer _sortTimer;
        /// <summary>
        /// Lets the timer's thread-pool callback run SortList on the thread that built this view
        /// model.
        /// </summary>
        private Dispatcher _myDispatcher;
        /// <summary>
        /// Replaced only in CreateAllShapeUpdates. After that it is only appended to and reordered
        /// with Move, so bindings keep the same collection instance.
        /// </summary>
        public ObservableCollection<ShapeUpdateViewModel> AllShapes { get; private set; }

        #region Commands

        /// <summary>
        /// Each command is built on the first read of its property and reused afterwards.
        /// </summary>
        private RelayCommand _updateAllToNewestCommand;
        private RelayCommand _updateAllToCurrentCommand;
        private RelayCommand _convertAllCommand;

        public RelayCommand UpdateAllToNewestCommand
        {
            get
            {
                if (_updateAllToNewestCommand == null)
                {
                    // The can-execute delegate reads _dataMonitor.UpdatesRequired on every query,
                    // so enablement follows the monitor rather than a stored value.
                    _updateAllToNewestCommand = new RelayCommand(
                        param =>
                        {
                            foreach (var shapeUpdate in AllShapes)
                            {
                                // Selects items needing action that are not in the DealMaven
                                // states, plus items with no action pending whose workbook is
                                // open.
                                if ((shapeUpdate.CurrentShapeUpdateStatus == ShapeUpdateStatus.ClickForAction
                                    && shapeUpdate.CurrentLinkState != LinkState.DealMavenReady
                                    && shapeUpdate.CurrentLinkState != LinkState.DealMavenBroken)
                                    || (shapeUpdate.CurrentShapeUpdateStatus == ShapeUpdateStatus.NoAction
                                    && shapeUpdate.CurrentLinkState == LinkState.OpenWorkbook))
                                {
                                    // The selection must run before DoUpdate, because DoUpdate
                                    // applies whichever source is selected at the moment it runs.
                                    shapeUpdate.SelectNewestCommand.Execute(this);
                                    shapeUpdate.DoUpdate();
                                }
                            }
                        },
                        param => { return _dataMonitor.UpdatesRequired; }
                        );
                }
                return _updateAllToNewestCommand;
            }
        }

        public RelayCommand UpdateAllToCurrentCommand
        {
            get
            {
                if (_updateAllToCurrentCommand == null)
                {

                    // Uses the same item filter as UpdateAllToNewestCommand but keeps each item's
                    // current source instead of picking the newest.
                    _updateAllToCurrentCommand = new RelayCommand(
                        param =>
                        {
                            foreach (var shapeUpdate in AllShapes)
                            {
                                if ((shapeUpdate.CurrentShapeUpdateStatus == ShapeUpdateStatus.ClickForAction
                                    && shapeUpdate.CurrentLinkState != LinkState.DealMavenReady
                                    && shapeUpdate.CurrentLinkState != LinkState.DealMavenBroken)
                                    || (shapeUpdate.CurrentShapeUpdateStatus == ShapeUpdateStatus.NoAction
                                    && shapeUpdate.CurrentLinkState == LinkState.OpenWorkbook))
                                {
                                    // The current source is chosen first, so the DoUpdate that
                                    // follows applies it rather than any earlier selection.
                                    shapeUpdate.SelectCurrentCommand.Execute(this);
                                    shapeUpdate.DoUpdate();
                                }
                            }
                        },
                        param => { return _dataMonitor.UpdatesRequired; }
                        );
                }
                return _updateAllToCurrentCommand;
            }
        }

        public RelayCommand ConvertAllCommand
        {
            get
            {
                if (_convertAllCommand == null)
                {
                    // Unlike the update commands, no source is selected here. Only ClickForAction
                    // items in the DealMavenReady link state are updated, and enablement follows
                    // ConvertionsRequired.
                    _convertAllCommand = new RelayCommand(
                        param =>
                        {
                            foreach (var shapeUpdate in AllShapes)
                            {
                                if ((shapeUpdate.CurrentShapeUpdateStatus == ShapeUpdateStatus.ClickForAction
                                    && shapeUpdate.CurrentLinkState == LinkState.DealMavenReady))
                                {
                                    shapeUpdate.DoUpdate();
                                }
                            }
                        },
                        param => { return _dataMonitor.ConvertionsRequired; }
                        );
                }
                return _convertAllCommand;
            }
        }
        /// <summary>
        /// Collapsed removes the button's layout space as well. The property is raised again
        /// whenever the model collection changes, so the view rereads it.
        /// </summary>
        public Visibility ShowConvertCommand
        {
            get
            {
                if (_dataMonitor.ConvertionsCommandRequired)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        // Memory cached to keep from reloading this setting everytime.
        static int _previewIconsMode = 0;
        /// <summary>
        /// Here 0 means not yet read. The first read loads preferences and stores 1 when thumbnails
        /// are shown or 2 when SimpleViewNoThumbnails is set. The field is static, so every
        /// instance and every later read reuse it without reloading.
        /// </summary>
        public static int PreviewIconsMode
        {
            get
            {
                if (_previewIconsMode == 0)
                {
                    Infrastructure.Preferences.PreferencesManager.Instance.LoadPreferences();
                    if (!Infrastructure.Preferences.PreferencesManager.Instance.Preferences.LinkManagerPreferences.SimpleViewNoThumbnails)
                    {
                        _previewIconsMode = 1;
                    }
                    else
                    {
                        _previewIconsMode = 2;
                    }
                }
                return _previewIconsMode;
            }
        }

        /// <summary>
        /// Sorts a snapshot, then moves items in place, so observers get move notifications instead
        /// of a reset. For example, if [A,B,C] sorts to [C,A,B], at i=0 C is found at 2 and
        /// Move(2,0) gives [C,A,B]. At i=1 and i=2 the items are already in place.
        /// </summary>
        private void SortList()
        {
            ArrayList elements = new ArrayList();
            for (int i = 0; i < AllShapes.Count; i++)
            {
                elements.Add(new SortElement(i, AllShapes[i]));
            }
            elements.Sort(new ListItemComparer());
            for (int i = 0; i < elements.Count; i++)
            {
                // Positions before i are already final, because each Move puts the target at i and
                // shifts the rest down by one. IndexOf scans linearly, so the whole pass is
                // quadratic in the list size.
                int from = AllShapes.IndexOf((ShapeUpdateViewModel)((SortElement)elements[i]).Item);
                if (from != i)
                {
                    AllShapes.Move(from, i);
                }
            }
        }

        #endregion

        /// <summary>
        /// The dispatcher is captured before the timer is wired, because the timer callback depends
        /// on it. The monitor subscription is made before the list is built, so later monitor
        /// changes are not missed.
        /// </summary>
        public ShapeUpdateListViewModel(DataMonitor dataMonitor)
        {
            if (dataMonitor == null)
            {
                throw new ArgumentNullException("dataMonitor");
            }

            _dataMonitor = dataMonitor;
            _myDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;



            _sortTimer = new Timer();
            // A 500 ms one-shot timer, restarted on each change, so a burst of changes leads to a
            // single sort.
            _sortTimer.Interval = 500;
            // With AutoReset off, the timer fires once per Start. A Stop followed by Start begins
            // a fresh 500 ms countdown.
            _sortTimer.AutoReset = false;
            _sortTimer.Elapsed += (object source, ElapsedEventArgs e) =>
            {
                // Elapsed fires on a thread-pool thread, so the sort is marshalled to the UI
                // dispatcher.
                _myDispatcher.BeginInvoke(new Action(() => { SortList(); }));
            };

            // Monitor property changes come through the same handler as item changes. The handler
            // tells them apart by sender type and property name.
            _dataMonitor.PropertyChanged += OnContentPropertyChanged;
            CreateAllShapeUpdates();
        }

        /// <summary>
        /// Each model is wrapped and subscribed before AllShapes is created, so changes from any
        /// item reach this class from the start. The initial sort is called directly rather than
        /// through the timer, so the first list shown is already ordered.
        /// </summary>
        private void CreateAllShapeUpdates()
        {
            List<ShapeUpdateViewModel> allShapes = _dataMonitor.ShapeUpdatesCollection.Select(
                shp =>
                {
                    return new ShapeUpdateViewModel(shp);
                }).ToList();

            // Make sure when changed, that change is broadcast.
            foreach (ShapeUpdateViewModel shp in allShapes)
            {
                shp.PropertyChanged += OnContentPropertyChanged;
                shp.PopView += onPopViewPropagate;
                shp.PushView += onPushViewPropagate;
            }
            AllShapes = new System.Collections.ObjectModel.ObservableCollection<ShapeUpdateViewModel>(
                allShapes);
            // This subscription comes only after AllShapes exists, because the handler appends to
            // it.
            _dataMonitor.ShapeUpdatesCollection.CollectionChanged += OnShapeUpdateCollectionChanged;
            OnPropertyChanged("AllShapes");
            SortList();
            updateVisibilities();
        }

        /// <summary>
        /// Each new item must be a ShapeUpdate, or the cast throws. New items are appended at the
        /// end, and the timer restart sorts them into place after the burst settles.
        /// </summary>
        private void OnShapeUpdateCollectionChanged(object sender,
            System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only additions are mirrored into AllShapes. Removed or replaced items stay in the
            // list.
            if (e.NewItems != null)
            {
                foreach (object item in e.NewItems)
                {
                    ShapeUpdateViewModel newshapevm = new ShapeUpdateViewModel((ShapeUpdate)(item));
                    newshapevm.PropertyChanged += OnContentPropertyChanged;
                    newshapevm.PopView += onPopViewPropagate;
                    newshapevm.PushView += onPushViewPropagate;
                    AllShapes.Add(newshapevm);
                }
            }
            OnPropertyChanged("AllShapes");
            OnPropertyChanged("ShowConvertCommand");
            // Stopping first makes Start restart the countdown rather than leave an earlier one
            // running.
            _sortTimer.Stop();
            _sortTimer.Start();
            updateVisibilities();
        }

        #region Show visibilities
        /// <summary>
        /// Both filters default to true, so every item is visible until a filter is turned off.
        /// </summary>
        bool _showLockedUpdates = true;
        bool _showCompletedUpdates = true;

        /// <summary>
        /// Show or hide each item in the shape updates list depending on value of ShowLocked/ShowCompleted.
        /// </summary>
        public void updateVisibilities()
        {
            // Visibility changes are deferred while an animation runs. The next status or filter
            // change reapplies them.
            if (AnimationChecker != null && AnimationChecker.IsCurrentlyAnimating)
            {
                return;
            }

            // The current flag values are read once, so the whole loop applies one consistent
            // filter.
            bool showLocked = ShowLockedUpdates;
            bool showCompleted = ShowCompletedUpdates;

            foreach (ShapeUpdateViewModel shapeUpdateVM in AllShapes)
            {
                // Locked items follow the locked filter, while Updated and Current follow the
                // completed filter. All others stay visible.
                if ((shapeUpdateVM.CurrentShapeUpdateStatus == ShapeUpdateStatus.Locked) && !showLocked)
                {
                    shapeUpdateVM.Visibility = Visibility.Collapsed;
                }
                else if ((shapeUpdateVM.CurrentShapeUpdateStatus == ShapeUpdateStatus.Updated
                    || shapeUpdateVM.CurrentShapeUpdateStatus == ShapeUpdateStatus.Current) && !showCompleted)
                {
                    shapeUpdateVM.Visibility = Visibility.Collapsed;

                }
                else
                {
                    shapeUpdateVM.Visibility = Visibility.Visible;
                }
            }
        }
        #endregion

        /// <summary>
        /// When the DataMonitor itself raises AllShapes, only a delayed sort is scheduled and the
        /// base handler is skipped. The same name from any other sender falls through to base. A
        /// null PropertyName makes CompareTo throw.
        /// </summary>
        public override void OnContentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.CompareTo("AllShapes") == 0
                && sender.GetType() == typeof(DataMonitor))
            {
                _sortTimer.Stop();
                _sortTimer.Start();
                // need to delay some fraction of second before resorting since the entire list rebuilds
                // itself on every change.
                return;
            }
            else if ((e.PropertyName.CompareTo("CurrentShapeUpdateStatus") == 0))
            {
                // A status change on one item reapplies the filters to the whole list, since that
                // status decides whether the item is shown.
                updateVisibilities();
            }
            else if (e.PropertyName.CompareTo("WorkerStatus") == 0)
            {
                // All three properties are read from the monitor's WorkerStatus, so one change
                // re-raises all of them.
                OnPropertyChanged("WorkerStatus");
                OnPropertyChanged("WorkerStatusAbbreviated");
                OnPropertyChanged("WorkerStatusVisibility");
            }

            base.OnContentPropertyChanged(sender, e);
        }

        /// <summary>
        /// Always true, so the item action buttons are never disabled through this binding.
        /// </summary>
        public bool ItemActionButtonsAreEnabled
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The setter reapplies the filters at once but raises no change notification for this
        /// property. If an animation is running, the new value takes effect on the next status or
        /// filter change.
        /// </summary>
        public bool ShowLockedUpdates 
        {
            get { 
                return _showLockedUpdates;
            }
            set { 
                _showLockedUpdates = value;
                updateVisibilities();
            }
        }

        /// <summary>
        /// Like ShowLockedUpdates, setting this refilters immediately unless an animation is in
        /// progress.
        /// </summary>
        public bool ShowCompletedUpdates
        {
            get
            {
                return _showCompletedUpdates;
            }
            set
            {
                _showCompletedUpdates = value;
                updateVisibilities();
            }
        }

        public string WorkerStatus
        {
            get
            {
                return _dataMonitor.WorkerStatus;
            }
        }

        public string WorkerStatusAbbreviated
        {
            get
            {
                return _dataMonitor.WorkerStatus;
            }
        }

        public Visibility WorkerStatusVisibility
        {
            get
            {
                // An empty status string hides the status area but keeps its layout space.
                if (_dataMonitor.WorkerStatus != "")
                    return Visibility.Visible;
                else
                    return Visibility.Hidden;
            }
        }



        public override void Dispose()
        {
            base.Dispose();
        }

    }
}
