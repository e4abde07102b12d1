/*
 * Settable property bag for one shape row: slide, name, thumbnail as text, current and newest file
 * descriptors, numeric states and button texts. The only logic is a static helper that returns a
 * directory path; every other property starts at its default.
 */
using System.Windows;

namespace Talrotro.OfficeTools.LinkManagerUI.ViewModels
{
    public class ShapeUpdateViewModelDesign
    {

        public static string AssemblyDirectory
        {
            get
            {
                // The frame is built with file information requested, so GetFileName gives the
                // source file path recorded in debug symbols for this getter, not the location of
                // the loaded assembly; without symbols it is null, and GetDirectoryName then
                // returns null.
                var codeBase =
                    new System.Diagnostics.StackTrace(new System.Diagnostics.StackFrame(true)).GetFrame(0).GetFileName();
                return System.IO.Path.GetDirectoryName(codeBase);
            }
        }

        public ShapeUpdateViewModelDesign()
        {
            
        }

        public string SlideNumber { get; set; }

        public string ShapeName { get; set; }

        public string ThumbnailImage { get; set; }

        public FileDescriptorDesign CurrentFile { get; set; }

        public int CurrentLinkState { get; set; }

        public FileDescriptorDesign NewestFile { get; set; }

        public int CurrentShapeUpdateStatus { get; set; }

        public Visibility UpdateProgressVisibility { get; set; }

        public string ProceedCommandText { get; set; }

        public string ToggleLockText { get; set; }

    }
}
