/*
 * Property bag with no logic; the empty constructor leaves each property at its default: null for
 * the list and string, 0 for the mode, and Visible for both Visibility values.
 */
using System.Collections;
using System.Windows;

namespace Talrotro.OfficeTools.LinkManagerUI.ViewModels
{
    public class ShapeUpdateListViewModelDesign
    {
        public ArrayList AllShapes { get; set;}

        public int PreviewIconsMode { get; set; }

        public Visibility WorkerStatusVisibility { get; set; }

        public string WorkerStatus { get; set; }

        public Visibility ShowConvertCommand { get; set; }

        public ShapeUpdateListViewModelDesign()
        {

        }
    }
}
