/*
 * Drives the fields search tool through the host's calls (Attach, ShowTool, Close) and its private
 * controls, reached by reflection on field names. ExcelClient takes the place of the host client
 * and records each parameter array the tool sends, so Apply can be checked without a spreadsheet.
 * Field data loads asynchronously, so each step is followed by Pump, which pumps messages until a
 * condition holds or 10 seconds pass. TsApiTests checks the terminal settings helper and the
 * real-time rule on field identities built from id=value strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Talrotro.Api.FieldsProxy;
using Talrotro.OfficeTools.CLRHost;
using Talrotro.OfficeTools.TSFieldsSearchTool;
using Talrotro.OfficeTools.TSFieldsSearchTool.MetaData;
using Talrotro.Util;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Talrotro.OfficeTools.TSFieldsSearchTool.Tests
{
    /// <summary>The jobs of the fields search tool, run as the Excel host opens it (under Xvfb).</summary>
    public class FieldsSearchToolTests : IDisposable
    {
        private sealed class ExcelClient : IToolClient
        {
            public readonly List<string[]> Sent = new List<string[]>();
            /// <summary>
            /// The callback is ignored; only the parameters are kept, in the order they arrive.
            /// </summary>
            public void AsyncInvokeAction(IAsyncInvokeReturn callback, string[] parameters) { Sent.Add(parameters); }
        }

        private readonly ExcelClient _excel = new ExcelClient();
        private readonly FieldsSearchTool _tool = new FieldsSearchTool();
        private readonly FieldSelectionControl _view;
        private readonly TalrotroFieldsControl _fields;

        public FieldsSearchToolTests()
        {
            // The tool is attached with no parameters and a zero window handle.
            _tool.Attach(_excel, new string[0], IntPtr.Zero);
            _tool.ShowTool();
            _view = Get<FieldSelectionControl>(_tool, "_fieldsSearchView");
            _fields = Get<TalrotroFieldsControl>(_view, "talrotroFieldsControl");
            // Construction waits until the first root node's Tag is a CategoryResponseInfo, which
            // is when categories have arrived.
            Pump(() => Tree.Nodes.Count > 0 && Tree.Nodes[0].Tag is CategoryResponseInfo);
        }

        public void Dispose() { _tool.Close(); _tool.Dispose(); }

        static T Get<T>(object o, string name)
        {
            // Reads a private instance field by name; a missing name makes GetField return null
            // and the call throw.
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        static void Pump(Func<bool> until)
        {
            var end = DateTime.Now.AddSeconds(10);
            // Sleeps 10 ms between pumps so a background load can finish; the deadline is checked
            // after each pass.
            while (!until() && DateTime.Now < end) { Application.DoEvents(); System.Threading.Thread.Sleep(10); }
            // Evaluates the condition once more, so a timeout fails the test here rather than in a
            // later assertion.
            Assert.True(until());
        }

        /// <summary>
        /// These properties fetch the control again on every read, so they keep working after the
        /// tool rebuilds a child.
        /// </summary>
        TreeView Tree { get { return Get<TreeView>(_fields, "_categorizedFieldsTree"); } }
        DataGridView Grid { get { return Get<DataGridView>(Get<FieldSearchResultList>(_fields, "fieldSearchResultList1"), "dataGridView1"); } }
        ListView Selected { get { return Get<ListView>(Get<SelectedFieldsTreeControl>(_view, "selectedFieldsTreeControl1"), "treeControl"); } }
        string[] SelectedMnemonics { get { return _view.SelectedFields.Select(f => f.Mnemonic).ToArray(); } }

        void Search(string text)
        {
            Get<TextBox>(_fields, "_searchText").Text = text;
            Get<Button>(_fields, "_searchButton").PerformClick();
            // Waits for the search box to be enabled again and for at least one row, so results
            // are in before the test reads them.
            Pump(() => Get<TextBox>(_fields, "_searchText").Enabled && Grid.Rows.Count > 0);
        }

        void AddFromList(params int[] rows)
        {
            foreach (int r in rows)
            {
                // Clearing first makes each click add only row r; AddFromList(0, 1) adds row 0 and
                // then row 1.
                Grid.ClearSelection();
                Grid.Rows[r].Selected = true;
                Get<Button>(_fields, "_addButton").PerformClick();
            }
        }

        [Fact]
        public void Open_ShowsRootCategoriesAndFieldTypes()
        {
            Assert.Equal(new[] { "Pricing", "Trading System", "Fundamentals", "Descriptive", "Fixed Income" },
                Tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
            var picker = Get<WizardControls.MultiYellowKeyPicker>(_fields, "_multiYellowKeyPicker");
            Assert.Equal(new[] { "HistoricalEOD", "Intraday", "Quote", "RealTime" }, picker.CheckedFieldTypes.Keys.Cast<string>());
        }

        [Fact]
        public void TextSearch_PagesThroughResults()
        {
            Search("price");
            // The first page holds 20 rows; calling the private NeedMoreData handler directly asks
            // for the next page, which brings the grid to 25.
            Assert.Equal(20, Grid.Rows.Count);
            typeof(TalrotroFieldsControl).GetMethod("fieldSearchResultList1_NeedMoreData", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_fields, null);
            Pump(() => Grid.Rows.Count == 25);
        }

        [Fact]
        public void FieldTypeFilter_HistoricalEodAloneFindsStaticFields()
        {
            // Only the HistoricalEOD type and the Equity sector are left as filters before
            // searching.
            var types = new SortedList { { "HistoricalEOD", "HistoricalEOD" } };
            _view.SetNewFilters(types, new SortedList { { "Equity", "Equity" } });
            Search("price");
            // Column 2 of the result grid holds the mnemonic.
            var mnemonics = Enumerable.Range(0, Grid.Rows.Count).Select(i => (string)Grid.Rows[i].Cells[2].Value).ToList();
            Assert.Contains("PX_SETTLE", mnemonics);
            Assert.DoesNotContain("LAST_PRICE", mnemonics);
        }

        [Fact]
        public void SearchWithNoMatches_ShowsMessageThatCannotBeAdded()
        {
            Search("zzz");
            // With no results the grid shows one message row, and adding that row must not create
            // a selected field.
            Assert.Equal("No Matches Found", Grid.Rows[0].Cells[1].Value);
            AddFromList(0);
            Assert.Empty(_view.SelectedFields);
        }

        [Fact]
        public void BrowseCategory_ExpandsAndDescribesField()
        {
            var pricing = Tree.Nodes[0];
            pricing.Expand();
            // Expanding a node loads its children asynchronously, so each level is waited for: 3
            // children under Pricing, 12 under Real-Time Quotes.
            Pump(() => pricing.Nodes.Count == 3 && pricing.Nodes[0].Text == "Real-Time Quotes");
            var quotes = pricing.Nodes[0];
            quotes.Expand();
            Pump(() => quotes.Nodes.Count == 12);
            Tree.SelectedNode = quotes.Nodes[0];
            var description = Get<TextBox>(_fields, "_extendedDescriptionText");
            // Selecting a field fills the description box once its details arrive.
            Pump(() => description.Text == "Last traded price of the security.");
        }

        [Fact]
        public void Selection_AddReorderByDragAndRemove()
        {
            Search("bid");
            AddFromList(0, 1);
            Assert.Equal(new[] { "BID", "BID_SIZE" }, SelectedMnemonics);

            // Drag BID_SIZE above BID.
            var manager = Get<WizardControls.DragDropManager>(Get<SelectedFieldsTreeControl>(_view, "selectedFieldsTreeControl1"), "_dragDropManager");
            // The private nested DragItem is created with index 1, the position of BID_SIZE in the
            // list.
            var dragItem = Activator.CreateInstance(typeof(WizardControls.DragDropManager).GetNestedType("DragItem", BindingFlags.NonPublic),
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { 1 }, null);
            // The drop point is 5 pixels in and 1 pixel below the top of the first row, so the
            // item lands at index 0.
            var drop = Selected.PointToScreen(new System.Drawing.Point(5, Selected.Items[0].Bounds.Top + 1));
            var args = new DragEventArgs(new DataObject(dragItem), 0, drop.X, drop.Y, DragDropEffects.Move, DragDropEffects.Move);
            // OnDragDrop is invoked through reflection with a built DragEventArgs, so no real
            // mouse drag is needed.
            typeof(Control).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Selected, new object[] { args });
            Assert.Equal(new[] { "BID_SIZE", "BID" }, SelectedMnemonics);
            // The list item's Name follows the moved field, so the view and SelectedFields agree.
            Assert.Equal("BID_SIZE", Selected.Items[0].Name);

            Selected.Items[0].Selected = true;
            Get<Button>(_view, "_removeButton").PerformClick();
            Assert.Equal(new[] { "BID" }, SelectedMnemonics);
        }

        [Fact]
        public void Apply_SendsOrientationAndMnemonics()
        {
            Get<Button>(_tool, "_applyButton").PerformClick();
            // Applying with an empty selection sends nothing; after two fields are added, exactly
            // one message goes out.
            Assert.Empty(_excel.Sent);   // nothing selected: nothing sent

            Search("ask");
            AddFromList(0, 1);
            Get<RadioButton>(_tool, "_verticalRadioButton").Checked = true;
            Get<Button>(_tool, "_applyButton").PerformClick();
            // The orientation comes first, then the mnemonics in selection order.
            Assert.Equal(new[] { "Vertical", "ASK", "ASK_SIZE" }, _excel.Sent.Single());
        }

        [Fact]
        public void Help_ReachesTheTerminal_AndCloseClosesTheTool()
        {
            // The protected help handler is invoked directly with a fresh CancelEventArgs.
            typeof(Form).GetMethod("OnHelpButtonClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_tool, new object[] { new System.ComponentModel.CancelEventArgs() });
            Assert.Equal("help FLDS_SEARCH_TOOL", BofaddinImports.Calls.Last());
            Get<Button>(_tool, "_closeButton").PerformClick();
            // Close hides the tool; the fixture's Dispose still closes and disposes it.
            Assert.False(_tool.Visible);
        }
    }

    public class TsApiTests
    {
        static FieldIdentity Field(params string[] props)
        {
            // Each argument is split on '='; "fcat=10" gives id fcat and value 10, a string
            // without '=' throws on kv[1], and text after a second '=' is dropped.
            return new FieldIdentity { properties = props.Select(p => p.Split('=')).Select(kv => new PropertyValue { id = kv[0], value = kv[1] }).ToArray() };
        }

        [Fact]
        public void TerminalSettings_SelectVersion7AndTomsFilter_AndRealTimeFollowsThem()
        {
            Assert.Equal(7, TSAPIRegistryHelper.TsapiVersion);
            Assert.Equal("tseapitoms", TSAPIRegistryHelper.TseapiProductFilter);
            // Upper-case TRUE on tseapirt counts, tsapirt does not, and fieldapifield counts only
            // with fcat 10, not 3.
            Assert.True(TsapiFieldProperties.IsRealTimeField(Field("tseapirt=TRUE")));
            Assert.False(TsapiFieldProperties.IsRealTimeField(Field("tsapirt=true")));          // the v6 flag
            Assert.True(TsapiFieldProperties.IsRealTimeField(Field("fieldapifield=true", "fcat=10")));
            Assert.False(TsapiFieldProperties.IsRealTimeField(Field("fieldapifield=true", "fcat=3")));
        }
    }
}
