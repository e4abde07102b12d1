/*
 * Hides and restores the rows of a shape data grid in an animated sweep around the selected row,
 * and sizes a status panel and close button. DoExitAnimation saves the scroll offset, row
 * visibilities and column widths, then animates a dependency property from 0 to 100;
 * DoEntryAnimation animates it back to 0, but only once such a backup exists. Each value change
 * runs PageExitEntryAnimationPropertyChanged, which turns progress into row indexes and queues
 * per-row visibility changes on the dispatcher. Static fields carry the sweep position from one
 * change to the next, and on load the view model receives this control as its animation checker.
 */
using System;
using NLog;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Talrotro.OfficeTools.LinkManagerUI.Utils;
using Talrotro.OfficeTools.LinkManagerUI.Models;
using Talrotro.OfficeTools.LinkManagerUI.ViewModels;

namespace Talrotro.OfficeTools.LinkManagerUI.Views
{
    /// <summary>
    /// Interaction logic for ShapeUpdateListView.xaml
    /// </summary>
    public partial class ShapeUpdateListView : UserControl, IAnimatedEntryExitPage
    {
        private static readonly NLog.Logger LOGGER = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Seconds per animation; the constructor replaces it when the host supplies a value.
        /// </summary>
        private double defaultAnimationDuration = 1.2;
        /// <summary>
        /// Raw progress on a 0 to 100 scale, where 0 is fully shown and 100 fully hidden. Each
        /// change runs PageExitEntryAnimationPropertyChanged, which is where rows are actually
        /// hidden or restored.
        /// </summary>
        public static DependencyProperty PageExitEntryAnimationProperty =
            DependencyProperty.Register("PageExitEntryAnimationProperty", typeof(double), typeof(ShapeUpdateListView),
                new PropertyMetadata(0.0, PageExitEntryAnimationPropertyChanged));


        /// <summary>
        /// Vertical scroll position saved by DoExitAnimation and reapplied before each restored
        /// row, so the list comes back where it was.
        /// </summary>
        private double _lastScrollVerticalOffset = 0.0;
        /// <summary>
        /// Progress value at which rows were last advanced; -1 means unset, and the next change
        /// starts it from the old value. It is static, like _lastIndex and _itemsRange, so every
        /// instance of this view shares these three.
        /// </summary>
        private static double _lastMove = -1.0;
        /// <summary>
        /// Row index the sweep has reached so far.
        /// </summary>
        private static int _lastIndex = 0;
        /// <summary>
        /// Half the number of visible rows, counted when an exit starts and reused by the entry
        /// that follows.
        /// </summary>
        private static int _itemsRange = 0;
        /// <summary>
        /// Progress units that correspond to one row in the stepped part of the sweep.
        /// </summary>
        private double _animationStep = 0.0;

        public ShapeUpdateListView()
        {
            this.InitializeComponent();

            if (! System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                this.Background = System.Windows.Media.Brushes.Transparent;

            }

            // The host may set the duration in seconds; double.Parse throws if it is not numeric.
            if (ApplicationProperties.GlobalProperties.ContainsKey(@"defaultAnimationDuration"))
            {
                defaultAnimationDuration = double.Parse(ApplicationProperties.GlobalProperties[@"defaultAnimationDuration"].ToString());
            }

            // Deferred to Loaded because ActualWidth reads and the visual tree walk give nothing
            // useful before the control has been laid out.
            this.Loaded +=
                new RoutedEventHandler(this.ShapeUpdateListView_Loaded);
        }

        private void ShapeUpdateListView_Loaded(object sender, RoutedEventArgs e)
        {
            HandleRootSizeChanged();
            // On a first load there is no visibility backup yet, so this does nothing; it animates
            // only after an exit has run.
            DoEntryAnimation();
            // Lets the view model ask whether this view is mid-animation; a DataContext of any
            // other type is left alone.
            if (this.DataContext != null &&
                this.DataContext is ViewModelBase)
            {
                ((ViewModelBase) this.DataContext).AnimationChecker = this;
            }
        }

        private RelayCommand _hideAllExceptSelectedCommand = null;
        public RelayCommand HideAllExceptSelectedCommand
        {
            get
            {
                if (this._hideAllExceptSelectedCommand == null)
                {
                    // The selected row stays visible because the hide helper skips SelectedIndex;
                    // the completion action is empty.
                    this._hideAllExceptSelectedCommand = new RelayCommand(param => { DoExitAnimation(() => { }); },
                        param => true);
                }
                return this._hideAllExceptSelectedCommand;
            }
        }

        private IShapeUpdateItemsDataGrid _myDataGrid = null;
        private bool _myDataGridSet = false;
        // WEIRD BUG: Sometimes we can't bind the grid directly (from XAML)
        // Instead, we bind our wrapper (which is a ContentPresenter with its Content
        // member equal to the grid). 
        // This just iterates the visual tree to get grid
        //
        // There is probably some much better way to do this.
        public IShapeUpdateItemsDataGrid myDataGrid
        {
            get
            {
                // The lookup runs only once: _myDataGridSet is set even when the walk throws, so
                // null then stays cached for the life of the control and every caller skips its
                // work.
                if (! _myDataGridSet)
                {
                    try
                    {
                        {
                            // The wrapper's first child must be a ContentPresenter, and the grid
                            // is the first child of that presenter's first child; any other tree
                            // shape throws on the cast or the index and lands in the catch.
                            ContentPresenter presenterPanel = (ContentPresenter)
                                VisualTreeHelper.GetChild(this.myDataGridWrapper, 0);
                            _myDataGrid = (IShapeUpdateItemsDataGrid) VisualTreeHelper.GetChild(
                                VisualTreeHelper.GetChild(presenterPanel, 0), 0);
                        }
                    }
                    catch (Exception)
                    {
                       // Do nothing
                    }
                    _myDataGridSet = true;
                }

                return _myDataGrid;
            }
       }


        public void DoExitAnimation(System.Action toCallWhenCompleted)
        {
            
            // Without a grid the method returns at once, and the completion action is never run.
            if (this.myDataGrid==null)
            {
                return;
            }
            // The grid's first visual child is expected to be a Border whose child is its
            // ScrollViewer; the restore uses the same path.
            ScrollViewer datasourceScrollViewer =
                (ScrollViewer) ((Border)(VisualTreeHelper.GetChild(this.myDataGrid.Grid, 0))).Child;
            _lastScrollVerticalOffset = datasourceScrollViewer.VerticalOffset;
            // The backup must exist before the animation starts, because the first change already
            // hides rows and the entry animation restores them from this array.
            BackupVisibilities();
            this.myDataGrid.backupColumnWidths();

            DoubleAnimation hideAnimation = new DoubleAnimation();
            hideAnimation.Completed += new EventHandler((sender, e) =>
            {
                toCallWhenCompleted.Invoke();
            }); 
            // Running from 0 to 100 lets the change callback read progress as a percentage.
            hideAnimation.From = 0;
            hideAnimation.To = 100;
            hideAnimation.Duration = new Duration(TimeSpan.FromSeconds(defaultAnimationDuration));

            this.BeginAnimation(PageExitEntryAnimationProperty, hideAnimation);
        }

        public void DoEntryAnimation()
        {
            // Runs only after an exit has filled the backup; nothing in this class clears the
            // array, so later calls animate again.
            if (_backupVisibilityArray!=null)
            {
                DoubleAnimation unhideAnimation = new DoubleAnimation();

                unhideAnimation.From = 100;
                unhideAnimation.To = 0;
                unhideAnimation.Duration = new Duration(TimeSpan.FromSeconds(defaultAnimationDuration));
                // After the restore, the view model's updateVisibilities runs; the cast throws if
                // the DataContext is not a ShapeUpdateListViewModel.
                unhideAnimation.Completed += new EventHandler((sender, e) =>
                {
                    ((ShapeUpdateListViewModel)((this.DataContext))).updateVisibilities();
                });
                this.BeginAnimation(PageExitEntryAnimationProperty, unhideAnimation);
            }
        }

        public bool IsCurrentlyAnimating
        {
            get
            {
                // True whenever raw progress is above 0. That includes the held value 100 after an
                // exit finishes, because a WPF animation holds its end value by default.
                if ((double) this.GetValue(PageExitEntryAnimationProperty) > 0)
                {
                    return true;
                }
                return false;
            }
        }

        RelayCommand _showAllCommand = null;
        public RelayCommand ShowAllCommand
        {
            get
            {
                if (this._showAllCommand == null)
                {
                    this._showAllCommand =
                        new RelayCommand(param => { this.DoEntryAnimation();},
                                         param => true);
                }
                return this._showAllCommand;
            }
        }

        public int VisibleItemsToBeUnSelected
        {
            get
            {
                int count = 0;
                if (this.myDataGrid != null)
                {
                    // Counts rows that are generated and accept hit testing, including the
                    // selected one; ContainerFromIndex returns null for rows with no container,
                    // such as virtualized ones, so those are not counted.
                    for (int i = 0; i < this.myDataGrid.Grid.Items.Count; i++)
                    {
                        DataGridRow row =
                            (DataGridRow) this.myDataGrid.Grid.ItemContainerGenerator.ContainerFromIndex(i);
                        if (row != null && row.IsHitTestVisible)
                        {
                            count++;
                        }
                    }
                }

                return count;
            }           
        }

        public double PageExitEntryAnimation
        {
            // The getter inverts the raw scale: raw 0 reads 1, raw 25 reads 0.75 and raw 100 reads
            // 0. The setter writes its value onto the raw scale unconverted.
            get { return 1-((double)this.GetValue(PageExitEntryAnimationProperty))/100; }
            set { this.SetValue(PageExitEntryAnimationProperty, value); }
        }

        /// <summary>
        /// Visibility of each row by index as it was when the exit started; the restore reads it
        /// back by the same index.
        /// </summary>
        Visibility[] _backupVisibilityArray;
        private void BackupVisibilities()
        {
            if (this.myDataGrid==null)
            {
                return;
            }
            // Sized to the item count at backup time; if the items change later, indexes past the
            // end throw inside the restore and are logged there.
            _backupVisibilityArray = new Visibility[this.myDataGrid.Grid.Items.Count];
            for (int j = 0; j < this.myDataGrid.Grid.Items.Count; j++)
            {
                // Each item must be a ShapeUpdateViewModel, or the cast throws out of the exit
                // call.
                _backupVisibilityArray[j] = ((ShapeUpdateViewModel) (this.myDataGrid.Grid.Items[j])).Visibility;
            }
        }

        private void HideItemsAsPartOfAnimation(int idxBegin, int idxEnd)
        {
            if (this.myDataGrid == null)
            {
                return;
            }
            // Both ends are clamped into 0..Count-1 and the walk includes both, stepping down when
            // begin lies past end: (5, 2) visits 5, 4, 3, 2, and (3, 3) visits only 3.
            idxBegin = Math.Min(idxBegin, this.myDataGrid.Grid.Items.Count - 1);
            idxBegin = Math.Max(0, idxBegin);
            idxEnd = Math.Max(0, idxEnd);
            idxEnd = Math.Min(idxEnd, this.myDataGrid.Grid.Items.Count - 1);
            int stepSign = idxBegin < idxEnd ? 1 : -1;
            for (int i = idxBegin ; (i <= idxEnd && stepSign > 0) || (i >= idxEnd && stepSign < 0); i += stepSign)
            {
                // The selected row is never touched, so it stays while the rest disappear.
                if (i != this.myDataGrid.Grid.SelectedIndex)
                {
                    // Copied into a local because the for variable is one shared variable;
                    // closures that captured i directly would all see its final value by the time
                    // they run.
                    int index = i;
                    // Changes are queued on the dispatcher instead of made now, so they run after
                    // the current property callback returns, and SelectedIndex is read at that
                    // later time.
                    this.myDataGrid.Grid.Dispatcher.BeginInvoke(
                        new System.Action(() =>
                        {
                            try
                            {
                                // Rows above the selection collapse and give up their space, which
                                // moves the selected row up; rows below are only hidden and keep
                                // their space.
                                if (index < this.myDataGrid.Grid.SelectedIndex)
                                {
                                    ((ShapeUpdateViewModel) this.myDataGrid.Grid.Items[index]).Visibility
                                        = Visibility.Collapsed;
                                }
                                else
                                {
                                    ((ShapeUpdateViewModel)this.myDataGrid.Grid.Items[index]).Visibility
                                        = Visibility.Hidden;
                                }
                            }
                            catch (Exception)
                            {
                                // if the data has been rebound (i.e. by selecting a new source)
                                // we can have an invalid index. Ideally we should periodically
                                // prune the backupvisibilityhash, since otherwise we have a spurious
                                // animation pause as we wait for the animation to move across it, instead
                                // of waiting until we reach the end of the list
                            }
                        }));
                }
            }
        }

        private void UnhideItemsAsPartOfAnimation(int idxBegin, int idxEnd)
        {
            if (this.myDataGrid == null)
            {
                return;
            }
            // Same clamping and direction rule as the hide helper.
            idxBegin = Math.Min(idxBegin, this.myDataGrid.Grid.Items.Count - 1);
            idxBegin = Math.Max(0, idxBegin);
            idxEnd = Math.Max(0, idxEnd);
            idxEnd = Math.Min(idxEnd, this.myDataGrid.Grid.Items.Count - 1);
            int stepSign = idxBegin < idxEnd ? 1 : -1;
            var datasource = VisualTreeHelper.GetChild(this.myDataGrid.Grid, 0) as Border;
            ScrollViewer datasourceScrollViewer = (ScrollViewer) datasource.Child;
            for (int i = idxBegin; (i <= idxEnd && stepSign > 0) || (i >= idxEnd && stepSign < 0); i += stepSign)
            {
                if (i != this.myDataGrid.Grid.SelectedIndex)
                {
                    int index = i;
                    this.myDataGrid.Grid.Dispatcher.BeginInvoke(
                        new System.Action(() =>
                        {
                            try
                            {
                                // The offset is reapplied before each restored row so that the
                                // list settles where it was when the exit began.
                                datasourceScrollViewer.ScrollToVerticalOffset(_lastScrollVerticalOffset);
                                ((ShapeUpdateViewModel) this.myDataGrid.Grid.Items[index]).Visibility
                                    = _backupVisibilityArray[index];
                            }
                            catch (Exception e)
                            {
                                LOGGER.ErrorException("UnhideItemsAsPartOfAnimation", e);
                                // if the data has been rebound (i.e. by selecting a new source)
                                // we can have an invalid index. Ideally we should periodically
                                // prune the backupvisibilityhash, since otherwise we have a spurious
                                // animation pause as we wait for the animation to move across it, instead
                                // of waiting until we reach the end of the list
                            }
                        }));
                    
                }
            }
        }

        private static void PageExitEntryAnimationPropertyChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs eventArgs)
        {
            double oldValue = (double) eventArgs.OldValue;
            double newValue = (double) eventArgs.NewValue;
            ShapeUpdateListView wrapperControl = (ShapeUpdateListView) dependencyObject;
            if (wrapperControl.myDataGrid == null)
            {
                return;
            }
            if (_lastMove < 0)
            {
                _lastMove = oldValue;
            }
            int rowsToMove = 0;
            // Rising values are the exit (hiding) sweep, and falling values are the entry
            // (restoring) sweep.
            if (newValue > oldValue)
            {
                // First change of an exit: half the visible rows becomes the range, rows more than
                // a range above the selection are hidden at once, and the step is sized to cover
                // both sides in about 90 units. Example: 10 visible rows and selection 20 give
                // range 5, an immediate hide of rows 0..15 and a step of 9. With range 0 the
                // division gives infinity, so no stepped hiding happens.
                if (Math.Abs(oldValue) < float.Epsilon)
                {
                    _itemsRange = wrapperControl.VisibleItemsToBeUnSelected / 2;
                    _lastIndex = Math.Max(0, wrapperControl.myDataGrid.Grid.SelectedIndex - _itemsRange);
                    if (_lastIndex > 0)
                    {
                        wrapperControl.HideItemsAsPartOfAnimation(0, _lastIndex);
                    }
                    wrapperControl._animationStep = Math.Max(1.0, 90.0 / (2 * _itemsRange));
                }

                // Advances only when progress has moved more than one step past _lastMove and the
                // sweep is still within range of the selection. Whole steps are taken and the
                // remainder kept: step 9, _lastMove 0 and value 20 give 2 rows, and _lastMove
                // becomes 18.
                if (newValue - _lastMove > wrapperControl._animationStep && 
                    Math.Abs(_lastIndex - wrapperControl.myDataGrid.Grid.SelectedIndex) <= _itemsRange)
                {
                    rowsToMove = (int) ((newValue - _lastMove)/wrapperControl._animationStep);
                    _lastMove += rowsToMove*wrapperControl._animationStep;
                    // Above the selection, the next rows down are hidden. Once the sweep passes
                    // the selection, rows more than a range below it are hidden in one go, and the
                    // sweep restarts just under the selection.
                    if (_lastIndex <= wrapperControl.myDataGrid.Grid.SelectedIndex)
                    {
                        int oldIndex = _lastIndex;
                        int newIndex = _lastIndex + rowsToMove;
                        wrapperControl.HideItemsAsPartOfAnimation(_lastIndex, _lastIndex + rowsToMove);
                        _lastIndex = newIndex;
                        if (_lastIndex > wrapperControl.myDataGrid.Grid.SelectedIndex)
                        {
                            if (_lastIndex + _itemsRange < wrapperControl.myDataGrid.Grid.Items.Count - 1)
                            {
                                wrapperControl.HideItemsAsPartOfAnimation(_lastIndex + _itemsRange,
                                    wrapperControl.myDataGrid.Grid.Items.Count - 1);
                            }
                            _lastIndex = wrapperControl.myDataGrid.Grid.SelectedIndex + 1;
                        }
                    }
                    else
                    {
                        // Below the selection, hiding continues downward while the sweep is still
                        // within range.
                        if (_lastIndex > wrapperControl.myDataGrid.Grid.SelectedIndex &&
                            Math.Abs(_lastIndex - wrapperControl.myDataGrid.Grid.SelectedIndex) <= _itemsRange)
                        {
                            int oldIndex = _lastIndex;
                            int newIndex = _lastIndex + rowsToMove;
                            int minIndex = wrapperControl.myDataGrid.Grid.SelectedIndex + 1;
                            int maxIndex = Math.Min(wrapperControl.myDataGrid.Grid.Items.Count - 1, minIndex + _itemsRange);
                            wrapperControl.HideItemsAsPartOfAnimation(oldIndex, newIndex);
                            _lastIndex = newIndex;
                        }
                    }
                }

                if (newValue >= 100)
                {
                    wrapperControl.HideItemsAsPartOfAnimation(0, wrapperControl.myDataGrid.Grid.Items.Count - 1);
                    _lastMove = -1;
                    _lastIndex = wrapperControl.myDataGrid.Grid.Items.Count - 1;
                }

                // The lower button panel fades over the second half of the exit: 50 gives opacity
                // 1, 75 gives 0.5 and 100 gives 0.
                if (newValue >= 50)
                {
                    wrapperControl._lowerButtonPanel.Opacity = 1 - 2*(newValue - 50)/100;
                }
            }
            else if (newValue < oldValue)
            {
                // First change of an entry, coming down from 100. The range kept from the exit is
                // reused, the step covers it in about 80 units, and rows more than a range above
                // the point just over the selection are restored at once. Example: range 5 and
                // selection 20 give _lastIndex 19, a step of 8 and an immediate restore of rows
                // 0..14.
                if (Math.Abs(oldValue - 100) < float.Epsilon)
                {
                    _lastIndex = Math.Max(0, wrapperControl.myDataGrid.Grid.SelectedIndex-1);
                    wrapperControl._animationStep = Math.Max(1.0, 80.0 / (2 * _itemsRange));
                    if (_lastIndex - _itemsRange > 0)
                    {
                        wrapperControl.UnhideItemsAsPartOfAnimation(0, _lastIndex-_itemsRange);
                    }
                }

                // Same whole-step rule as the exit, counted downward from _lastMove.
                if (_lastMove - newValue > wrapperControl._animationStep)
                {
                    rowsToMove = (int)((_lastMove - newValue) / wrapperControl._animationStep);
                    _lastMove -= rowsToMove * wrapperControl._animationStep;
                    // At or above the selection, rows are restored moving up the list. Once the
                    // sweep gets more than a range above the selection, it jumps to a range below
                    // it, and every row past that point is restored in one go, from the last row
                    // up.
                    if (_lastIndex <= wrapperControl.myDataGrid.Grid.SelectedIndex &&
                        Math.Abs(_lastIndex - wrapperControl.myDataGrid.Grid.SelectedIndex) <= _itemsRange)
                    {
                        int oldIndex = _lastIndex;
                        int newIndex = _lastIndex - rowsToMove;
                        int minIndex = wrapperControl.myDataGrid.Grid.SelectedIndex;
                        int maxIndex = wrapperControl.myDataGrid.Grid.Items.Count;
                        wrapperControl.UnhideItemsAsPartOfAnimation(oldIndex, newIndex);
                        _lastIndex = newIndex;
                        if (_lastIndex < Math.Max(0, wrapperControl.myDataGrid.Grid.SelectedIndex - _itemsRange))
                        {
                            _lastIndex = wrapperControl.myDataGrid.Grid.SelectedIndex + _itemsRange;
                            wrapperControl.UnhideItemsAsPartOfAnimation(wrapperControl.myDataGrid.Grid.Items.Count - 1,
                                wrapperControl.myDataGrid.Grid.SelectedIndex + _itemsRange + 1);
                        }
                    }
                    else
                    {
                        // Below the selection, restoring continues toward it. On reaching it,
                        // _lastIndex is set two ranges past the selection, outside the range
                        // checks, so no more stepped restores happen in this run.
                        if (_lastIndex > wrapperControl.myDataGrid.Grid.SelectedIndex &&
                            Math.Abs(_lastIndex - wrapperControl.myDataGrid.Grid.SelectedIndex) <= _itemsRange)
                        {
                            int oldIndex = _lastIndex;
                            int newIndex = _lastIndex - rowsToMove;
                            wrapperControl.UnhideItemsAsPartOfAnimation(oldIndex, newIndex);
                            _lastIndex = newIndex;
                            if (_lastIndex <= wrapperControl.myDataGrid.Grid.SelectedIndex)
                            {
                                _lastIndex = wrapperControl.myDataGrid.Grid.SelectedIndex + _itemsRange * 2;
                            }
                        }
                    }
                }
                if (newValue <= 0)
                {
                    wrapperControl.UnhideItemsAsPartOfAnimation(wrapperControl.myDataGrid.Grid.Items.Count - 1, 0);
                    _lastMove = -1;
                    _lastIndex = 0;
                }
                // On the way back the panel fades in over the second half: 50 gives 0, 25 gives
                // 0.5 and 0 gives 1. Between 100 and 50 it keeps the value the exit left.
                if (newValue <= 50)
                {
                    wrapperControl._lowerButtonPanel.Opacity = 1 - 2 * (newValue) / 100;
                }
            }

            // In either direction, 99 or more hides every row and 1 or less restores every row,
            // and both reset the sweep. This block runs after the branches above and its changes
            // are queued after theirs at the same priority, so it decides the outcome of that
            // change.
            if (newValue >= 99)
            {
                wrapperControl.HideItemsAsPartOfAnimation(0, wrapperControl.myDataGrid.Grid.Items.Count - 1);
                _lastMove = -1;
                _lastIndex = wrapperControl.myDataGrid.Grid.Items.Count - 1;
            } else if (newValue <= 1)
            {
                wrapperControl.UnhideItemsAsPartOfAnimation(wrapperControl.myDataGrid.Grid.Items.Count - 1, 0);
                _lastMove = -1;
                _lastIndex = 0;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }

        // Dumb logic to make the float columsn in parentheses and close button
        // go side-side smoothly
        private double _settledCloseButtonSize = 0;
        private void HandleRootSizeChanged()
        {
            // The close button column's minimum width only grows: it follows two thirds of the
            // update buttons' width upward and keeps its largest value. Example: a width of 300
            // sets about 200, and a later 240 leaves it at about 200.
            if (this.UpdateButtons.ActualWidth*0.6666 > _settledCloseButtonSize)
            {
                this.ColumnCloseButton.MinWidth = this.UpdateButtons.ActualWidth*0.6666;
                _settledCloseButtonSize = this.ColumnCloseButton.MinWidth;
            }

            // The status panel takes half the width left beside Level2, and the text gets the
            // panel width less the animation and a 10 unit gap, each clamped at 0. Example: root
            // 1000, Level2 400 and animation 20 give a panel of 300 and text of 270.
            this.StatusUpdatePanel.Width = Math.Max(0, Math.Max(0, (Root.ActualWidth - this.Level2.ActualWidth) / 2));
            this.StatusText.Width = Math.Max(0, this.StatusUpdatePanel.Width - this.Animation.Width - 10);
            // ActualWidth still holds the last layout result, not the width just set, so this cap
            // checks the earlier size; when exceeded, the panel shrinks to what remains beside the
            // close button and Level2.
            if (this.StatusUpdatePanel.ActualWidth >
                Root.ActualWidth - this.CloseButton.ActualWidth - this.Level2.ActualWidth)
            {
                this.StatusUpdatePanel.Width = Math.Max(0,
                    Root.ActualWidth - this.CloseButton.ActualWidth - this.Level2.ActualWidth);
            }
        }

        /// <summary>
        /// This handler and the two below rerun the same layout, so the widths follow changes in
        /// root and button size.
        /// </summary>
        private void RootSizeChanged(object sender, SizeChangedEventArgs e)
        {
           HandleRootSizeChanged();
        }

        private void Root_Initialized(object sender, EventArgs e)
        {
            HandleRootSizeChanged();
        }

        private void ShowIgnoredButton_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            HandleRootSizeChanged();
        }
    }
}
