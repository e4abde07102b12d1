/*
 * Lets the user build the list of securities for a chart from typed text, the Return key or a
 * chosen Word bookmark, all of which go through AddSecurity. SetModel must run before any add or
 * remove, because it supplies the SecurityList and, for multi-security models, the definition
 * items kept in step with it. Each accepted security gets a definition item and a list entry, and
 * removing it drops both. The ListBox is rebuilt from the list after every change, and rejected
 * input leaves a message in the red label that Error exposes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Talrotro.OfficeTools.DataModel;
using Talrotro.OfficeTools.DataModel.Charts;
using Talrotro.Util.Api.DataTypes;

namespace Talrotro.OfficeTools.ChartWizard
{
    /// <summary>
    /// The security step: a security typed (or a Word bookmark's security chosen) is checked and added to the list,
    /// up to MaxSelectedSecurities. On the multi-security path each listed security has one definition item in the
    /// chart model, which the field step fills and Finish reads.
    /// </summary>
    public class SecurityPickerControl : UserControl
    {
        public enum MultiSecurityChartMode
        {
            One,
            Two
        }

        private readonly TextBox _textBoxSecurity = new TextBox { Name = "textBoxSecurity", Location = new Point(12, 28), Width = 260 };
        private readonly Button _buttonAdd = new Button { Name = "buttonAdd", Text = "&Add", Location = new Point(280, 26) };
        private readonly Button _buttonRemove = new Button { Name = "buttonRemove", Text = "&Remove", Location = new Point(280, 60) };
        private readonly ListBox _listSecurities = new ListBox { Name = "listSecurities", Location = new Point(12, 60), Size = new Size(260, 180) };
        /// <summary>
        /// Hidden until SetTalrotroBookmarks supplies at least one bookmark.
        /// </summary>
        private readonly ComboBox _comboBookmarks = new ComboBox { Name = "comboBookmarks", Location = new Point(12, 250), Width = 260, DropDownStyle = ComboBoxStyle.DropDownList, Visible = false };
        private readonly Label _labelError = new Label { Name = "labelError", Location = new Point(12, 280), AutoSize = true, ForeColor = Color.Red };
        private ChartWizardController _controller;
        private SecurityList _list;
        /// <summary>
        /// Null when the model has no definition items to keep in step; then only the list changes.
        /// </summary>
        private MultiSecurityDefinitionItems _items;

        public SecurityPickerControl()
        {
            Controls.Add(new Label { Text = "Security (ticker and yellow key, e.g. IBM US Equity):", Location = new Point(12, 8), AutoSize = true });
            Controls.AddRange(new Control[] { _textBoxSecurity, _buttonAdd, _buttonRemove, _listSecurities, _comboBookmarks, _labelError });
            _buttonAdd.Click += delegate { AddSecurity(_textBoxSecurity.Text); };
            _buttonRemove.Click += delegate { RemoveSelected(); };
            // Return in the text box adds the security just as the Add button does.
            _textBoxSecurity.KeyDown += (sender, e) => { if (e.KeyCode == Keys.Return) AddSecurity(_textBoxSecurity.Text); };
            _comboBookmarks.SelectionChangeCommitted += delegate
            {
                // SelectionChangeCommitted fires only for a user's choice, so filling the combo
                // adds nothing; the bookmark's value goes through the same checks as typed text.
                TalrotroBookmark bookmark = _comboBookmarks.SelectedItem as TalrotroBookmark;
                if (bookmark != null) AddSecurity(bookmark.ContentControlValue);
            };
        }

        /// <summary>
        /// One security until the host raises the limit.
        /// </summary>
        public int MaxSelectedSecurities { get; set; } = 1;

        public string Error { get { return _labelError.Text; } }

        public void InitializeController(ChartWizardController controller, string viewName)
        {
            _controller = controller;
        }

        public void SetModel(IChartsModel model, SecurityList list, object securityTypeModel, object securitySourceModel)
        {
            // The caller's list is used directly, so adds and removals here raise that list's
            // Changed. For the controller's SecurityList, this resets the later steps.
            _list = list;
            MultiSecurityNoSpreadRatioChartsModel multi = model as MultiSecurityNoSpreadRatioChartsModel;
            _items = multi == null ? null : multi.MultiSecurityDefinitionItems;
            ShowList();
        }

        public void SetModel(TwoSecuritySpreadRatioChartsModel model, object securityTypeModel, object securitySourceModel, MultiSecurityChartMode mode)
        {
            // A fresh list filled from each item's Security1; it is shared with no one, so its
            // Changed notices reach no subscriber.
            _list = new SecurityList();
            _items = model.MultiSecurityDefinitionItems;
            foreach (MultiSecurityDefinitionItem item in _items)
                _list.Add(item.Security1);
            ShowList();
        }

        public void SetTalrotroBookmarks(List<TalrotroBookmark> bookmarks)
        {
            _comboBookmarks.Items.Clear();
            if (bookmarks != null)
                _comboBookmarks.Items.AddRange(bookmarks.Cast<object>().ToArray());
            _comboBookmarks.Visible = _comboBookmarks.Items.Count > 0;
        }

        /// <summary>Adds a valid security not yet listed; a bad one or one past the limit shows an error instead.</summary>
        public bool AddSecurity(string text)
        {
            // Null counts as empty, and surrounding spaces are trimmed before validation.
            string name = (text ?? string.Empty).Trim();
            if (name.Length == 0 || !Security.Validate(name))
                return Fail("\"" + name + "\" is not a valid security.");
            // The limit is tested before duplicates: with MaxSelectedSecurities 1 and one security
            // listed, even the same security again gets the limit message.
            if (_list.Securities.Length >= MaxSelectedSecurities)
                return Fail("At most " + MaxSelectedSecurities + " securities can be charted.");
            Security security = new Security(name);
            // Duplicates are found by Security's equality.
            if (_list.Securities.Contains(security))
                return Fail(security.DisplayName + " is already listed.");
            _labelError.Text = string.Empty;
            // The definition item is added before the list changes, so Changed handlers already
            // find it in the model.
            if (_items != null)
                _items.Add(new MultiSecurityDefinitionItem(security, null, SpreadRatio.Normal, null));
            _list.Add(security);
            _textBoxSecurity.Clear();
            ShowList();
            return true;
        }

        private void RemoveSelected()
        {
            // Nothing happens when no entry is selected.
            Security security = _listSecurities.SelectedItem as Security;
            if (security == null)
                return;
            if (_items != null)
                foreach (MultiSecurityDefinitionItem item in _items.Where(i => i.Security1 == security).ToArray())
                    _items.Remove(item);
            _list.Remove(security);
            ShowList();
        }

        private bool Fail(string message)
        {
            _labelError.Text = message;
            return false;
        }

        /// <summary>
        /// Rebuilt in full from a fresh copy of the list; the ListBox shows each entry through its
        /// ToString.
        /// </summary>
        private void ShowList()
        {
            _listSecurities.Items.Clear();
            _listSecurities.Items.AddRange(_list.Securities.Cast<object>().ToArray());
        }
    }
}
