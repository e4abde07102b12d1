/*
 * Measures the display's logical horizontal DPI for a control and uses its ratio to 96 to resize
 * check boxes and to shrink or enlarge control fonts. Every public adjuster first calls GetScale,
 * which opens a Graphics on the control, so the control must be able to create one. A scale of
 * exactly 1 makes the font methods return without change. The font adjusters divide the current
 * point size by the scale and ReverseAdjustFontForResolution multiplies it back, so the two undo
 * each other only when called in pairs on the same control.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Talrotro.Util
{
    /// <summary>
    /// Static helpers only; no instance state is kept, and each call recomputes the scale from the
    /// control it is given.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1034", Justification = "Derived from proxy class")]
    public class ControlsAdjuster
    {
        /// <summary>
        /// Compared with exact float equality: at 96 DPI GetScale yields 96/96.0f, which is exactly
        /// 1, so unscaled displays skip all font work.
        /// </summary>
        private const float DEFAULT_SCALE = 1f;

        /// <summary>
        /// Index values for the gdi32 GetDeviceCaps query; only LOGPIXELSX is passed by this class.
        /// </summary>
        public enum DeviceCap
        {
            /// <summary>
            ///  Device driver version
            /// </summary>
            DRIVERVERSION = 0,
            /// <summary>
            ///  Device classification
            /// </summary>
            TECHNOLOGY = 2,
            /// <summary>
            ///  Horizontal size in millimeters
            /// </summary>
            HORZSIZE = 4,
            /// <summary>
            ///  Vertical size in millimeters
            /// </summary>
            VERTSIZE = 6,
            /// <summary>
            ///  Horizontal width in pixels
            /// </summary>
            HORZRES = 8,
            /// <summary>
            ///  Vertical height in pixels
            /// </summary>
            VERTRES = 10,
            /// <summary>
            ///  Number of bits per pixel
            /// </summary>
            BITSPIXEL = 12,
            /// <summary>
            ///  Number of planes
            /// </summary>
            PLANES = 14,
            /// <summary>
            ///  Number of brushes the device has
            /// </summary>
            NUMBRUSHES = 16,
            /// <summary>
            ///  Number of pens the device has
            /// </summary>
            NUMPENS = 18,
            /// <summary>
            ///  Number of markers the device has
            /// </summary>
            NUMMARKERS = 20,
            /// <summary>
            ///  Number of fonts the device has
            /// </summary>
            NUMFONTS = 22,
            /// <summary>
            ///  Number of colors the device supports
            /// </summary>
            NUMCOLORS = 24,
            /// <summary>
            ///  Size required for device descriptor
            /// </summary>
            PDEVICESIZE = 26,
            /// <summary>
            ///  Curve capabilities
            /// </summary>
            CURVECAPS = 28,
            /// <summary>
            /// Line capabilities
            /// </summary>
            LINECAPS = 30,
            /// <summary>
            ///  Polygonal capabilities
            /// </summary>
            POLYGONALCAPS = 32,
            /// <summary>
            ///  Text capabilities
            /// </summary>
            TEXTCAPS = 34,
            /// <summary>
            ///  Clipping capabilities
            /// </summary>
            CLIPCAPS = 36,
            /// <summary>
            ///  Bitblt capabilities
            /// </summary>
            RASTERCAPS = 38,
            /// <summary>
            ///  Length of the X leg
            /// </summary>
            ASPECTX = 40,
            /// <summary>
            ///  Length of the Y leg
            /// </summary>
            ASPECTY = 42,
            /// <summary>
            ///  Length of the hypotenuse
            /// </summary>
            ASPECTXY = 44,
            /// <summary>
            ///  Shading and Blending caps
            /// </summary>
            SHADEBLENDCAPS = 45,

            /// <summary>
            ///  Logical pixels/inch in X
            /// </summary>
            LOGPIXELSX = 88,
            /// <summary>
            ///  Logical pixels/inch in Y
            /// </summary>
            LOGPIXELSY = 90,

            /// <summary>
            ///  Number of entries in physical palette
            /// </summary>
            SIZEPALETTE = 104,
            /// <summary>
            ///  Number of reserved entries in palette
            /// </summary>
            NUMRESERVED = 106,
            /// <summary>
            ///  Actual color resolution
            /// </summary>
            COLORRES = 108,

            // Printing related DeviceCaps. These replace the appropriate Escapes
            /// <summary>
            /// Physical Width in device units
            /// </summary>
            PHYSICALWIDTH = 110,
            /// <summary>
            /// Physical Height in device units
            /// </summary>
            PHYSICALHEIGHT = 111,
            /// <summary>
            /// Physical Printable Area x margin
            /// </summary>
            PHYSICALOFFSETX = 112,
            /// <summary>
            /// Physical Printable Area y margin
            /// </summary>
            PHYSICALOFFSETY = 113,
            /// <summary>
            /// Scaling factor x
            /// </summary>
            SCALINGFACTORX = 114,
            /// <summary>
            /// Scaling factor y
            /// </summary>
            SCALINGFACTORY = 115,

            // Display driver specific
            /// <summary>
            /// Current vertical refresh rate of the display device (for displays only) in Hz
            /// </summary>
            VREFRESH = 116,
            /// <summary>
            /// Vertical height of entire desktop in pixels
            /// </summary>
            DESKTOPVERTRES = 117,
            /// <summary>
            /// Horizontal width of entire desktop in pixels
            /// </summary>
            DESKTOPHORZRES = 118,
            /// <summary>
            /// Preferred blt alignment
            /// </summary>
            BLTALIGNMENT = 119
        }

        /// <summary>
        /// Gets device specific information about a specific device.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        /// <summary>
        /// Check box edge length in pixels at scale 1; it is multiplied by the scale and rounded
        /// up.
        /// </summary>
        private const int SIZE_ACTUAL_CHECK_BOX_100 = 13;

        /// <summary>
        /// Makes the check box square. At 120 DPI the scale is 1.25, so 13 × 1.25 = 16.25 rounds up
        /// to 17 pixels for both width and height.
        /// </summary>
        public static void AdjustActualCheckBox(CheckBox checkBox)
        {
            float scale = GetScale(checkBox);
            checkBox.Width = checkBox.Height = (int) Math.Ceiling(SIZE_ACTUAL_CHECK_BOX_100*scale);
        }

        /// <summary>
        /// Reads the default height of a newly constructed CheckBox and adds two pixels; no DPI
        /// scale is consulted here.
        /// </summary>
        public static int GetCheckBoxSize()
        {
            CheckBox tempCheckBox = new CheckBox();
            return tempCheckBox.Height + 2;
        }

        public static Font GetAdjustedFont(Control control)
        {
            float scale = GetScale(control);
            
            // Returns the control's own Font object rather than a copy when no scaling applies, so
            // callers must not dispose it.
            if (scale == DEFAULT_SCALE)
            {
                return control.Font;
            }

            // Only the family and a reduced size carry over; the new font takes the constructor's
            // defaults for style and unit. At scale 1.5 a 12 pt font becomes 8 pt.
            return new Font(control.Font.FontFamily, control.Font.SizeInPoints/scale);
        }

        public static void AdjustFontForResolution(List<Control> controls)
        {
            // An empty list has no control to measure, so nothing happens; a null list throws on
            // Count.
            if (controls.Count < 1)
            {
                return;
            }

            // The scale of the first control stands for the whole list, so all the controls are
            // assumed to share one display.
            float scale = GetScale(controls[0]);
            if (scale == DEFAULT_SCALE)
            {
                return;
            }

            foreach (var control in controls)
            {
                AdjustFontForResolution(control, scale);
            }
        }

        /// <summary>
        /// Reads the current font each time, so calling this twice on one control divides the size
        /// twice.
        /// </summary>
        public static void AdjustFontForResolution(Control control)
        {
            float scale = GetScale(control);

            if (scale == DEFAULT_SCALE)
            {
                return;
            }

            AdjustFontForResolution(control, scale);
        }

        private static void AdjustFontForResolution(Control control, float scale)
        {
            // Unlike GetAdjustedFont, this keeps the style, unit, character set and vertical flag
            // of the old font and changes only the size.
            control.Font = new Font(control.Font.FontFamily.Name, control.Font.SizeInPoints / scale, control.Font.Style, control.Font.Unit, control.Font.GdiCharSet, control.Font.GdiVerticalFont);
        }

        public static void ReverseAdjustFontForResolution(Control control)
        {
            float scale = GetScale(control);

            if (scale == DEFAULT_SCALE)
            {
                return;
            }

            // Multiplies by the same scale the adjusters divide by, so an 8 pt font at scale 1.5
            // returns to 12 pt. The style is not carried over.
            control.Font = new Font(control.Font.FontFamily, control.Font.SizeInPoints * scale);
        }

        /// <summary>
        /// Returns logical pixels per inch divided by 96; for example, 144 DPI gives 1.5. On
        /// Windows NT the value comes from GetDeviceCaps on the graphics' device context, and
        /// elsewhere from Graphics.DpiX.
        /// </summary>
        public static float GetScale(Control control)
        {
            float scale = 1f;

            // The Graphics is disposed when the block ends, including on the early return for
            // non-Windows platforms.
            using (Graphics graphics = control.CreateGraphics())
            {
                // Without gdi32 (Mono off Windows) the graphics' own resolution gives the same figure.
                if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                    return graphics.DpiX / 96.0f;
                // GetHdc locks the Graphics to the returned handle, so ReleaseHdc must follow
                // before the Graphics is disposed or used for drawing.
                int LogicalPixelsX = GetDeviceCaps(graphics.GetHdc(), (int)DeviceCap.LOGPIXELSX);
                graphics.ReleaseHdc();
                // An integer DPI is divided by a float literal, so the result is not truncated:
                // 120 gives 1.25.
                scale = LogicalPixelsX / 96.0f;
            }
            return scale;
        }
    }
}
