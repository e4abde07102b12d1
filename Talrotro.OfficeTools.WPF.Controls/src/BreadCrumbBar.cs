/*
 * Shows a path as a row of crumbs: a root, then connector and crumb pairs. These are kept in
 * _items and mirrored, in the same order, in _wrapPanelBar. Setting Path splits the string and
 * rebuilds the row through CreateRoot and AddItem. Clicking a crumb calls Resize, which cuts the
 * row after that crumb and writes the shorter path back into Path, and that rebuilds the row
 * again. After each layout pass CheckForOverFlow collapses crumbs to "..." until the row fits, and
 * hovering a collapsed crumb shows its name again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Talrotro.Util;
using Talrotro.OfficeTools.WPF.Controls.Utils;
using System.Windows.Media;

namespace Talrotro.OfficeTools.WPF.Controls
{
    public partial class BreadCrumbBar : UserControl
    {

        #region Events public delegates

        /// <summary>
        /// The delegate is used to report a change of the bread crumb path
        /// </summary>
        /// <param name="sender">notifying source</param>
        /// <param name="e"><see cref="OnPathChangedEventArg"/></param>
        public delegate void OnPathChangedEventHandler(object sender, OnPathChangedEventArg e);

        #endregion

        #region public properties

        /// <summary>
        /// The path representing a full path of the bread crumb. path=\Folder1\Folder2\Folder3        
        /// </summary>
        public static DependencyProperty PathProperty = DependencyProperty.Register("Path", typeof(string), typeof(BreadCrumbBar), new PropertyMetadata(String.Empty, new PropertyChangedCallback(OnPathPropertyChanged)));

        /// <summary>
        /// the BreadCrumb Item font size
        /// </summary>
        public static readonly DependencyProperty BreadCrumbItemFontSizeProperty = DependencyProperty.Register("BreadCrumbItemFontSize", typeof(double), typeof(BreadCrumbBar), new PropertyMetadata(11.0));

        /// <summary>
        /// BreadCrumbIndex property to set the index of inner BreadCrumb
        /// </summary>
        public static readonly DependencyProperty BreadCrumbIndexProperty = DependencyProperty.Register("BreadCrumbIndex", typeof(int), typeof(BreadCrumbBar), new PropertyMetadata(0));

        /// <summary>
        /// Gets or sets the path of the current bread crumb
        /// </summary>
        public string Path
        {
            get { return (string)this.GetValue(PathProperty); }
            set { this.SetValue(PathProperty, value); }
        }

        /// <summary>
        /// Path changed event handler
        /// </summary>
        public event OnPathChangedEventHandler OnPathChanged;

        /// <summary>
        /// Gets/Sets the bread crumb BreadCrumbItem font size.
        /// </summary>
        public double BreadCrumbItemFontSize
        {
            get { return (double)(this.GetValue(BreadCrumbItemFontSizeProperty)); }
            set { this.SetValue(BreadCrumbItemFontSizeProperty, value); }
        }

        /// <summary>
        /// Gets/Sets the BreadCrumbIndex
        /// </summary>
        public int BreadCrumbIndex
        {
            get { return (int)this.GetValue(BreadCrumbIndexProperty); }
            set { this.SetValue(BreadCrumbIndexProperty, value); }
        }


        #endregion

        #region constructors

        /// <summary>
        /// Starts the bar with a root named "Home" at font size 11 and no image.
        /// </summary>
        public BreadCrumbBar()
            : this(new BreadCrumbItem("Home", null, 11))
        {

        }

        /// <summary>
        /// Entry 0 is the root, followed by connector/crumb pairs in the same order as
        /// _wrapPanelBar.Children; each added entry's Tag is its index plus one, while the root's
        /// is 0.
        /// </summary>
        List<IBreadCrumb> _items = new List<IBreadCrumb>();

        /// <summary>
        /// InitializeComponent runs first because CreateRoot and the LayoutUpdated subscription
        /// both use _wrapPanelBar; from then on each layout pass of the panel reruns the overflow
        /// check.
        /// </summary>
        public BreadCrumbBar(IBreadCrumb bcItem)
        {

            InitializeComponent();
            CreateRoot(bcItem);
            _wrapPanelBar.LayoutUpdated += new EventHandler(_wrapPanelBar_LayoutUpdated);
        }

        #endregion

        #region public Members

        /// <summary>
        /// The new crumb copies the name and image of bcItem but uses this bar's
        /// BreadCrumbItemFontSize. On a bar holding only the root, the connector lands at index 1
        /// with Tag 2 and the crumb at index 2 with Tag 3, named "item3".
        /// </summary>
        public void AddItem(IBreadCrumb bcItem)
        {
            ConnectorItem connectorItem = new ConnectorItem();
            _items.Add(connectorItem);

            connectorItem.Tag = _items.Count;
            BreadCrumbItem item = new BreadCrumbItem(bcItem.ItemName, bcItem.Image, this.BreadCrumbItemFontSize);
            item.MouseDown += new System.Windows.Input.MouseButtonEventHandler(Item_MouseDown);
            item.Style = StylesLoader.GetStyleFromResource("EmbeddedBlackTextStyle11");
            _items.Add(item);

            item.Tag = _items.Count;
            item.Name = "item" + item.Tag.ToString();

            _wrapPanelBar.Children.Add(connectorItem);
            _wrapPanelBar.Children.Add(item);

            // _path has no leading separator, so "Home" becomes "Home\Docs".
            _path += "\\" + bcItem.ItemName;

            // The new crumb is the last entry and is skipped, so it keeps the black style while
            // every earlier crumb gets the underlined link style.
            BreadCrumbsUpdater(UpdateBreadCrumbStyle);
            
            this.PathChanged(true);
        }

        /// <summary>
        /// Visits each TextBlock in _items except the final entry; with only the root present
        /// nothing is visited.
        /// </summary>
        private void BreadCrumbsUpdater(BreadCrumbUpdater updaterDelegate)
        {
             foreach (TextBlock breadCrumb in _items.Take(_items.Count - 1).Where((bc) => bc is TextBlock))
             {
                 updaterDelegate(breadCrumb);
             }
        }
        private delegate void BreadCrumbUpdater(TextBlock breadCrumb);

        private void UpdateBreadCrumbStyle(TextBlock breadCrumb)
        {
            breadCrumb.Style = StylesLoader.GetStyleFromResource("BlueTextStyle11Underline");
        }

        /// <summary>
        /// Removal works with a fresh delegate because delegates compare equal by target and
        /// method; removing a handler that was never added does nothing.
        /// </summary>
        private void UnregisterBreadCrumbMouseOverEvents(TextBlock breadCrumb)
        {
            breadCrumb.MouseEnter -= new System.Windows.Input.MouseEventHandler(item_MouseEnter);
            breadCrumb.MouseLeave -= new System.Windows.Input.MouseEventHandler(item_MouseLeave);
        }
       
        #endregion

        #region Private Members
        
        /// <summary>
        /// j steps back two places per pass, skipping connectors and never touching the final
        /// entry. With seven entries (root, connector, A, connector, B, connector, C), the passes
        /// give j = 4 (B), then 2 (A), then 0 (root), then -1, where the root is collapsed again
        /// and the loop stops even if the row still overflows. Each collapsed crumb gains hover
        /// handlers. Nothing happens before the control has a width, and any exception is caught
        /// and ignored.
        /// </summary>
        void CheckForOverFlow()
        {
            try
            {
                int i = 0;
                if (this.ActualWidth > 0)
                {
                    // Collapsed crumbs are measured by their "..." text, so each pass shrinks the
                    // total.
                    while (MeasureItems() > this.ActualWidth )
                    {
                        i++;
                        int j = _items.Count - 1 - i * 2;
                        if (j < 0)
                        {
                            ((TextBlock)_items[0]).Text = "...";
                            ((TextBlock)_items[0]).MouseEnter += new System.Windows.Input.MouseEventHandler(item_MouseEnter);
                            ((TextBlock)_items[0]).MouseLeave += new System.Windows.Input.MouseEventHandler(item_MouseLeave);
                            break;
                        }
                        ((TextBlock)_items[j]).Text = "...";
                        ((TextBlock)_items[j]).MouseEnter += new System.Windows.Input.MouseEventHandler(item_MouseEnter);
                        ((TextBlock)_items[j]).MouseLeave += new System.Windows.Input.MouseEventHandler(item_MouseLeave);
                    }
                }
            }
            catch { }


        }

        /// <summary>
        /// Measures the total width of the bread crumb items and connectors
        /// </summary>
        double MeasureItems()
        {
            // Sums each crumb's current text width, using its own font settings and the current
            // thread culture, plus each connector's ActualWidth.
            double width = 0;
            for (int i = 0; i < _items.Count; i++)
            {
                TextBlock textBlock = _items[i] as TextBlock;
                if (textBlock != null)
                {
                    Typeface typeface = new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch);
                    FormattedText formattedText = new FormattedText(textBlock.Text, System.Threading.Thread.CurrentThread.CurrentCulture, textBlock.FlowDirection, typeface, textBlock.FontSize, textBlock.Foreground);
                    width += formattedText.Width;
                }
                else
                {
                    // Any entry that is not a TextBlock is treated as a ConnectorItem, and it
                    // counts as zero until it has been laid out.
                    width += ((ConnectorItem)_items[i]).ActualWidth;
                }
            }
            return width;
        }

        /// <summary>
        /// OnPathChanged notify the control that path of the 
        /// bread crumb has changed and there is a need to resize
        /// the items in case the path is longer than the bar length
        /// </summary>
        /// <param name="isBarGrowing"></param>
        void PathChanged(bool isBarGrowing)
        {
            if (OnPathChanged != null)
            {
                // Resize builds _path with a trailing backslash, as in "Home\A\", and that is
                // dropped before reporting.
                if (_path.EndsWith("\\"))
                {
                    _path = _path.Remove(this.Path.Length - 1, 1);
                }
                OnPathChanged(this, new OnPathChangedEventArg(_path, isBarGrowing));
            }
        }

        /// <summary>
        /// Does not clear _items or the panel, so a rebuild must clear them first, as
        /// OnPathPropertyChanged does.
        /// </summary>
        private void CreateRoot(IBreadCrumb bcItem)
        {
            _root = new BreadCrumbItem(bcItem.ItemName,bcItem.Image,this.BreadCrumbItemFontSize);
            _root.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            _root.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            _root.MouseDown += new System.Windows.Input.MouseButtonEventHandler(Item_MouseDown);
            _root.Style = StylesLoader.GetStyleFromResource("EmbeddedBlackTextStyle11");
            _root.Tag = 0;
            try
            {
                // Spaces are removed; if the name is still not a valid element name, the setter's
                // ArgumentException is caught and the root stays unnamed.
                _root.Name = bcItem.ItemName.Replace(" ", String.Empty);
            }
            catch (ArgumentException) { }
            _items.Add(_root);
            _wrapPanelBar.Children.Add(_root);
            _path = bcItem.ItemName;
        }

        /// <summary>
        /// Root and path belong to this BreadCrumbBar instance.
        /// </summary>
        BreadCrumbItem _root;

        /// <summary>
        /// Root name followed by backslash-separated crumb names; it is what OnPathChanged reports
        /// and what ParentPath reads, and it can differ from the Path property.
        /// </summary>
        string _path;

        const string PATH_SEPARATOR = "\\";

        #endregion

        #region events

        /// <summary>
        /// Runs after each layout pass, including passes caused by the overflow check's own text
        /// changes.
        /// </summary>
        void _wrapPanelBar_LayoutUpdated(object sender, EventArgs e)
        {
            this.CheckForOverFlow();
        }

        /// <summary>
        /// On a width change, all full names are restored and the panel is refilled from _items, so
        /// the next layout pass collapses only as far as the new width needs.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.WidthChanged)
            {
                BreadCrumbsUpdater(UnregisterBreadCrumbMouseOverEvents);
                this._wrapPanelBar.Children.Clear();
                for (int i = 0; i < _items.Count; i++)
                {
                    if (_items[i] is TextBlock)
                    {
                        ((TextBlock)_items[i]).Text = _items[i].ItemName;
                    }
                    this._wrapPanelBar.Children.Add((FrameworkElement)_items[i]);
                }
            }
        }

        /// <summary>
        /// Reverses item_MouseEnter: the hovered crumb returns to "..." and the last crumb gets its
        /// name back.
        /// </summary>
        void item_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            int i = (int)((TextBlock)sender).Tag;

            if (i > 0)
            {
                ((TextBlock)_wrapPanelBar.Children[i - 1]).Text = "...";
                ((TextBlock)_wrapPanelBar.Children[_wrapPanelBar.Children.Count - 1]).Text = _items[_items.Count - 1].ItemName;
                return;
            }

            ((TextBlock)_wrapPanelBar.Children[0]).Text = "...";
            ((TextBlock)_wrapPanelBar.Children[_wrapPanelBar.Children.Count - 1]).Text = _items[_items.Count - 1].ItemName;
        }

        /// <summary>
        /// Tag minus one is the crumb's own index, and it is used on both _wrapPanelBar.Children
        /// and _items, which must therefore match; the last crumb is hidden as "..." to make room.
        /// </summary>
        void item_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            int i = (int)((TextBlock)sender).Tag;

            if (i > 0)
            {
                ((TextBlock)_wrapPanelBar.Children[i - 1]).Text = _items[i - 1].ItemName;
                ((TextBlock)_wrapPanelBar.Children[_wrapPanelBar.Children.Count - 1]).Text = "...";
                return;
            }

            ((TextBlock)_wrapPanelBar.Children[0]).Text = _items[0].ItemName;
            ((TextBlock)_wrapPanelBar.Children[_wrapPanelBar.Children.Count - 1]).Text = "...";
        }

        /// <summary>
        /// When Utilities.IsTerminalOffline() returns true, the click does not navigate and the
        /// current path is only reported again with isBarGrowing false.
        /// </summary>
        void Item_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if(Utilities.IsTerminalOffline())
            {
                PathChanged(false);
                return;
            }


            // Because Tag is the index plus one, or 0 for the root, Resize keeps the clicked crumb
            // and drops everything after it.
            int index = (int)((TextBlock)sender).Tag;
            this.Resize(index);

        }

        /// <summary>
        /// Entries root, connector, A, connector, B with index 3 (A's Tag) leave root, connector, A
        /// and a _path of "Home\A\". Index 0 removes everything and the root alone is put back; an
        /// index at or past the count, such as the last crumb's Tag, changes nothing.
        /// </summary>
        public void Resize(int index)
        {
            if (index >= _items.Count)
            {
                return;
            }

            BreadCrumbsUpdater(UnregisterBreadCrumbMouseOverEvents);
            _items.RemoveRange(index, _items.Count - index);
            _wrapPanelBar.Children.Clear();

            if (_items.Count == 0)
            {
                _wrapPanelBar.Children.Add(_root);
                _items.Add(_root);
                _path = _root.ItemName;
            }
            else
            {
                _path = String.Empty;
                for (int i = 0; i < _items.Count; i++)
                {
                    if (_items[i] is BreadCrumbItem)
                    {
                        _path += _items[i].ItemName + "\\";
                    }


                    if (_items[i] is TextBlock && ((TextBlock)_items[i]).Text != _items[i].ItemName)
                    {
                        ((TextBlock)_items[i]).Text = _items[i].ItemName;
                    }


                    _wrapPanelBar.Children.Add((FrameworkElement)_items[i]);


                }


            }


            //reformat the last item
            if (_wrapPanelBar.Children[_wrapPanelBar.Children.Count - 1] is TextBlock)
            {
                ((TextBlock)_wrapPanelBar.Children[_wrapPanelBar.Children.Count - 1]).Style = StylesLoader.GetStyleFromResource("EmbeddedBlackTextStyle11");
            }

            // A differing Path value runs OnPathPropertyChanged, which clears and rebuilds the
            // whole bar from the string before PathChanged reports the result.
            this.Path = _path;
            this.PathChanged(false);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the parent path of the current bread crumb
        /// </summary>
        public string ParentPath
        {
            // "Home\A\B" gives "Home\A"; a root-only path such as "Home" is returned unchanged.
            get
            {
                //if path not root
                if (_path.Contains("\\"))
                {
                    return _path.Substring(0, _path.LastIndexOf("\\"));
                }

                return _path;
            }
        }
        #endregion


        /// <summary>
        /// Empty parts are dropped when splitting, so "\Folder1\Folder2" makes Folder1 the root and
        /// adds Folder2 through AddItem, which raises OnPathChanged with isBarGrowing true. A
        /// one-segment path raises it here with false instead. An empty string, or one holding only
        /// separators, leaves the bar with no entries.
        /// </summary>
        static void OnPathPropertyChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            BreadCrumbBar bar = (BreadCrumbBar)target;

            if (e.NewValue != null)
            {
                bar._path = e.NewValue.ToString();
                string[] items = e.NewValue.ToString().Split(new string[] { "\\" }, StringSplitOptions.RemoveEmptyEntries);
                bar._wrapPanelBar.Children.Clear();
                bar._items.Clear();
                for (int i = 0; i < items.Length; i++)
                {
                    if (i == 0)
                    {
                        bar.CreateRoot(new BreadCrumbItem(items[i],null, bar.BreadCrumbItemFontSize));
                        if (items.Length == 1)
                        {
                            bar.PathChanged(false);
                        }
                    }
                    else
                    {
                        bar.AddItem(new BreadCrumbItem(items[i],null, bar.BreadCrumbItemFontSize));
                    }
                }
            }
        }
    }
}
