using System.Windows.Forms;

namespace Talrotro.OfficeTools.NavigationTaskpane.WinForm
{
    /// <summary>
    /// A tool window with two contents, the navigation pane and the data transparency view; the
    /// host switches it to data transparency for the current cell.
    /// </summary>
    public interface IDualContainer
    {
        Control ContentControl { get; set; }

        void SwitchContent();
    }
}
