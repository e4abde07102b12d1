using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Talrotro.Util.Api.DataTypes;

namespace Talrotro.OfficeTools.ChartWizard
{
    /// <summary>
    /// The security suggestions under a text box: the typed ticker completed with each market sector
    /// ("IBM US" gives "IBM US Equity", "IBM US Corp"...). A click or Return on a suggestion raises
    /// SelectedSecurityHandler.
    /// </summary>
    public class AutoCompleteDropDown : ListBox
    {
        public delegate void SelectedSecurityEvent(string security);

        public event SelectedSecurityEvent SelectedSecurityHandler;

        private TextBox _parent;

        public AutoCompleteDropDown(int x, int y)
        {
            Location = new Point(x, y);
            Size = new Size(200, 100);
            Visible = false;
            Click += delegate { Choose(); };
            KeyUp += (sender, e) =>
            {
                if (e.KeyCode == Keys.Return) Choose();
                else if (e.KeyCode == Keys.Escape) Reset();
            };
        }

        public void AddParentTextBox(TextBox textBox)
        {
            _parent = textBox;
            Width = Math.Max(Width, textBox.Width);
        }

        /// <summary>Suggests the text with each market sector; text that already names its sector gets none.</summary>
        public void RefreshSearchText(string text)
        {
            Items.Clear();
            string ticker = (text ?? string.Empty).Trim();
            string[] sectors = Enum.GetNames(typeof(MARKETSECTOR)).Select(s => s.Replace('_', '-')).ToArray();
            string last = ticker.Split(' ').Last();
            if (ticker.Length > 0 && !sectors.Any(s => s.Equals(last, StringComparison.OrdinalIgnoreCase)))
                Items.AddRange(sectors.Select(s => (object)(ticker + " " + s)).ToArray());
            Visible = Items.Count > 0;
        }

        public void SelectFirstItem()
        {
            if (Items.Count == 0)
                return;
            SelectedIndex = 0;
            Focus();
        }

        public void Reset()
        {
            Items.Clear();
            Visible = false;
        }

        private void Choose()
        {
            SelectedSecurityEvent handler = SelectedSecurityHandler;
            if (SelectedItem != null && handler != null)
                handler((string)SelectedItem);
        }
    }
}
