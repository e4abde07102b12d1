#region

using System.Windows;
using System.Windows.Controls;
using System.Threading;

#endregion

namespace Talrotro.OfficeTools.LinkManagerUI.Views
{
    /// <summary>
    /// Interaction logic for AnimatedWaitingIcon.xaml
    /// </summary>
    public partial class AnimatedWaitingIcon : UserControl
    {
        /// <summary>
        /// static counter for how many instances we have
        /// </summary>
        static int instanceCounter;
        /// <summary>
        /// The max we will allow
        /// </summary>
        const int maxInstances = 50;

        /// <summary>
        /// constructor
        /// </summary>
        public AnimatedWaitingIcon()
        {
            // Loaded and Unloaded are wired in XAML and start and stop the animation.
            InitializeComponent();
            _animatedImage.AnimatedBitmap = Resource.WaitingIcon;
        }

        /// <summary>
        /// stop the animation
        /// </summary>
        void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Only icons that actually started animating decrement the counter, so collapsed icons
            // beyond the limit leave the count unchanged.
            if (_animatedImage.IsAnimating)
            {
                Interlocked.Decrement(ref instanceCounter);
                _animatedImage.StopAnimate();
            }
        }

        /// <summary>
        /// start the animation
        /// </summary>
        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // At most maxInstances icons animate at once, counted across all instances; those
            // beyond the limit hide the animated image.
            if (instanceCounter < maxInstances)
            {
                if (_animatedImage != null)
                {
                    // Interlocked keeps the shared count consistent, but the check above and this
                    // increment are two separate steps.
                    Interlocked.Increment(ref instanceCounter);
                    _animatedImage.StartAnimate();
                    _staticImage.Visibility = Visibility.Collapsed;
                }
            }
            else
                _animatedImage.Visibility = Visibility.Collapsed;

        }
    }
}
