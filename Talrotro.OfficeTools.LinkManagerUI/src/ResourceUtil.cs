/*
 * Turns two System.Drawing bitmaps from the Resource base class into WPF BitmapImage objects. Each
 * is built lazily on first access and then cached in a static field. The bitmap is written to an
 * in-memory PNG, and that stream is decoded into the BitmapImage.
 */
using System.Windows.Media.Imaging;
using System.IO;

namespace Talrotro.OfficeTools.LinkManagerUI {
    class ResourceUtil : Talrotro.OfficeTools.LinkManagerUI.Resource {
        /// <summary>
        /// Null until first access; after that, every access returns the same instance.
        /// </summary>
        private static BitmapImage _waitingIconImg = null;
        private static BitmapImage _noPreviewShapeImg = null;
        public static BitmapImage WaitingIconImg {
            get {
                if (_waitingIconImg == null) {
                    System.Drawing.Bitmap source = WaitingIcon;

                    var bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    var ms = new MemoryStream();
                    // PNG is used as the intermediate format because BitmapImage can decode it
                    // from the stream.
                    source.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    // The stream must be rewound after Save, or the decoder would start reading at
                    // its end.
                    ms.Seek(0, System.IO.SeekOrigin.Begin);
                    bitmapImage.StreamSource = ms;
                    // OnLoad makes EndInit decode the whole stream at once, which is why the
                    // stream can be closed and the source bitmap disposed right after.
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.EndInit();
                    ms.Seek(0, System.IO.SeekOrigin.Begin);
                    ms.Close();
                    source.Dispose();

                    _waitingIconImg = bitmapImage;
                }
                return _waitingIconImg;
            }
        }

        public static BitmapImage NoPreviewShapeImg {
            get {
                if (_noPreviewShapeImg == null) {
                    // Built the same way as WaitingIconImg, from the NoPreviewShape bitmap.
                    System.Drawing.Bitmap source = NoPreviewShape;

                    var bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    var ms = new MemoryStream();
                    source.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    ms.Seek(0, System.IO.SeekOrigin.Begin);
                    bitmapImage.StreamSource = ms;
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.EndInit();
                    ms.Seek(0, System.IO.SeekOrigin.Begin);
                    ms.Close();
                    source.Dispose();

                    _noPreviewShapeImg = bitmapImage;
                }
                return _noPreviewShapeImg;
            }
        }
    }
}
