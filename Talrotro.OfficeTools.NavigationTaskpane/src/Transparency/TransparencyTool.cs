using System;
using System.Drawing;
using System.Windows.Forms;

namespace Talrotro.OfficeTools.Transparency
{
    /// <summary>
    /// Data transparency: shows, for a cell or a value of the navigation pane, where the figure
    /// comes from. Its MainPanel is shown inside another window; in that case a Close button hands
    /// the window back through OnCloseButtonClicked.
    /// </summary>
    public class TransparencyTool : Form
    {
        private readonly Panel _mainPanel;
        private readonly Label _details;
        private readonly Button _closeButton;

        public TransparencyTool()
        {
            Text = "Talrotro Data Transparency";
            _mainPanel = new Panel { Dock = DockStyle.Fill, BackColor = Color.White };
            _details = new Label { Dock = DockStyle.Fill, Padding = new Padding(6) };
            _closeButton = new Button { Text = "Close", Dock = DockStyle.Bottom, Visible = false };
            _closeButton.Click += (sender, e) =>
            {
                if (OnCloseButtonClicked != null)
                    OnCloseButtonClicked(this, EventArgs.Empty);
            };
            _mainPanel.Controls.Add(_details);
            _mainPanel.Controls.Add(_closeButton);
            _mainPanel.Controls.Add(new Label { Text = "Data Transparency", Dock = DockStyle.Top, Font = new Font(Font, FontStyle.Bold), Padding = new Padding(6, 6, 6, 0) });
            Controls.Add(_mainPanel);
        }

        public event EventHandler OnCloseButtonClicked;

        public Control MainPanel
        {
            get { return _mainPanel; }
        }

        public string Cookie { get; set; }

        /// <summary>
        /// Shows the Close button when the panel is shown inside the navigation pane.
        /// </summary>
        public void SetNavPaneUIVisibility(bool visible)
        {
            _closeButton.Visible = visible;
        }

        /// <summary>
        /// The cell of the sheet.
        /// </summary>
        public void NpActivateAction(string address)
        {
            _details.Text = "Cell: " + address;
        }

        /// <summary>
        /// A value of the navigation pane and the formula it comes from.
        /// </summary>
        public void NpActivateAction(string bdhFormula, string fiscalPeriod, string value)
        {
            _details.Text = "Formula: " + bdhFormula + Environment.NewLine + "Fiscal period: " + fiscalPeriod
                            + Environment.NewLine + "Value: " + value;
        }
    }
}
