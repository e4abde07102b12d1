namespace Talrotro.OfficeTools.WPF.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;

    /// <summary>
    /// Represents a trimmed text block that is aware of whether its text is overlapping any portion of
    /// its parent which utilizes an <see cref="AdornerLayer"/>.
    /// </summary>
    public class LayeredTrimmedTextBlock : TrimmedTextBlock
    {

        #region Dependency properties

        /// <summary>
        /// Identifies the <see cref="IsOverlapping"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsOverlappingProperty = DependencyProperty.Register(
            "IsOverlapping", 
            typeof(bool),
            typeof(LayeredTrimmedTextBlock),
            new UIPropertyMetadata(false, IsOverlappingUpdate));

        /// <summary>
        /// Gets or sets whether or not the text of the <see cref="LayeredTrimmedTextBlock"/> is overlapping
        /// the border of a <see cref="Visual"/> that is its ancestor whose visual tree incorporates an 
        /// <see cref="AdornerLayer"/>.
        /// </summary>
        /// <remarks>
        /// When set to true, this property shrouds the text of the <see cref="TrimmedTextBlock"/> and uses a layered
        /// <see cref="Adorner"/> to draw the text in the instance above any of contents of the ancestors of the instance.
        /// </remarks>
        public bool IsOverlapping
        {
            get { return (bool)GetValue(IsOverlappingProperty); }
            set { SetValue(IsOverlappingProperty, value); }
        }
        #endregion

        /// <summary>
        /// Contains the brush originally used for drawing the text of the <see cref="TrimmedTextBlock"/>.
        /// </summary>
        private Brush _originalBrush;
        /// <summary>
        /// Contains the adorner that draws the visual representation of the <see cref="TrimmedTextBlock"/>.
        /// </summary>
        private TextBlockAdorner _adorner;

        /// <summary>
        /// Updates the state of the <see cref="LayeredTrimmedTextBlock"/> based on the new value of 
        /// the <see cref="IsOverlapping"/> dependency property.
        /// </summary>
        /// <param name="obj">The <see cref="LayeredTrimmedTextBlock"/> for which the value is to be updated.</param>
        /// <param name="e">The event args associated with the change in value of the <see cref="IsOverlapping"/> property.</param>
        private static void IsOverlappingUpdate(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // Owners of any other type are ignored.
            var trimmedTextBlock = obj as LayeredTrimmedTextBlock;

            if (trimmedTextBlock != null)
            {
                // The purpose of this adorner is to render a copy of the text using an exclusive
                // layer that sits above the normal layer visual elements are drawn.
                var adornerLayer = AdornerLayer.GetAdornerLayer(trimmedTextBlock);

                // GetAdornerLayer returns null when no ancestor supplies an adorner layer; the
                // change is then ignored.
                if (adornerLayer == null)
                {
                    // LayeredTrimmedTextBlock is expected to be used in a parent that has an
                    // AdornerLayer applied (that's what this is all about.)
                    return;
                }

                if (trimmedTextBlock.IsOverlapping)
                {
                    // The adorner is created only on the first switch to true; later switches reuse
                    // that same adorner instance.
                    if (trimmedTextBlock._adorner == null)
                    {
                        trimmedTextBlock._adorner = new TextBlockAdorner(trimmedTextBlock);
                    }

                    // Save the original brush for use later when setting is removed.
                    trimmedTextBlock._originalBrush = trimmedTextBlock.Foreground;

                    // Shroud the text block with a transparent brush so that when it's time to draw, there is
                    // nothing visible the original text block so that the only text rendered is the adorner.
                    trimmedTextBlock.Foreground = Brushes.Transparent;

                    // Add the text goodness to the adorner layer and let it handle the rendering.
                    adornerLayer.Add(trimmedTextBlock._adorner);
                }
                else
                {
                    // GetAdorners returns null when the element has no adorners. Its result is an
                    // array, so removing from the layer inside the loop does not disturb the
                    // iteration.
                    var adorners = adornerLayer.GetAdorners(trimmedTextBlock);

                    if (adorners != null)
                    {
                        foreach (var item in adorners)
                        {
                            // Only TextBlockAdorner instances are removed, so any other adorners
                            // on the element stay in place.
                            if (item is TextBlockAdorner)
                            {
                                // Remove the text goodness so the normal text is unveiled.
                                adornerLayer.Remove(item);
                            }
                        }
                    }

                    // Restore the original color to text block and let it take care of its business.
                    trimmedTextBlock.Foreground = trimmedTextBlock._originalBrush;
                }
            }
        }
    }
}
