/*
 * Shows a file path in six text blocks (prefix text, root, folders, a separator backslash, file
 * name, trailing text) and keeps it fitting its width by shrinking columns one at a time. Setting
 * Text splits the path with a regex, sets column limits and runs a full layout pass. Size changes
 * either repeat that full pass or move the shrinking column one step forward or back. The two
 * paths share the current column in the shrink order, the widths recorded when the shrinking
 * column changed, the last seen width and a flag that skips the full pass once it has run.
 */
#region

using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;

#endregion

namespace Talrotro.OfficeTools.LinkManagerUI.Views
{
    /// <summary>
    ///     Interaction logic for PathTextBlock.xaml
    /// </summary>
    public partial class PathTextBlock : UserControl
    {
        /// <summary>
        /// Every change, including one made from a binding, goes through TextPropertyChanged, which
        /// splits the path and relayouts.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(PathTextBlock), new PropertyMetadata(TextPropertyChanged));

        /// <summary>
        /// Grid columns in the order they give up space: folders (2), then root (1), then file name
        /// (4). Only the column at currentResizer is star-sized.
        /// </summary>
        private readonly int[] resizeOrder = {2, 1, 4};
        /// <summary>
        /// For each position in resizeOrder, the width that column had when it became the star
        /// column; growing past it hands the star back to the previous column.
        /// </summary>
        private readonly double[] ColSizeAtTimeOfChange = new double[3];
        private int currentResizer;
        /// <summary>
        /// Root width seen on the previous size change; 0 until the first one.
        /// </summary>
        private double lastSize;

        /// <summary>
        /// True once resetResizerData has laid out the current text at the current width, so later
        /// calls return early.
        /// </summary>
        private bool resizeAdjusted;
        public PathTextBlock()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Size changed wrapper
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void SizeChangedEventHandler(object sender, SizeChangedEventArgs e)
        {
            // A jump of more than 10 units, e.g. 500 to 520, forces a full relayout; smaller
            // steps, e.g. 500 to 505, only use the step logic below.
            if (Math.Abs(Root.ActualWidth - lastSize) > 10)
                resizeAdjusted = false;

            resetResizerData();


            // The first size change only records the width, because there is no earlier width to
            // compare with.
            if (lastSize == 0)
            {
                lastSize = Root.ActualWidth;
                return;
            }

            // Shrinking: when the star column has hit its MinWidth (within 0.5), it is pinned
            // there and the next column in the order becomes the star. The last column in the
            // order is never pinned.
            if (Root.ActualWidth < lastSize)
            {
                lastSize = Root.ActualWidth;

                if (currentResizer < resizeOrder.Length - 1 &&
                    Math.Abs(ContainerGrid.ColumnDefinitions[resizeOrder[currentResizer]].ActualWidth - ContainerGrid.ColumnDefinitions[resizeOrder[currentResizer]].MinWidth) < 0.5)
                {
                    ContainerGrid.ColumnDefinitions[resizeOrder[currentResizer]].Width = new GridLength(ContainerGrid.ColumnDefinitions[resizeOrder[currentResizer]].MinWidth);
                    currentResizer++;
                    // The handover width is recorded before the column turns star so that growing
                    // back past it later undoes this step.
                    ColSizeAtTimeOfChange[currentResizer] = ContainerGrid.ColumnDefinitions[resizeOrder[currentResizer]].ActualWidth;

                    ContainerGrid.ColumnDefinitions[resizeOrder[currentResizer]].Width = new GridLength(1, GridUnitType.Star);
                }
            }
            else
            {
                lastSize = Root.ActualWidth;

                // Growing: once the star column is at least as wide as when it took over, it goes
                // back to Auto and the previous column is made star again, so it can grow past the
                // MinWidth it was pinned at.
                if (currentResizer > 0 && ContainerGrid.ColumnDefinitions[resizeOrder[currentResizer]].ActualWidth >= ColSizeAtTimeOfChange[currentResizer])
                {
                    ContainerGrid.ColumnDefinitions[resizeOrder[currentResizer]].Width = new GridLength(1, GridUnitType.Auto);
                    currentResizer--;

                    ContainerGrid.ColumnDefinitions[resizeOrder[currentResizer]].Width = new GridLength(1, GridUnitType.Star);
                }
            }
        }

        /// <summary>
        /// Algorithm to adapt the view based upon the available table space, will consider minima
        /// </summary>
        private void resetResizerData()
        {
            double totalWidth = 0;
            // One column per child is assumed; since resizeOrder reaches column 4, the grid needs
            // at least five children and column definitions.
            int columnCount = ContainerGrid.Children.Count;
            double[] colWidth = new double[columnCount];

            // Returns before measuring when the control has no width yet or the current text and
            // width are already laid out.
            if (Root.ActualWidth <= 0 || resizeAdjusted)
                return;
            ContainerGrid.HorizontalAlignment = HorizontalAlignment;

            for (int i = 0; i < columnCount; i++)
            {

                // Only a child of exactly type TextBlock is measured. A column with no such child,
                // or whose font has no name for the current UI language, counts as width 0.
                UIElement t = ContainerGrid.Children.Cast<UIElement>().FirstOrDefault(j => Grid.GetColumn(j) == i);
                if (t != null)
                {
                    if (t.GetType() == typeof(TextBlock))
                    {
                        TextBlock tb = t as TextBlock;

                        string family;
                        if (tb.FontFamily.FamilyNames.TryGetValue(System.Windows.Markup.XmlLanguage.GetLanguage(CultureInfo.CurrentUICulture.IetfLanguageTag), out family))
                        {
                            var ft = new FormattedText(tb.Text, CultureInfo.CurrentUICulture,
                                tb.FlowDirection, new Typeface(family), tb.FontSize, Brushes.Black);

                            colWidth[i] = ft.Width;
                            totalWidth += ft.Width;
                        }
                    }
                }
            }


            // check if first resizer can fit into box:
            for (int i = 0; i < ColSizeAtTimeOfChange.Length; i++)
                ColSizeAtTimeOfChange[i] = colWidth[resizeOrder[i]];

            // The layout starts fresh: every column Auto and the first column in the order star.
            currentResizer = 0;
            for (int i = 0; i < columnCount; i++)
                ContainerGrid.ColumnDefinitions[i].Width = new GridLength(1, GridUnitType.Auto);

            ContainerGrid.ColumnDefinitions[resizeOrder[0]].Width = new GridLength(1, GridUnitType.Star);

            bool accepted = false;
            // While the measured text is wider than the control, the current column is pinned at
            // MinWidth only if the rest still overflows even then. Example: total 600, width 400,
            // folders 300 with MinWidth 20: 600 - 300 + 20 = 320 fits, so folders stays star and
            // the loop stops.
            while (totalWidth > Root.ActualWidth && !accepted)
            {
                // subtract min value
                double minWidth = ContainerGrid.ColumnDefinitions[resizeOrder[currentResizer]].MinWidth;

                if (currentResizer < resizeOrder.Length - 1 && totalWidth - colWidth[resizeOrder[currentResizer]] + minWidth > Root.ActualWidth)
                {
                    ContainerGrid.ColumnDefinitions[resizeOrder[currentResizer]].Width = new GridLength(minWidth);
                    // Pinning a column removes its text width above MinWidth from the running
                    // total used by the next check.
                    totalWidth -= colWidth[resizeOrder[currentResizer]] - minWidth;
                    currentResizer++;

                    ContainerGrid.ColumnDefinitions[resizeOrder[currentResizer]].Width = new GridLength(1, GridUnitType.Star);
                }
                else
                    accepted = true;
            }

            // Set even when nothing had to shrink, so small size changes skip this pass until the
            // text or a large size change clears it.
            resizeAdjusted = true;
        }

        #region text assignment

        /// <summary>
        /// Small wrapper for dp
        /// </summary>
        public string Text
        {
            get { return (string) GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Hook for the text property, splits a path into its parts and assigns them to the text blocks
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        public static void TextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PathTextBlock me = (PathTextBlock) d;
            Console.WriteLine("TextPropertyChanged!");
                var value = (string) e.NewValue;
                if (value == null)
                    value = string.Empty;
                // Group 2 is an optional drive ("C:") or UNC share ("\\server\share"), group 3 is
                // one or more "folder\" segments with an optional leading backslash, and the match
                // ends with a final name. Allowed name characters include spaces, so trailing
                // words separated by spaces become part of the file name.
                var regex = new Regex(@"(([a-zA-Z]:|\\\\[a-zA-Z0-9_.$]+\\[a-zA-Z0-9_.$]+)?(\\?(?:[^\\/:*?""<>|\r\n]+\\)+)[^\\/:*?""<>|\r\n]+)");
                
                var m = regex.Match(value);
                if (m.Success)
                {
                    // Example "File: C:\data\reports\q1.xlsx": part0 "File: ", part1 "C:\", part2
                    // "data\reports", part4 "q1.xlsx", part5 empty.
                    string part0 = value.Substring(0, m.Index);
                    string folders = m.Groups[3].Value;
                    // A leading backslash in the folder group belongs to the root, so it is moved
                    // into part1 ("C:" becomes "C:\").
                    bool rooted = folders.StartsWith(@"\");
                    string part1 = m.Groups[2].Value + (rooted ? @"\" : "");
                    // A leading backslash of the folder group is removed, and TrimEnd
                    // removes the trailing backslash. Txt3 shows that backslash separately.
                    string part2 = (rooted ? folders.Substring(1) : folders).TrimEnd('\\');
                    // The +1 skips the backslash trimmed from part2, which Txt3 shows instead. In
                    // the example, 3 + 1 + 12 = 16 is where "q1.xlsx" starts in the match.
                    string part4 = m.Value.Substring(part1.Length + 1 + part2.Length);
                    string part5 = value.Substring(m.Index + m.Length);
                    
                    me.Txt0.Text = part0;
                    me.Txt1.Text = part1;
                    me.Txt2.Text = part2;
                    me.Txt3.Text = @"\";
                    me.Txt4.Text = part4;
                    me.Txt5.Text = part5;

                    // set static limits for col 1 and col 2:
                    string family = "";
                    if (me.Txt2.FontFamily.FamilyNames.TryGetValue(XmlLanguage.GetLanguage(CultureInfo.CurrentUICulture.IetfLanguageTag), out family))
                    {
                        var ft = new FormattedText(part2, CultureInfo.CurrentUICulture,
                            me.Txt2.FlowDirection, new Typeface(family), me.Txt2.FontSize, Brushes.Black);
                        // The folder column can shrink but never grows wider than its own text.
                        me.Col2.MaxWidth = ft.Width;

                        ft = new FormattedText("_", CultureInfo.CurrentUICulture,
                            me.Txt1.FlowDirection, new Typeface(family), me.Txt1.FontSize, Brushes.Black);
                        // The root column keeps at least the width of one "_" when it is pinned.
                        me.Col1.MinWidth = ft.Width;
                    }
                }
                else
                {
                    // Text that holds no path goes whole into the folder block. Its column cap is
                    // lifted so it can take the full width.
                    me.Txt0.Text = "";
                    me.Txt0.MinWidth = 0;
                    me.Txt1.Text = "";
                    me.Txt1.MinWidth = 0;
                    me.Txt2.Text = value;
                    me.Txt2.MinWidth = 5;
                    me.Col2.MaxWidth = double.PositiveInfinity;
                    me.Txt3.Text = "";
                    me.Txt3.MinWidth = 0;
                    me.Txt4.Text = "";
                    me.Txt4.MinWidth = 0;
                    me.Txt5.Text = "";
                    me.Txt5.MinWidth = 0;
                }
                // The flag is cleared so the full layout pass runs for the new text, even at an
                // unchanged width.
                me.resizeAdjusted = false;
                me.resetResizerData();
        }

    #endregion
    }
}
