namespace Talrotro.OfficeTools.WPF.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    
    /// <summary>
    /// Represents a <see cref="UserControl"/> to indicate that loading is in progress.
    /// </summary>
    public partial class LoadingProgressControl : UserControl
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LoadingProgressControl"/> class.
        /// </summary>
        public LoadingProgressControl()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Invokes when <see cref="UserControl"/> is unloaded.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // The animation is stopped before the image resource is disposed.
            this._animatedImage.StopAnimate();

            // Dispose the image resource to release its handle.
            this._animatedImage.AnimatedBitmap.Dispose();
        }

        /// <summary>
        /// Invokes when <see cref="UserControl"/> is loaded.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again after Unloaded when the control is re-added to a tree, which
            // restarts the animation here.
            if (this._animatedImage != null)
            {
                this._animatedImage.AnimatedBitmap = Resource.LoadingDaisy;
                this._animatedImage.StartAnimate();
            }
        }

        #endregion
    }
}
