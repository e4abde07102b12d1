/*
 * Shows a GDI+ animated bitmap in a WPF Image. When the property changes, OnAnimatedBitmapChanged
 * stops any running animation, swaps in the new bitmap, draws its current frame and restarts if it
 * was running. ImageAnimator raises frame events off the UI thread, so OnFrameChanged queues
 * ShowFrame on the Dispatcher. ShowFrame copies the frame into a WPF BitmapSource through a GDI
 * HBITMAP, then frees the handle. _bitmap mirrors the property so that Animate and StopAnimate are
 * always called with the same Bitmap object.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Talrotro.OfficeTools.WPF.Controls
{
    /// <summary>
    /// Image that shows an animated GIF given as a System.Drawing.Bitmap. The first frame shows
    /// as soon as the bitmap is set; StartAnimate and StopAnimate run and halt the frames.
    /// </summary>
    public class AnimatedImage : System.Windows.Controls.Image
    {
        /// <summary>
        /// The default value is null; every change runs OnAnimatedBitmapChanged.
        /// </summary>
        public static readonly DependencyProperty AnimatedBitmapProperty =
            DependencyProperty.Register("AnimatedBitmap", typeof(Bitmap), typeof(AnimatedImage),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnAnimatedBitmapChanged)));

        private Bitmap _bitmap;
        /// <summary>
        /// StartAnimate sets this even for a still bitmap that ImageAnimator cannot animate, so a
        /// later bitmap change still counts as "running".
        /// </summary>
        private bool _isAnimating;

        public Bitmap AnimatedBitmap
        {
            get { return (Bitmap)GetValue(AnimatedBitmapProperty); }
            set { SetValue(AnimatedBitmapProperty, value); }
        }

        public bool IsAnimating
        {
            get { return _isAnimating; }
        }

        public void StartAnimate()
        {
            if (_isAnimating || _bitmap == null)
            {
                return;
            }
            if (ImageAnimator.CanAnimate(_bitmap))
            {
                ImageAnimator.Animate(_bitmap, OnFrameChanged);
            }
            _isAnimating = true;
        }

        public void StopAnimate()
        {
            if (!_isAnimating)
            {
                return;
            }
            // StopAnimate must get the same bitmap and handler that Animate got, which is why the
            // change callback stops before it replaces _bitmap.
            if (_bitmap != null && ImageAnimator.CanAnimate(_bitmap))
            {
                ImageAnimator.StopAnimate(_bitmap, OnFrameChanged);
            }
            _isAnimating = false;
        }

        private static void OnAnimatedBitmapChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnimatedImage image = (AnimatedImage)d;
            // The flag is captured before StopAnimate clears it, so an animation carries over to
            // the new bitmap. If the new value is null, StartAnimate returns early and the control
            // stays stopped.
            bool wasAnimating = image._isAnimating;
            image.StopAnimate();
            image._bitmap = (Bitmap)e.NewValue;
            image.ShowFrame();
            if (wasAnimating)
            {
                image.StartAnimate();
            }
        }

        private void OnFrameChanged(object sender, EventArgs e)
        {
            // ImageAnimator calls back on its own thread; the frame is drawn on the UI thread.
            Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(ShowFrame));
        }

        private void ShowFrame()
        {
            if (_bitmap == null)
            {
                Source = null;
                return;
            }
            IntPtr hBitmap;
            // UpdateFrames advances the bitmap to the current frame, and GetHbitmap then copies
            // that frame. Both run under a lock on the bitmap object so this pair is not
            // interleaved with other code that locks the same bitmap.
            lock (_bitmap)
            {
                ImageAnimator.UpdateFrames(_bitmap);
                hBitmap = _bitmap.GetHbitmap();
            }
            // The HBITMAP from GetHbitmap is a new GDI object owned here. The finally block frees
            // it even if creating the BitmapSource throws.
            try
            {
                Source = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                DeleteObject(hBitmap);
            }
        }

        /// <summary>
        /// Native GDI call, used only to release the handles ShowFrame creates.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);
    }
}
