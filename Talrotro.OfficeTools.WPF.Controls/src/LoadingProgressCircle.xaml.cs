using System.Windows;
using System.Windows.Controls;

namespace Talrotro.OfficeTools.WPF.Controls
{
    /// <summary>
    /// Interaction logic for LoadingProgressCircle.xaml
    /// </summary>
    public partial class LoadingProgressCircle : UserControl
    {
        #region Constructor

        //Constructor
        public LoadingProgressCircle()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The animation runs only while the control is in the visual tree: it starts on Loaded and
        /// stops on Unloaded.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            _animatedImage.StopAnimate(); //stop the circle animation
            _animatedImage.AnimatedBitmap.Dispose(); //release the image resources
            
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_animatedImage != null)
            {
                _animatedImage.AnimatedBitmap = Resource.LoadingCircle;
                _animatedImage.StartAnimate(); //start the circle animation
            }
        }

       #endregion
    }
}
