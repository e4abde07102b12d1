/*
 * Builds WPF DataTemplates in code for the cells of a table-like view, where each template reads
 * one element of the row item through the indexer path "[count]". GetCellTemplate picks a builder
 * by CellTemplateType. Each builder makes a FrameworkElementFactory tree around a text block or an
 * editable text box, sets margins from the index's position (first, last or in between), and
 * attaches converter bindings for alignment, colour, overlap, read-only state or a context menu.
 * The caller's Binding supplies the displayed text, and the override builder changes that Binding
 * in place.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Talrotro.OfficeTools.WPF.Controls.Converters;
using Talrotro.OfficeTools.WPF.Controls.Renderer;


namespace Talrotro.OfficeTools.WPF.Controls
{
    /// <summary>
    /// Holds only static builders; the instance type carries no state.
    /// </summary>
    public class CellTemplateLoader
    {
        private const string EMBEDDED_STYLES_PATH = "Talrotro.OfficeTools.WPF.Controls.Resources.EmbeddedStyles.xaml";

        /// <summary>
        /// Maps a cell type to its builder; count is the element index used in every "[count]" path
        /// and totalCount is the number of indices, used to spot the last one. Any type not listed
        /// returns null, so callers must handle a missing template.
        /// </summary>
        public static DataTemplate GetCellTemplate(CellTemplateType cellTemplateType, Binding binding, int count, int totalCount, ICommand relayCommand)
        {
            switch (cellTemplateType)
            {
                case CellTemplateType.SubscriptionValueType:
                    return GetRealTimeCellTemplate(binding, count, totalCount);

                // The two history types and the fundamental type share one read-only template with
                // an optional context menu.
                case CellTemplateType.HistoryValueType:
                case CellTemplateType.HistoryValueWithSegmentsType:
                case CellTemplateType.FundamentalValueType:
                    return GetHistoricalCellTemplate(binding, count, totalCount, relayCommand);

                case CellTemplateType.ReferenceValueType:
                    return GetReferenceCellTemplate(binding, count, totalCount);

                case CellTemplateType.OverrideReferenceValueType:
                    // Index 0 stays a read-only reference text block; for example count 2 gets an
                    // editable OverridenTextBox instead.
                    return count == 0 ?
                        GetReferenceCellTemplate(binding, count, totalCount) :
                        GetOverrideCellTemplate(binding, count, totalCount);

                default:
                    return null;
            }
        }

        /// <summary>
        /// Builds a template that ignores any index and wraps long text over several lines instead
        /// of trimming it. Its alignment always comes from element [0] of the data item, whatever
        /// the text binding points at.
        /// </summary>
        public static DataTemplate GetSingleCellTemplate(Binding binding)
        {
            var ROW_HEIGHT = 13;
            DataTemplate dataTemplate = new DataTemplate();

            DataTrigger textAlignmentStringTrigger = new DataTrigger();
            DataTrigger textAlignmentLeftTrigger = new DataTrigger();
            DataTrigger textAlignmentCenterTrigger = new DataTrigger();

            // Each trigger gets its own Binding, and all three read element [0], so alignment
            // follows the first element of the row.
            Binding textAlignmentBinding = new Binding(string.Format("[{0}]", 0));
            Binding textAlignmentLeftBinding = new Binding(string.Format("[{0}]", 0));
            Binding textAlignmentCenterBinding = new Binding(string.Format("[{0}]", 0));

            // Only the trigger whose Value equals the converter's output applies its setter. If
            // the converter returns some other value, the TextBlock keeps its default alignment.
            Setter textAlignmentSetter = new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right);
            Setter textAlignmentLeftSetter = new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left);
            Setter textAlignmentCenterSetter = new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center);

            // text is right alignment
            textAlignmentBinding.Converter = new DataToTextAlignmentConverter();
            textAlignmentStringTrigger.Binding = textAlignmentBinding;
            textAlignmentStringTrigger.Value = TextAlignment.Right;
            textAlignmentStringTrigger.Setters.Add(textAlignmentSetter);

            // text is left alignment
            textAlignmentLeftBinding.Converter = new DataToTextAlignmentConverter();
            textAlignmentLeftTrigger.Binding = textAlignmentLeftBinding;
            textAlignmentLeftTrigger.Value = TextAlignment.Left;
            textAlignmentLeftTrigger.Setters.Add(textAlignmentLeftSetter);
            
            // text is center alignment
            textAlignmentCenterBinding.Converter = new DataToTextAlignmentConverter();
            textAlignmentCenterTrigger.Binding = textAlignmentCenterBinding;
            textAlignmentCenterTrigger.Value = TextAlignment.Center;
            textAlignmentCenterTrigger.Setters.Add(textAlignmentCenterSetter);

            dataTemplate.Triggers.Add(textAlignmentStringTrigger);
            dataTemplate.Triggers.Add(textAlignmentLeftTrigger);
            dataTemplate.Triggers.Add(textAlignmentCenterTrigger);
            dataTemplate.DataType = typeof(string);
            // TextTrimming.None with WrapWithOverflow lets text grow to more lines rather than
            // show an ellipsis. Top alignment and a fixed line height of 13 keep the lines evenly
            // spaced from the top.
            FrameworkElementFactory visualTree = new FrameworkElementFactory(typeof(TrimmedTextBlock));

            visualTree.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.None);
            visualTree.SetValue(TextBlock.TextWrappingProperty, TextWrapping.WrapWithOverflow);
            visualTree.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Top);
            visualTree.SetValue(TextBlock.LineHeightProperty, (double)ROW_HEIGHT);
            visualTree.SetValue(FrameworkElement.MarginProperty, new Thickness(5, 5, 5, 5));
            visualTree.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
            visualTree.SetValue(TextBlock.ForegroundProperty, Brushes.Black);
            visualTree.SetBinding(TextBlock.TextProperty, binding);
            dataTemplate.VisualTree = visualTree;

            return dataTemplate;
        }
        /// <summary>
        /// Builds an editable text box cell. Its colour, content alignment and read-only state each
        /// come from a converter on element [count] of the row item.
        /// </summary>
        private static DataTemplate GetOverrideCellTemplate(Binding binding, int count, int totalcount)
        {
            DataTemplate dataTemplate = new DataTemplate() { DataType = typeof(string) };
            

            FrameworkElementFactory visualTree = new FrameworkElementFactory(typeof(OverridenTextBox));
            visualTree.SetValue(TextBox.TextWrappingProperty, TextWrapping.NoWrap);
            // The transparent background and zero border make the text box look like the read-only
            // text cells around it.
            visualTree.SetValue(Control.BackgroundProperty, Brushes.Transparent);
            visualTree.SetValue(Control.BorderThicknessProperty, new Thickness(0));
            visualTree.SetBinding(Control.ForegroundProperty, new Binding(string.Format("[{0}]", count))
            {
                Converter = TextValueToBrushConverter.Instance
            });
                
            visualTree.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            visualTree.SetValue(ContentControl.HorizontalContentAlignmentProperty, new Binding(string.Format("[{0}]", count))
            {
                Converter = DataToTextAlignmentConverter.Instance
            });
            // Whether the cell can be edited is worked out per row from the value at [count], not
            // fixed for the column.
            visualTree.SetValue(TextBoxBase.IsReadOnlyProperty, new Binding(string.Format("[{0}]", count))
            {
                Converter = CellTypeToReadOnlyConverter.Instance
            });
            visualTree.SetValue(TextBoxBase.AutoWordSelectionProperty, true);
            visualTree.SetValue(UIElement.AllowDropProperty, false);
            // Non-first indices are right-aligned, and only the last one gets a 6-unit right
            // margin. For example, with totalcount 4 index 3 gets (0,0,6,0), while indices 1 and 2
            // get no margin.
            if (count > 0)
            {
                visualTree.SetValue(TextBox.TextAlignmentProperty, TextAlignment.Right);
                if (count == totalcount - 1)
                {
                    visualTree.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 0, 6, 0));
                }
            }
            else
            {
                visualTree.SetValue(TextBox.TextAlignmentProperty, TextAlignment.Left);
                visualTree.SetValue(FrameworkElement.MarginProperty, new Thickness(5, 0, 0, 0));

            }
            // The caller's Binding object is changed in place. WPF forbids changing a binding once
            // it is in use, so a fresh one must be passed for each call. OverridenTextBox commits
            // an edit itself: into the cell's RowDataValue, or else back through this binding.
            binding.Mode = BindingMode.TwoWay;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.Explicit;
            // After an explicit commit, the element raises SourceUpdated so that handlers can
            // react to the edited value.
            binding.NotifyOnSourceUpdated = true;
            visualTree.SetBinding(TextBox.TextProperty, binding);
            
            dataTemplate.VisualTree = visualTree;

            return dataTemplate;
        }

        /// <summary>
        /// Builds a read-only, trimmed text cell whose foreground turns green or red from the sign
        /// the converter reports for element [count].
        /// </summary>
        private static DataTemplate GetReferenceCellTemplate(Binding binding, int count, int totalcount)
        {
            DataTemplate dataTemplate = new DataTemplate();

            // The converter's result picks the trigger: 1 sets green and -1 sets red. Any other
            // result fires neither trigger and keeps the default foreground.
            DataTrigger positiveValueTrigger = new DataTrigger();
            DataTrigger negativeValueTrigger = new DataTrigger();

            Binding positiveValueBinding = new Binding(string.Format("[{0}]", count));
            Binding negativeValueBinding = new Binding(string.Format("[{0}]", count));

            Setter redForegroundSetter = new Setter(TextBlock.ForegroundProperty, Brushes.Red);
            Setter greenForegroundSetter = new Setter(TextBlock.ForegroundProperty, Brushes.Green);

            positiveValueBinding.Converter = new PositiveNegativeValueToBrushConverter();
            positiveValueTrigger.Binding = positiveValueBinding;
            positiveValueTrigger.Value = 1;
            positiveValueTrigger.Setters.Add(greenForegroundSetter);

            negativeValueBinding.Converter = new PositiveNegativeValueToBrushConverter();
            negativeValueTrigger.Binding = negativeValueBinding;
            negativeValueTrigger.Value = -1;
            negativeValueTrigger.Setters.Add(redForegroundSetter);

            dataTemplate.Triggers.Add(positiveValueTrigger);
            dataTemplate.Triggers.Add(negativeValueTrigger);
            dataTemplate.DataType = typeof(string);

            // The overlap flag comes from the value at [count] through
            // ValueToOverlappingStyleConverter, so it is decided for each row.
            FrameworkElementFactory visualTree = new FrameworkElementFactory(typeof(LayeredTrimmedTextBlock));
            visualTree.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
            visualTree.SetValue(LayeredTrimmedTextBlock.IsOverlappingProperty, new Binding(string.Format("[{0}]", count))
            {

                Converter = ValueToOverlappingStyleConverter.Instance
            });
            visualTree.SetValue(TextBlock.TextWrappingProperty, TextWrapping.NoWrap);
            // The position rule matches the override template, so reference and override cells
            // line up in the same column. For example, the last index gets a 6-unit right margin.
            if (count > 0)
            {
                visualTree.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Right);
                if (count == totalcount - 1)
                {
                    visualTree.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 0, 6, 0));
                }
            }
            else
            {
                visualTree.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Left);
                visualTree.SetValue(FrameworkElement.MarginProperty, new Thickness(5, 0, 0, 0));

            }
            visualTree.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            // Alignment is also bound to the converter output for element [count], so the
            // displayed value itself steers the final alignment.
            visualTree.SetValue(TextBlock.TextAlignmentProperty, new Binding(string.Format("[{0}]", count))
            {
                Converter = DataToTextAlignmentConverter.Instance
            });
            visualTree.SetBinding(TextBlock.TextProperty, binding);
            dataTemplate.VisualTree = visualTree;

            return dataTemplate;
        }

        /// <summary>
        /// Builds a read-only, trimmed text cell for history-like types, with no colour triggers.
        /// </summary>
        private static DataTemplate GetHistoricalCellTemplate(Binding binding, int count, int totalcount, ICommand relayCommand)
        {
            DataTemplate dataTemplate = new DataTemplate();
            dataTemplate.DataType = typeof(string);

            FrameworkElementFactory visualTree = new FrameworkElementFactory(typeof(LayeredTrimmedTextBlock));

            // Index 0 gets only a 5-unit left margin, and every other index gets 3 units on each
            // side, whether or not it is the last.
            if (count == 0)
                visualTree.SetValue(FrameworkElement.MarginProperty, new Thickness(5, 0, 0, 0));
            else
                visualTree.SetValue(FrameworkElement.MarginProperty, new Thickness(3, 0, 3, 0));

            // The context menu is attached only when both a command exists and the index is above
            // 0. The converter receives an array of a black brush and the command as its
            // parameter, and builds the menu from the value at [count].
            if (count > 0 && relayCommand != null)
            {
                visualTree.SetValue(FrameworkElement.ContextMenuProperty, new Binding(string.Format("[{0}]", count))
                {
                    Converter = DataTypeToContextMenuConverter.Instance,
                    ConverterParameter = new object[]{ Brushes.Black, relayCommand }
                });
            }
            
            visualTree.SetValue(LayeredTrimmedTextBlock.IsOverlappingProperty, new Binding(string.Format("[{0}]", count))
            {

                Converter = ValueToOverlappingStyleConverter.Instance
            });
            visualTree.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
            visualTree.SetValue(TextBlock.TextWrappingProperty, TextWrapping.NoWrap);
            visualTree.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            visualTree.SetValue(TextBlock.TextAlignmentProperty, new Binding(string.Format("[{0}]", count))
            {
                Converter = DataToTextAlignmentConverter.Instance
            });
            visualTree.SetBinding(TextBlock.TextProperty, binding);
            dataTemplate.VisualTree = visualTree;

            return dataTemplate;
        }
 
        /// <summary>
        /// Builds a read-only, trimmed text cell for subscription values, using the same green and
        /// red sign triggers as the reference template.
        /// </summary>
        private static DataTemplate GetRealTimeCellTemplate(Binding binding, int count, int totalcount)
        {
            DataTemplate dataTemplate = new DataTemplate();

            DataTrigger positiveValueTrigger = new DataTrigger();
            DataTrigger negativeValueTrigger = new DataTrigger();


            Binding positiveValueBinding = new Binding(string.Format("[{0}]", count));
            Binding negativeValueBinding = new Binding(string.Format("[{0}]", count));


            Setter redForegroundSetter = new Setter(TextBlock.ForegroundProperty, Brushes.Red);
            Setter greenForegroundSetter = new Setter(TextBlock.ForegroundProperty, Brushes.Green);
            positiveValueBinding.Converter = new PositiveNegativeValueToBrushConverter();
            positiveValueTrigger.Binding = positiveValueBinding;
            positiveValueTrigger.Value = 1;
            positiveValueTrigger.Setters.Add(greenForegroundSetter);

            negativeValueBinding.Converter = new PositiveNegativeValueToBrushConverter();
            negativeValueTrigger.Binding = negativeValueBinding;
            negativeValueTrigger.Value = -1;
            negativeValueTrigger.Setters.Add(redForegroundSetter);

            dataTemplate.Triggers.Add(positiveValueTrigger);
            dataTemplate.Triggers.Add(negativeValueTrigger);
            dataTemplate.DataType = typeof(string);

            FrameworkElementFactory visualTree = new FrameworkElementFactory(typeof(TrimmedTextBlock));

            // The last-index test runs before the first-index test. So with totalcount 1, index 0
            // is also the last and gets (5,0,6,0), not (5,0,0,0). Middle indices get 5 units on
            // each side.
            if(count == totalcount - 1)
            {
                visualTree.SetValue(FrameworkElement.MarginProperty, new Thickness(5, 0, 6, 0));
            }
            else if(count == 0)
            {
                visualTree.SetValue(FrameworkElement.MarginProperty, new Thickness(5, 0, 0, 0));
            }
            else
            {
                visualTree.SetValue(FrameworkElement.MarginProperty, new Thickness(5, 0, 5, 0));
            }

            // Character ellipsis with NoWrap keeps each value on one line and cuts long text
            // short.
            visualTree.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
            visualTree.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            visualTree.SetValue(TextBlock.TextWrappingProperty, TextWrapping.NoWrap);
            // Alignment here comes only from the converter output for element [count]; no rule
            // based on position is applied.
            visualTree.SetValue(TextBlock.TextAlignmentProperty, new Binding(string.Format("[{0}]", count))
            {
                Converter = DataToTextAlignmentConverter.Instance
            });
            visualTree.SetBinding(TextBlock.TextProperty, binding);
            dataTemplate.VisualTree = visualTree;

            return dataTemplate;
        }



    }
}
