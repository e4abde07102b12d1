/*
 * Converts an image file to a PNG beside it, shrunk so its longer side stays within a limit and
 * drawn on white. It skips the work when an existing PNG still counts as current;
 * CachedFileIsValid decides that, and ConvertImage calls it before loading the source.
 */
using System;
using System.Drawing;
using System.IO;

namespace Talrotro.OfficeTools.LinkManagerUI.Utils {
    class EmfToPngConverter {

        private const int maxAllowedImageDim = 1000;
        private const int maxAllowedFileSizeKb = 100;

        public static bool CachedFileIsValid(string srcFilename, string dstFilename = "", int maxSize = maxAllowedImageDim, int maxKb = maxAllowedFileSizeKb) {
            bool isCachedFileValid = false;

            if (!System.IO.File.Exists(srcFilename))
                return false;

            // An empty target name swaps the source extension for .png, so chart.emf becomes
            // chart.png; a name with no dot makes Substring throw.
            if (dstFilename == "")
                dstFilename = srcFilename.Substring(0, srcFilename.LastIndexOf(".")) + ".png";

            if (System.IO.File.Exists(dstFilename)) {

                // A file above maxKb KB (102400 bytes by default) is judged by pixel size alone. A
                // smaller one is valid only when the source was last written strictly before it,
                // so equal timestamps mean it is converted again.
                System.IO.FileInfo cachedFileInfo = new System.IO.FileInfo(dstFilename);

                // size constraint priority
                if (cachedFileInfo.Length > maxKb * 1024) {
                    // invalidate image in case dim exceeds max allowed
                    bool isFileSizeOk = true;
                    System.Drawing.Image cachedImg = null;
                    // A file that fails to load leaves the flag true and so counts as valid.
                    try {
                        cachedImg = System.Drawing.Image.FromFile(dstFilename);
                        if (Math.Max(cachedImg.Width, cachedImg.Height) > maxSize)
                            isFileSizeOk = false;

                    }
                    catch (Exception) { }

                    if (cachedImg != null) cachedImg.Dispose();

                    return isFileSizeOk;

                }

                // check source latest timestamp
                if (System.IO.File.GetLastWriteTimeUtc(srcFilename).CompareTo(System.IO.File.GetLastWriteTimeUtc(dstFilename)) == -1)
                    return true;
            }

            return isCachedFileValid;
        }



        public static bool ConvertImage(string srcFilename, string dstFilename = "", int maxSize = maxAllowedImageDim) {

            bool success = false;
            if (!System.IO.File.Exists(srcFilename))
                return false;

            // The default name carries the limit: chart.emf with 1000 becomes chart_1000.png, and
            // a limit of zero or less drops the suffix.
            if (dstFilename == "") {
                if (maxSize > 0)
                    dstFilename = srcFilename.Substring(0, srcFilename.LastIndexOf(".")) + "_" + maxSize.ToString() + ".png";
                else
                    dstFilename = srcFilename.Substring(0, srcFilename.LastIndexOf(".")) + ".png";
            }

            // The cache check uses the class limits, not maxSize.
            if (CachedFileIsValid(srcFilename, dstFilename, maxAllowedImageDim, maxAllowedFileSizeKb))
                return true;

            try {

                Image original = Image.FromFile(srcFilename);

                // default scaling
                float scaling = 1.0f;

                // scale original image proportionally
                if (maxSize > 0) {
                    float dim = Math.Max(original.Width, original.Height);

                    // Images are only ever shrunk. A 2000 by 1500 image with limit 1000 gets
                    // scaling 0.5 and becomes 1000 by 750, while smaller images keep scaling 1.
                    // The int casts below truncate.
                    if (maxSize < dim) {
                        scaling = (maxSize / dim);
                    }
                }

                // create bitmap object of original image and set everything to white first
                Bitmap adjusted = new Bitmap(original, (int)(scaling * original.Width), (int)(scaling * original.Height));
                Graphics g = Graphics.FromImage(adjusted);
                // Clearing to white first puts a white background behind any transparent parts of
                // the source.
                g.Clear(Color.White);

                // retain original image in bitmap
                g.DrawImage(original, 0f, 0f, scaling * original.Width, scaling * original.Height);
                g.Dispose();
                original.Dispose();

                adjusted.Save(dstFilename, System.Drawing.Imaging.ImageFormat.Png);
                adjusted.Dispose();

                success = true;
            }
            catch (Exception) { }

            // Any exception while loading, drawing or saving ends in false.
            return success;
        }
    }
}
