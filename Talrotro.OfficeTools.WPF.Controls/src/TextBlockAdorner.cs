using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Talrotro.OfficeTools.WPF.Controls.Utils;

namespace Talrotro.OfficeTools.WPF.Controls {
  /// <summary>
  /// Adorner that will draw two <see cref="TextBlock"/>s overlapping each other: two show the same text, one normal and 
  /// the other forced on one line through <see cref="TextBlock"/> styling and behavior. The idea is that the truncated 
  /// text block will display the text trimmed and ignore word wrapping, whereas this adorner renders the same text on 
  /// a single line.
  /// </summary>
  public class TextBlockAdorner : Adorner {
    private readonly VisualCollection _collection;
    private readonly TextBlock _textBlockTop;
    private readonly TextBlock _textBlock;

    /// <summary>
    /// Initializes a new instance of the <see cref="TextBlockAdorner" /> class, represented the adorned text block
    /// and the behavior associated to it.
    /// </summary>
    /// <param name="adornedElement">The adorned element.</param>
    public TextBlockAdorner(LayeredTrimmedTextBlock adornedElement) : base(adornedElement) {
      _collection = new VisualCollection(this);
      _textBlockTop = new TextBlock();
      _textBlock = adornedElement;

      // Binding to the adorned block keeps the overlay's text in step whenever the adorned text
      // changes.
      Binding binding = new Binding("Text") { Source = adornedElement };
      _textBlockTop.SetBinding(TextBlock.TextProperty, binding);

      _textBlockTop.MouseMove += _textBlockTop_MouseMove;
      _textBlockTop.MouseDown += _textBlockTop_MouseDown;

      _collection.Add(_textBlockTop);

      // Font and colour are copied once here, so later changes on the adorned block do not reach
      // the overlay.
      SetAdornerStyle();
    }

    /// <summary>
    /// Handles the MouseMove event of the <see cref="_textBlockTop" /> control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
    private void _textBlockTop_MouseMove(object sender, MouseEventArgs e) {
      if (e.LeftButton == MouseButtonState.Pressed) {
        // The full text of the adorned block is dragged as a copy, not the trimmed text shown.
        // DoDragDrop returns only when the drag ends.
        DragDrop.DoDragDrop(_textBlock, _textBlock.Text, DragDropEffects.Copy);
      }
    }

    /// <summary>
    /// Handles the MouseDown event of the <see cref="_textBlockTop" /> control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
    private void _textBlockTop_MouseDown(object sender, MouseButtonEventArgs e) {
      // The search starts from the adorned block because the adorner sits in the adorner layer,
      // outside the cell's visual tree. It gives null when the block is not inside a DataGrid.
      DataGridCell cell = VisualTreeHelperMethods.GetVisualParent<DataGridCell>(_textBlock);
      if (cell != null) {
        cell.IsSelected = true;
      }
    }

    /// <summary>
    /// Sets the adorner style in order to match the look and feel of the adorned <see cref="TextBlock"/>.
    /// </summary>
    private void SetAdornerStyle() {
      _textBlockTop.FontFamily = _textBlock.FontFamily;
      _textBlockTop.FontSize = _textBlock.FontSize;
      _textBlockTop.FontWeight = _textBlock.FontWeight;
      _textBlockTop.Foreground = _textBlock.Foreground;
      // A transparent brush, unlike a null one, still takes hit testing across the overlay's whole
      // area.
      _textBlockTop.Background = Brushes.Transparent;
    }

    /// <summary>
    /// Returns the visual child from this adorner given its index.
    /// </summary>
    /// <param name="index">Index of child adorner.</param>
    /// <returns>The visual child at the requested index.</returns>
    protected override Visual GetVisualChild(int index) {
      // The collection holds only the top block, so the only valid index is 0.
      return _collection[index];
    }

    /// <summary>
    /// Gets the number of visual child elements within this element.
    /// </summary>
    protected override int VisualChildrenCount {
      get { return _collection.Count; }
    }

    /// <summary>
    /// Positions child elements and determines a size for a <see cref="T:System.Windows.FrameworkElement" /> derived class.
    /// </summary>
    /// <param name="finalSize">The final area within the parent that this object should use to arrange itself and its children.</param>
    /// <returns>
    /// The actual size that is used after the element is arranged in layout.
    /// </returns>
    protected override Size ArrangeOverride(Size finalSize) {
      // The overlay is arranged 100 units wider than the adorned block's desired width. Keep this
      // rectangle the same as the one drawn in OnRender.
      _textBlockTop.Arrange(new Rect(0, 0, _textBlock.DesiredSize.Width + 100.0, _textBlock.DesiredSize.Height));
      return finalSize;
    }

    /// <summary>
    /// When overridden in a derived class, participates in rendering operations that are directed by the layout system. The rendering instructions for this element are not used directly when this method is invoked, and are instead preserved for later asynchronous use by layout and drawing.
    /// </summary>
    /// <param name="drawingContext">The drawing instructions for a specific element. This context is provided to the layout system.</param>
    protected override void OnRender(DrawingContext drawingContext) {
      // With a null fill and a transparent zero-width pen, nothing visible is drawn.
      drawingContext.DrawRectangle(
        null,
        new Pen {
          Brush = Brushes.Transparent,
          Thickness = 0.0
        },
        new Rect(0, 0, _textBlock.DesiredSize.Width + 100.0, _textBlock.DesiredSize.Height));
    }
  }
}
