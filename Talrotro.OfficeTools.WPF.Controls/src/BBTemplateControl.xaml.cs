/*
 * Tile control that swaps a preview image for a description on hover and animates the image's
 * opacity. Two half-second animations are built once and shared through one storyboard. On enter,
 * the image fades from 1 to 0 and collapses while the description shows. On leave, or when the
 * image's binding target updates, the description hides and the image fades back from 0 to 1.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Talrotro.OfficeTools.WPF.Controls
{
    /// <summary>
    /// Interaction logic for BBTemplateControl.xaml
    /// </summary>
    public partial class BBTemplateControl : UserControl
    {
        #region Members

        private DoubleAnimation _doubleAnimationMouseEnter;
        private DoubleAnimation _doubleAnimationMouseLeave;
        private Storyboard _storyboard;

        #endregion

        #region Initiliaze

        public BBTemplateControl()
        {
            InitializeComponent();
            InitAnimators();
        }

        #endregion

        #region Control Event Handlers

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            Storyboard.SetTarget(_doubleAnimationMouseEnter, _imagePreview);
            Storyboard.SetTargetProperty(_doubleAnimationMouseEnter, new PropertyPath(OpacityProperty));
            _storyboard.Children.Add(_doubleAnimationMouseEnter);
            _storyboard.Begin();

            _trimmedTextBlockDescription.Visibility = System.Windows.Visibility.Visible;
            _imagePreview.Visibility = System.Windows.Visibility.Collapsed;

            // A non-null Tag is the only thing that switches the cursor to a hand.
            if (Tag != null)
            {
                Cursor = Cursors.Hand;
            }
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            _trimmedTextBlockDescription.Visibility = System.Windows.Visibility.Collapsed;
            _imagePreview.Visibility = System.Windows.Visibility.Visible;
            Cursor = Cursors.Arrow;
            ImageFadeInAnimation();
        }

        private void _imagePreview_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            ImageFadeInAnimation();
        }

        #endregion

        #region Init

        /// <summary>
        /// Creates the animations once; their target and property are set each time a handler uses
        /// them.
        /// </summary>
        private void InitAnimators()
        {
            _storyboard = new Storyboard();
            _doubleAnimationMouseEnter = new DoubleAnimation();
            _doubleAnimationMouseEnter.To = 0;
            _doubleAnimationMouseEnter.From = 1;
            _doubleAnimationMouseEnter.Duration = new Duration(TimeSpan.FromSeconds(0.5));

            _doubleAnimationMouseLeave = new DoubleAnimation();
            _doubleAnimationMouseLeave.To = 1;
            _doubleAnimationMouseLeave.From = 0;
            _doubleAnimationMouseLeave.Duration = new Duration(TimeSpan.FromSeconds(0.5));
        }

        #endregion

        #region Other Methods

        private void ImageFadeInAnimation()
        {
            Storyboard.SetTarget(_doubleAnimationMouseLeave, _imagePreview);
            Storyboard.SetTargetProperty(_doubleAnimationMouseLeave, new PropertyPath(OpacityProperty));
            // Clearing the children first means only the fade-in runs, and Begin restarts it from
            // opacity 0, so every call shows the image fading in again from fully transparent.
            _storyboard.Children.Clear();
            _storyboard.Children.Add(_doubleAnimationMouseLeave);
            _storyboard.Begin();
        }

        #endregion
    }
}
