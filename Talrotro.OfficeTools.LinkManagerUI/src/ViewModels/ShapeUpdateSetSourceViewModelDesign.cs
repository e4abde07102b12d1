/*
 * Two property-only classes: one describes a shape and its source file with a thumbnail, owner,
 * last edit and a selection flag, the other holds lists, status text, search path and mask, and
 * visibility values. Neither has logic, and their empty constructors leave every property at its
 * default.
 */
using System.Collections;
using System.Windows;
using Talrotro.OfficeTools.LinkManagerUI.Models;

namespace Talrotro.OfficeTools.LinkManagerUI.ViewModels
{
    public class ShapeAndSourceFileViewModelDesign
    {
        public ShapeAndSourceFileViewModelDesign()
        {

        }
        public string FullPath { get; set; }

        /// <summary>
        /// A real WPF bitmap here, unlike the thumbnail kept as a string in
        /// ShapeUpdateViewModelDesign.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage ThumbnailImage { get; set; }

        public string Owner { get; set; }

        public string LastEdit { get; set; }

        public bool IsSelectedAsNew { get; set; }
    }

    public class ShapeUpdateSetSourceViewModelDesign
    {
        public ArrayList AllShapes { get; set;}

        public Visibility WorkerStatusVisibility { get; set; }

        public string WorkerStatus { get; set; }

        public string CurrentSourceFileSearchPath { get; set; }

        public string CurrentSourceFileSearchMask { get; set; }

        public ArrayList SourceFileList { get; set; }

        public Visibility FileBrowserContentsWarningVisibility { get; set; }

        public ShapeUpdateSetSourceViewModelDesign()
        {

        }
    }

}
