using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Talrotro.OfficeTools.WPF.Controls
{
    /// <summary>
    /// Pairs one displayed element with its name; the element's RenderTransform must be a
    /// ScaleTransform.
    /// </summary>
    public class CarouselItem
    {
        //name, this is the name used for the front item for the carousel
        private string _name;

        //single element that is displayed in the carousel
        private FrameworkElement _item;

        //reference to the carousel, this item is created
        private Carousel _carousel;

        public CarouselItem(Carousel carousel, FrameworkElement item, string name)
        {
            _item = item;
            _carousel = carousel;
            _name = name;
        }

        /// <summary>
        /// this method will update the image in the carousel
        /// </summary>
        /// <param name="left">canvas left reference</param>
        /// <param name="top">canvas top reference</param>
        /// <param name="zIndex">determines layering in canvas</param>
        /// <param name="scale">scales the item</param>
        /// <param name="opacity">fades out the item</param>
        public void Update(double left, double top, int zIndex, double scale, double opacity)
        {
            // Sets positions directly; a storyboard still holding these properties keeps showing
            // its animated value.
            Canvas.SetLeft(_item, left);
            Canvas.SetTop(_item, top);
            Panel.SetZIndex(_item, zIndex);
            // Scale and opacity of zero hide the item without taking it out of the canvas.
            _item.Opacity = opacity;
            ((ScaleTransform)_item.RenderTransform).ScaleX = scale;
            ((ScaleTransform)_item.RenderTransform).ScaleY = scale;
        }

        #region property getters / setters

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public FrameworkElement Element
        {
            get { return _item; }
        }

        #endregion
    }
}
