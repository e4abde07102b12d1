using System.Windows.Controls;
using System.Windows;

namespace Talrotro.OfficeTools.LinkManagerUI.Views {
    /// <summary>
    /// Interaction logic for AnimatedProgress.xaml
    /// </summary>
    public partial class AnimatedProgress : UserControl {
        public AnimatedProgress() {
            InitializeComponent();
            _animatedImage.AnimatedBitmap = Resource.WaitingIcon;
        }

        /// <summary>
        /// Stops the animation when the control leaves the tree, so no hidden animation keeps
        /// running.
        /// </summary>
        private void UserControl_Unloaded(object sender, System.Windows.RoutedEventArgs e) {
            // most likely, the task that this control represents is completed
            // and this control is covered over by some other control or the app is quit
            _animatedImage.StopAnimate();
        }

        /// <summary>
        /// Loaded can fire again after Unloaded, so the animation starts again each time the
        /// control is shown.
        /// </summary>
        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            if (_animatedImage != null) {
                _animatedImage.StartAnimate();
            }
        }


    }
}
