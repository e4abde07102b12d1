/*
 * Shows three checkable lists of ids (markets, clients and model types), labelling each item with
 * its display text when one is known and naming it by its id. InitializeAvailableMembers fills the
 * lists with every item checked. The Filtered* setters then grey the ids a filter list lacks,
 * without unchecking them. A user's check change is reported through DynamicFilterUpdated with
 * that list's tag, while fills and ResetFilters set _filling so their own check changes are not
 * forwarded. LayoutAccordingToTextExtent computes column widths, which OnLayout then shares out
 * across the control's width.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Resources;
using System.Windows.Forms;

namespace WizardControls
{
    /// <summary>
    /// Three check lists side by side: markets (yellow keys), clients (field types) and model
    /// types. Items are ids shown by their display texts; ids missing from the filtered lists are
    /// greyed. Checking or unchecking raises DynamicFilterUpdated with that list's binding tag;
    /// ResetFilters checks everything and raises FilterUpdated.
    /// </summary>
    public class MarketPlayerModelTypePicker : UserControl
    {
        /// <summary>
        /// These constants index Headers and every per-list array below (_lists, _labels, _tags,
        /// _widths and _filtered).
        /// </summary>
        private const int YellowKeys = 0, FieldTypes = 1, ModelTypes = 2;
        private static readonly string[] Headers = { "Markets", "Clients", "Model Types" };

        private readonly ListView[] _lists = new ListView[3];
        private readonly Label[] _labels = new Label[3];
        private readonly int[] _tags = { YellowKeys, FieldTypes, ModelTypes };
        /// <summary>
        /// Relative column weights for OnLayout; starting at 1 each gives three equal columns until
        /// LayoutAccordingToTextExtent measures the texts.
        /// </summary>
        private readonly int[] _widths = { 1, 1, 1 };
        /// <summary>
        /// Per-list filter of available ids; null means no filter, so every item of that list is
        /// shown in the normal colour.
        /// </summary>
        private readonly IList[] _filtered = new IList[3];
        private readonly ResourceManager _resourceManager = new ComponentResourceManager(typeof(MarketPlayerModelTypePicker));
        private Dictionary<string, string> _displayTexts = new Dictionary<string, string>();
        /// <summary>
        /// True while the code itself changes checks, so List_ItemChecked raises no event for them.
        /// </summary>
        private bool _filling;

        public event FilterUpdatedEvent FilterUpdated;
        public event DynamicFilterUpdatedEvent DynamicFilterUpdated;

        public MarketPlayerModelTypePicker()
        {
            for (int i = 0; i < 3; i++)
            {
                _labels[i] = new Label { Text = Headers[i], AutoSize = false, TextAlign = ContentAlignment.MiddleLeft };
                _lists[i] = new ListView { View = View.List, CheckBoxes = true, HideSelection = true, BorderStyle = BorderStyle.FixedSingle };
                _lists[i].ItemChecked += List_ItemChecked;
            }
            Controls.AddRange(_labels);
            Controls.AddRange(_lists);
        }

        public ResourceManager ResourceManager
        {
            get { return _resourceManager; }
        }

        public string LabelNamePrefix { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Dictionary<string, string> DisplayTexts
        {
            // Display texts are read only when a list is filled, so they must be set before
            // InitializeAvailableMembers to take effect.
            set { _displayTexts = value ?? new Dictionary<string, string>(); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ArrayList FilteredOrderedMarkets
        {
            set { SetFiltered(YellowKeys, value); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SortedList FilteredPlayers
        {
            // Only the keys of the sorted list act as the filter; its values are ignored.
            set { SetFiltered(FieldTypes, value == null ? null : value.GetKeyList()); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SortedList FilteredModelTypes
        {
            set { SetFiltered(ModelTypes, value == null ? null : value.GetKeyList()); }
        }

        /// <summary>The tags DynamicFilterUpdated reports for the client, market and model type lists.</summary>
        public void SetBindingTags(int fieldTypesTag, int yellowKeysTag, int modelTypesTag)
        {
            // The parameters come in a different order from the list indexes, so each one is
            // stored by its constant, not by its position.
            _tags[FieldTypes] = fieldTypesTag;
            _tags[YellowKeys] = yellowKeysTag;
            _tags[ModelTypes] = modelTypesTag;
        }

        /// <summary>Fills the lists, all checked: markets in the given order, the others by id.</summary>
        public void InitializeAvailableMembers(ArrayList orderedMarkets, SortedList markets, SortedList players, SortedList modelTypes)
        {
            // Markets keep the order of orderedMarkets, but only those that are also keys of
            // markets; the other two lists follow their sorted lists' key order.
            Fill(YellowKeys, orderedMarkets.Cast<object>().Select(m => m.ToString()).Where(m => markets.ContainsKey(m)));
            Fill(FieldTypes, players.Keys.Cast<object>().Select(p => p.ToString()));
            Fill(ModelTypes, modelTypes.Keys.Cast<object>().Select(t => t.ToString()));
        }

        public void SetFilteredMembers(ArrayList filteredMarkets, SortedList filteredPlayers, SortedList filteredModelTypes)
        {
            FilteredOrderedMarkets = filteredMarkets;
            FilteredPlayers = filteredPlayers;
            FilteredModelTypes = filteredModelTypes;
        }

        /// <summary>Sizes each column to its longest text and the popup to the columns; an empty list takes no column.</summary>
        public void LayoutAccordingToTextExtent(ToolStripDropDown popup)
        {
            for (int i = 0; i < 3; i++)
            {
                // An empty list gets width 0 and so no column. Example: a header 60 wide and a
                // longest item 80 wide give max(60, 80 + 30) + 8 = 118.
                _widths[i] = _lists[i].Items.Count == 0 ? 0 : Math.Max(TextRenderer.MeasureText(_labels[i].Text, Font).Width,
                    _lists[i].Items.Cast<ListViewItem>().Max(item => TextRenderer.MeasureText(item.Text, Font).Width) + 30) + 8;
            }
            // The popup only ever widens here; it never shrinks below its current width.
            popup.Width = Math.Max(popup.Width, _widths.Sum());
            // PerformLayout runs OnLayout, which turns the new widths into bounds.
            PerformLayout();
        }

        public void ResetFilters()
        {
            // Without the flag, checking every item would raise one DynamicFilterUpdated per item;
            // instead a single FilterUpdated follows.
            _filling = true;
            for (int i = 0; i < 3; i++)
            {
                _filtered[i] = null;
                foreach (ListViewItem item in _lists[i].Items)
                {
                    item.Checked = true;
                    item.ForeColor = SystemColors.WindowText;
                }
            }
            _filling = false;
            FilterUpdated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Checked markets, keyed (and valued) by id.</summary>
        public SortedList CheckedYellowKeys
        {
            get { return Checked(YellowKeys); }
        }

        /// <summary>Checked clients, keyed (and valued) by id.</summary>
        public SortedList CheckedFieldTypes
        {
            get { return Checked(FieldTypes); }
        }

        /// <summary>Checked model types, keyed (and valued) by id.</summary>
        public SortedList CheckedModelTypes
        {
            get { return Checked(ModelTypes); }
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            // Math.Max keeps the divisor at least 1, so when all lists are empty the widths come
            // out as zero rather than dividing by zero.
            int total = Math.Max(1, _widths.Sum()), x = 0;
            for (int i = 0; i < 3; i++)
            {
                // The last column takes whatever width is left, so rounding leaves no gap.
                // Example: ClientSize.Width 300 and widths 100, 50, 0 give columns of 200, 100 and
                // 0, and the last is hidden.
                int width = i == 2 ? ClientSize.Width - x : ClientSize.Width * _widths[i] / total;
                _labels[i].Visible = _lists[i].Visible = _widths[i] > 0;
                // Each label and list is inset 2 pixels on each side; the label is 18 pixels high
                // at the top and the list fills the height below it.
                _labels[i].SetBounds(x + 2, 2, Math.Max(0, width - 4), 18);
                _lists[i].SetBounds(x + 2, 22, Math.Max(0, width - 4), Math.Max(0, ClientSize.Height - 24));
                x += width;
            }
        }

        private SortedList Checked(int list)
        {
            var ids = new SortedList();
            foreach (ListViewItem item in _lists[list].Items)
            {
                if (item.Checked)
                {
                    // Key and value are both the id, taken from the item Name rather than its
                    // shown text.
                    ids[item.Name] = item.Name;
                }
            }
            return ids;
        }

        private void Fill(int list, IEnumerable<string> ids)
        {
            _filling = true;
            _lists[list].Items.Clear();
            foreach (var id in ids)
            {
                string text;
                _lists[list].Items.Add(new ListViewItem(_displayTexts.TryGetValue(id, out text) ? text : id) { Name = id, Checked = true });
            }
            _filling = false;
            // Greying is reapplied after a fill so the list's current filter still holds for the
            // new items.
            Grey(list);
        }

        private void SetFiltered(int list, IList filtered)
        {
            _filtered[list] = filtered;
            Grey(list);
        }

        private void Grey(int list)
        {
            foreach (ListViewItem item in _lists[list].Items)
            {
                // Ids are compared as strings, so filter entries of any type match through their
                // ToString. An empty, non-null filter list greys every item.
                bool available = _filtered[list] == null || _filtered[list].Cast<object>().Any(id => id.ToString() == item.Name);
                item.ForeColor = available ? SystemColors.WindowText : SystemColors.GrayText;
            }
        }

        private void List_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (!_filling)
            {
                // The sender's position in _lists picks the tag set by SetBindingTags; by default
                // the tag equals the list constant.
                DynamicFilterUpdated?.Invoke(this, EventArgs.Empty, _tags[Array.IndexOf(_lists, sender)]);
            }
        }
    }
}
