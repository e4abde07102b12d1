using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Talrotro.OfficeTools.WPF.Controls {
  /// <summary>
  /// <see cref="TextBlock"/> that exposes a boolean property that answers whether the text is trimmed or not.
  /// </summary>
  public class TrimmedTextBlock : TextBlock {
    /// <summary>
    /// The default is true, so a block reads as trimmed until the first size change computes the
    /// real value.
    /// </summary>
    private static DependencyProperty IsTrimmedProperty =
      DependencyProperty.Register("IsTrimmed", typeof(bool), typeof(TrimmedTextBlock), new PropertyMetadata(true));

    /// <summary>
    /// Initializes a new instance of the <see cref="TrimmedTextBlock"/> class.
    /// </summary>
    public TrimmedTextBlock() {
      // The value is recomputed on size changes and, once layout has run, on text changes.
      SizeChanged += TrimmedTextBlock_SizeChanged;
    }

    static TrimmedTextBlock() {
      TextProperty.OverrideMetadata(typeof(TrimmedTextBlock), new FrameworkPropertyMetadata((d, e) => {
        var block = (TrimmedTextBlock)d;
        block.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() => block.TrimmedTextBlock_SizeChanged(block, null)));
      }));
    }

    /// <summary>
    /// Gets or sets a value indicating whether text is trimmed or not.
    /// </summary>
    /// <value><c>true</c> if trimmed; otherwise, <c>false</c>.</value>
    public bool IsTrimmed {
      get { return (bool)GetValue(IsTrimmedProperty); }
      set { SetValue(IsTrimmedProperty, value); }
    }

    /// <summary>
    /// Handles the SizeChanged event of the TrimmedTextBlock control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="SizeChangedEventArgs"/> instance containing the event data.</param>
    private void TrimmedTextBlock_SizeChanged(object sender, SizeChangedEventArgs e) {
      //Calculate if the text was trimmed and set the ToolTip
      if (CalculateIsTextTrimmed()) {
        IsTrimmed = true;
        // The tooltip shows the full text only while it is trimmed. Setting it to null removes the
        // tooltip.
        ToolTip = Text;
      } else {
        IsTrimmed = false;
        ToolTip = null;
      }
    }

    /// <summary>
    /// Calculates whether the text currently displayed by the text block is trimmed or not.
    /// </summary>
    /// <returns>
    /// <c>True</c> if trimmed; otherwise, <c>false</c>.
    /// </returns>
    private bool CalculateIsTextTrimmed() {
      //If no trimming specified this flag will be false
      if (TextTrimming == TextTrimming.None) {
        return false;
      }

      //If the arrangement is not valid, return the previous value of IsTrimmed
      if (!IsArrangeValid) {
        // Before arrange is valid, ActualWidth and ActualHeight can be stale.
        return IsTrimmed;
      }

      //Calculate the size of the text wrapped to the current width
      Typeface typeface = new Typeface(FontFamily, FontStyle, FontWeight, FontStretch);
      // The text wraps at the current width. For example, two 16-unit lines give a height of 32,
      // which is more than an ActualHeight of 16, so the text counts as trimmed.
      FormattedText formattedText =
        new FormattedText(
          Text,
          Thread.CurrentThread.CurrentCulture,
          FlowDirection,
          typeface,
          FontSize,
          Foreground) {
          MaxTextWidth = ActualWidth,
        };

      //Compare the calculated height against the textblock
      return formattedText.Height > ActualHeight;
    }
  }
}
