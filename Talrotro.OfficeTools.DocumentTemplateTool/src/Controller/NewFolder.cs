/*
 * A small dialog asking for a folder name under the shown parent path. Only OK copies the typed
 * text into FolderName, which callers read after ShowDialog returns; on cancel it stays null.
 */
using System;
using System.Windows.Forms;
using Talrotro.Util;
using Talrotro.OfficeTools.DocumentTemplateTool.Properties;

namespace Talrotro.OfficeTools.DocumentTemplateTool.Controller
{
    public partial class NewFolder : Form
    {
        public string FolderName;
        public NewFolder()
        {
            InitializeComponent();
            ControlsAdjuster.AdjustFontForResolution(this);
        }

        public void SetParentPath(string parentPath)
        {
            _newFolderPrompt.Text = string.Format(Resources.FormatNewFolderLabel, parentPath);
        }

        private void button2_Click(object sender, EventArgs e)
        {
            FolderName = _nameTextBox.Text;
            Close();
        }
    }
}
