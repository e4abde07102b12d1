// Stands in for FolderBrowserDialogEx, a third-party folder picker with an edit box (no package exists):
// it shows the WinForms FolderBrowserDialog; the edit-box options are kept but the plain dialog has no edit box.
using System.Windows.Forms;

namespace Talrotro.OfficeTools.LinkManagerUI.Utils
{
    public class FolderBrowserDialogEx
    {
        public string Description { get; set; }
        public bool ShowNewFolderButton { get; set; }
        public bool ShowEditBox { get; set; }
        public bool ShowFullPathInEditBox { get; set; }
        public string SelectedPath { get; set; }

        public DialogResult ShowDialog()
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = Description;
                dialog.ShowNewFolderButton = ShowNewFolderButton;
                dialog.SelectedPath = SelectedPath ?? "";
                DialogResult result = dialog.ShowDialog();
                if (result == DialogResult.OK)
                    SelectedPath = dialog.SelectedPath;
                return result;
            }
        }
    }
}
