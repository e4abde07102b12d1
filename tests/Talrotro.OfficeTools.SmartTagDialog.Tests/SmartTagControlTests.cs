/*
 * Tests the smart-tag options page hosted on a plain form, driving it only through its named child
 * controls and checking both the controls and the SmartTagModel behind them. Host adds the page to
 * the form, binds the model, starts a 50 ms timer and shows the form. Any modal box the page opens
 * runs its own message loop, so the timer ticks inside it, answers the box and counts it in Boxes.
 * Every test starts from the model's defaults: Equity sector, menu DES, GP, CN, HP, and screen 1
 * selected.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Talrotro.Api.DataTypes;
using Talrotro.OfficeTools.DataModel;
using Talrotro.OfficeTools.SmartTagDialog;
using Xunit;

namespace Talrotro.OfficeTools.SmartTagDialog.Tests
{
    /// <summary>The options page hosted on a window as the options dialog hosts it; message boxes are answered.</summary>
    public sealed class Host : IDisposable
    {
        public readonly SmartTagModel Model = new SmartTagModel();
        public readonly SmartTagControl Page = new SmartTagControl();
        public readonly Form Form = new Form();
        /// <summary>
        /// The result given to every box the timer finds; a test can change it before triggering a
        /// box.
        /// </summary>
        public DialogResult Answer = DialogResult.Yes;
        /// <summary>
        /// Counts each tick that finds a visible box, so a box left unanswered for more than one
        /// tick would be counted again.
        /// </summary>
        public int Boxes;
        private readonly Timer _timer = new Timer { Interval = 50 };

        public Host()
        {
            Form.Controls.Add(Page);
            Page.SetModel(Model);
            _timer.Tick += delegate
            {
                // ToArray copies OpenForms before the loop, so answered boxes can leave the
                // collection without disturbing the enumeration; the host's own form and hidden
                // forms are skipped.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f != Form && f.Visible).ToArray())
                {
                    Boxes++;
                    // Setting DialogResult on a modal form ends its ShowDialog call with that
                    // result.
                    box.DialogResult = Answer;
                }
            };
            _timer.Start();
            Form.Show();
            Application.DoEvents();
        }

        public T Get<T>(string name) where T : Control
        {
            // Searches all descendants; Single throws if the name is missing or used more than
            // once.
            return (T)Page.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// The menu as the list view shows it, in display order.
        /// </summary>
        public string[] MenuView
        {
            get { return Get<ListView>("_currentMenuTree").Items.Cast<ListViewItem>().Select(i => i.Text).ToArray(); }
        }

        public void Dispose()
        {
            _timer.Dispose();
            Form.Dispose();
        }
    }

    public class SmartTagControlTests
    {
        [Fact]
        public void ShowsTheOptionsOfTheModel()
        {
            using (var host = new Host())
            {
                Assert.Equal("Equity", host.Get<ComboBox>("_marketSectorComboBox").Text);
                Assert.Equal(new[] { "DES", "GP", "CN", "HP" }, host.MenuView);
                Assert.Contains("ANR", host.Get<ListView>("_functionListView").Items.Cast<ListViewItem>().Select(i => i.Text));
                Assert.Equal(1, host.Get<ComboBox>("_screenComboBox").SelectedItem);
            }
        }

        [Fact]
        public void SwitchesSectorUnlessTheMenuIsEmpty()
        {
            using (var host = new Host())
            {
                var sectors = host.Get<ComboBox>("_marketSectorComboBox");
                sectors.SelectedIndex = 1;
                // Index 1 of the sector box is Corp, and the model follows the selection at once.
                Assert.Equal(MARKETSECTOR.MARKETSECTOR_CORP, host.Model.CurrentMarketSector);
                Assert.Equal(host.Model.SelectedMenu.MarketSectorMenuItems, host.MenuView);

                // Emptying the menu opens one box; the timer answers it, and the later sector
                // change is refused without another.
                host.Get<Button>("_removeAllButton").PerformClick();
                sectors.SelectedIndex = 2;
                Assert.Equal(1, host.Boxes);
                Assert.Equal(MARKETSECTOR.MARKETSECTOR_CORP, host.Model.CurrentMarketSector);
                // The combo box is put back to Corp as well as the model.
                Assert.Equal("Corp", sectors.Text);
            }
        }

        [Fact]
        public void AddsTypedAndListedFunctionsOnce()
        {
            using (var host = new Host())
            {
                // Typed text is upper-cased, and HP is already in the menu, so the second add
                // leaves it unchanged.
                host.Get<TextBox>("_functionTextBox").Text = "wei";
                host.Get<Button>("_addFunctionButton").PerformClick();
                host.Get<TextBox>("_functionTextBox").Text = "hp";
                host.Get<Button>("_addFunctionButton").PerformClick();
                var list = host.Get<ListView>("_functionListView");
                list.Items.Cast<ListViewItem>().First(i => i.Text == "FA").Selected = true;
                host.Get<Button>("_addFunctionListButton").PerformClick();

                // WEI is appended after the defaults, HP is not duplicated, and FA from the
                // function list follows.
                Assert.Equal(new[] { "DES", "GP", "CN", "HP", "WEI", "FA" }, host.MenuView);
                Assert.Equal(host.MenuView, host.Model.SelectedMenu.MarketSectorMenuItems);
            }
        }

        [Fact]
        public void RemovesAndReordersTheMenu()
        {
            using (var host = new Host())
            {
                var menu = host.Get<ListView>("_currentMenuTree");
                // Index 1 is GP, so removing it leaves DES, CN, HP.
                menu.Items[1].Selected = true;
                host.Get<Button>("_removeButton").PerformClick();
                // The drop of a drag: the page's drag-drop manager has its tracker move the item.
                var manager = typeof(CurrentMenuControl).GetField("_dragDropManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(host.Get<CurrentMenuControl>("_currentMenuControl"));
                // The tracker is reached through two private fields so a drop can be replayed
                // without a mouse.
                var tracker = (WizardControls.ReorderTracker)manager.GetType().GetField("_tracker", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
                // Moving index 2 (HP) to index 0 gives HP, DES, CN.
                tracker.MoveItem(2, 0);

                Assert.Equal(new[] { "HP", "DES", "CN" }, host.MenuView);
                Assert.Equal(host.MenuView, host.Model.SelectedMenu.MarketSectorMenuItems);
            }
        }

        [Fact]
        public void ResetsTheSectorMenu()
        {
            using (var host = new Host())
            {
                host.Get<Button>("_removeAllButton").PerformClick();
                Assert.Empty(host.Model.SelectedMenu.MarketSectorMenuItems);
                host.Get<Button>("_resetButton").PerformClick();
                Assert.Equal(new[] { "DES", "GP", "CN", "HP" }, host.MenuView);
                Assert.Equal(host.MenuView, host.Model.SelectedMenu.MarketSectorMenuItems);
            }
        }

        [Fact]
        public void ChoosesScreenAndLabel()
        {
            using (var host = new Host())
            {
                host.Get<ComboBox>("_screenComboBox").SelectedIndex = 2;
                host.Get<CheckBox>("_labelCheckBox").Checked = false;
                // Choosing index 2 in the screen box stores screen 3 in the model.
                Assert.Equal(3, host.Model.SelectedScreen);
                // Unchecking the label box turns the model's Enabled flag off.
                Assert.False(host.Model.Enabled);
            }
        }

        [Fact]
        public void VerifiesAFunctionOnTheTerminal()
        {
            using (var host = new Host())
            {
                host.Model.SelectedScreen = 2;
                host.Get<TextBox>("_functionTextBox").Text = "gp";
                host.Get<Button>("_verifyButton").PerformClick();
                // The call log's last entry holds the screen number and the upper-cased function
                // followed by <GO>.
                Assert.Equal("command 2 GP<GO>", Talrotro.Util.BofaddinImports.Calls.Last());
            }
        }

        [Fact]
        public void ClosesOnlyWithAMenu()
        {
            using (var host = new Host())
            {
                // With the default menu the page may be closed; after remove-all it refuses,
                // having shown exactly one box.
                Assert.True(host.Page.CanSwitchOrClose());
                host.Get<Button>("_removeAllButton").PerformClick();
                Assert.False(host.Page.CanSwitchOrClose());
                Assert.Equal(1, host.Boxes);
            }
        }
    }
}
