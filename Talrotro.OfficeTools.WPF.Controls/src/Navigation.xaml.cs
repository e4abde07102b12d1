/*
 * Names the hosting modes that a navigation view can take.
 */
namespace Talrotro.OfficeTools.WPF.Controls
{
    public enum NavigationTaskpaneMode { None, InProc, OutProc, TaskPane };
}
