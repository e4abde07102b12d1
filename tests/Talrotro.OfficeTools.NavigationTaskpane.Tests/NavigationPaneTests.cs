/*
 * Exercises the navigation pane inside a WinForms form whose nested panels carry the window class
 * names of an Excel sheet: a desk panel, the sheet panel and its bottom horizontal scrollbar. The
 * constructor gives each test a fresh form and pane. The form is shown first so that it has a
 * handle, then the pane is attached with a four-item parameter array and that handle, shown, and
 * the message queue is pumped once. Tests send host events through AsyncInvokeAction as an action
 * name followed by its arguments. Private state, such as the controller's anchor address, is read
 * by reflection, and Dispose disposes the pane before the form.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Talrotro.OfficeTools.NavigationTaskpane;
using Talrotro.OfficeTools.NavigationTaskpane.WinForm;
using Talrotro.OfficeTools.NavigationTaskpane.WPF;
using Talrotro.OfficeTools.Transparency;
using Talrotro.Util;
using Xunit;

namespace Talrotro.NavigationTaskpaneTests
{
    /// <summary>
    /// The pane as the CLR host runs it: created with Excel's parameters and window, shown, then sent
    /// Excel's events. The Excel window is a stand-in with Excel's window classes as control names.
    /// </summary>
    public class NavigationPaneTests : IDisposable
    {
        /// <summary>
        /// A 900 by 600 form whose controls nest XLDESK, then EXCEL7, then ScrollBar, so code that
        /// looks for those names under the window handle can find the sheet area and its scrollbar.
        /// </summary>
        private sealed class Excel : Form
        {
            public readonly Panel Sheet = new Panel { Name = "EXCEL7", Dock = DockStyle.Fill };
            /// <summary>
            /// The scrollbar covers 16384 positions, 0 to 16383, and LargeChange 1 lets Value reach
            /// Maximum, so Value can be read as the number of columns scrolled.
            /// </summary>
            public readonly HScrollBar ScrollBar = new HScrollBar { Name = "ScrollBar", Dock = DockStyle.Bottom, Maximum = 16383, LargeChange = 1 };

            public Excel()
            {
                Bounds = new Rectangle(0, 0, 900, 600);
                var desk = new Panel { Name = "XLDESK", Dock = DockStyle.Fill };
                Sheet.Controls.Add(ScrollBar);
                desk.Controls.Add(Sheet);
                Controls.Add(desk);
            }
        }

        private readonly Excel _excel = new Excel();
        private readonly NavigationContainer _pane = new NavigationContainer();

        public NavigationPaneTests()
        {
            _excel.Show();
            // The form's Handle is taken after Show, so the window exists before the pane is
            // attached to it.
            _pane.Attach(null, new[] { "[Book1]Sheet1!$A$1", "cookie", "", "Excel 16.0" }, _excel.Handle);
            _pane.ShowTool();
            // One pump lets the pane finish laying itself out before any test measures or drives
            // it.
            Application.DoEvents();
        }

        public void Dispose()
        {
            _pane.Dispose();
            _excel.Dispose();
        }

        /// <summary>
        /// Sends the address with the same workbook and sheet prefix as the attach parameters;
        /// lastVisibleColumn is passed as text and defaults to 14.
        /// </summary>
        private void Select(string cell, int lastVisibleColumn = 14)
        {
            _pane.AsyncInvokeAction(null, new[] { "ExcelSelectedRangeAddress", "[Book1]Sheet1!" + cell, lastVisibleColumn.ToString() });
        }

        /// <summary>
        /// The pane's content is cast on each read, so this throws once the content has been
        /// swapped for another control.
        /// </summary>
        private NavigationTaskpane Navigation
        {
            get { return (NavigationTaskpane)_pane.ContentControl; }
        }

        [Fact]
        public void OpensOverTheRightEdgeOfTheSheetAboveItsScrollbar()
        {
            // Both rectangles are taken in screen coordinates, so the expected pane is flush with
            // the sheet's right edge and ends where the scrollbar begins.
            Rectangle sheet = _excel.Sheet.Parent.RectangleToScreen(_excel.Sheet.Bounds);
            Rectangle scrollBar = _excel.Sheet.RectangleToScreen(_excel.ScrollBar.Bounds);
            Assert.Equal(new Rectangle(sheet.Right - _pane.Width, sheet.Top, _pane.Width, scrollBar.Top - sheet.Top), _pane.Bounds);
        }

        [Fact]
        public void FollowsTheSelectedCellAsTheAnchor()
        {
            Select("$D$3:$E$9");
            // Selecting a range moves the anchor to its top-left cell, so $D$3:$E$9 gives $D$3.
            object anchor = typeof(NavigationTaskpaneController)
                .GetField("_anchorSecurityAddress", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Navigation.NavPaneController);
            Assert.Equal("[Book1]Sheet1!$D$3", anchor.ToString());
        }

        [Fact]
        public void ScrollsExcelUntilTheSelectedCellLeavesTheColumnsUnderThePane()
        {
            // Rounds up to whole 64-pixel columns; for a 200-pixel pane, (200 + 63) / 64 = 4
            // columns sit under it.
            int hiddenColumns = (_pane.Width + 63) / 64;
            Select("$A$3");
            // With 14 as the last visible column and 4 hidden columns, this selects column 14 - 4
            // + 1 = 11, the first column under the pane.
            Select("$" + ExcelAddress.ColNumToDisplay(14 - hiddenColumns + 1) + "$3");
            Assert.Equal(2, _excel.ScrollBar.Value);
        }

        [Fact]
        public void TilesBesideExcelAndGivesExcelItsBoundsBack()
        {
            // Excel's bounds are saved before tiling so the second click can be checked against
            // them.
            Rectangle untiled = _excel.Bounds;
            Rectangle area = Screen.FromControl(_excel).WorkingArea;
            Navigation.TileButton.PerformClick();
            // Tiled, the pane fills the right edge of the working area at full height, and Excel
            // takes the remaining width on the left.
            Assert.Equal(new Rectangle(area.Right - _pane.Width, area.Top, _pane.Width, area.Height), _pane.Bounds);
            Assert.Equal(new Rectangle(area.Left, area.Top, area.Width - _pane.Width, area.Height), _excel.Bounds);
            Navigation.TileButton.PerformClick();
            Assert.Equal(untiled, _excel.Bounds);
        }

        [Fact]
        public void LockedPaneSnapsBackWhenMoved()
        {
            Point attached = _pane.Location;
            // Moving the pane away by hand must not stick while it is attached.
            _pane.Location = new Point(10, 10);
            Assert.Equal(attached, _pane.Location);
        }

        [Fact]
        public void SwitchesToDataTransparencyOnThePanesRequestAndBackOnClose()
        {
            NavigationTaskpane navigation = Navigation;
            // The event's private backing field is read and its delegate invoked directly, raising
            // the pane's request without clicking anything in it.
            var request = (MulticastDelegate)typeof(NavigationTaskpane).GetField("OnDataTransparencyCall", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(navigation);
            request.DynamicInvoke(navigation, new DataTransparencyCallEventArgs("=BDH(\"IBM US Equity\",\"PX_LAST\")", "2024", "120.5"));

            Control transparency = _pane.ContentControl;
            Assert.IsNotType<NavigationTaskpane>(transparency);
            Assert.Equal("Talrotro Data Transparency", _pane.Text);
            Assert.Contains(transparency.Controls.Cast<Control>(), c => c.Text.Contains("Value: 120.5"));

            // Single requires exactly one button captioned Close on the transparency view.
            transparency.Controls.OfType<Button>().Single(b => b.Text == "Close").PerformClick();
            Assert.Same(navigation, _pane.ContentControl);
            Assert.Equal("Talrotro Navigation", _pane.Text);
        }

        [Fact]
        public void ClosesWhenExcelHidesThePane()
        {
            // Passing the text False for VisibleChanged is enough to dispose the pane.
            _pane.AsyncInvokeAction(null, new[] { "VisibleChanged", "False" });
            Assert.True(_pane.IsDisposed);
        }

        [Fact]
        public void TellsTheUserWhenTheTerminalIsOffline()
        {
            // The terminal leaves this user id when logged off.
            const string UserInfo = @"Software\Talrotro\User Info";
            // Records whether the parent key existed so the finally block can remove only what
            // this test created.
            bool existed = Registry.LocalMachine.OpenSubKey(@"Software\Talrotro") != null;
            RegistryKey userInfo = Registry.LocalMachine.CreateSubKey(UserInfo);
            object uuid = userInfo.GetValue("UUID");
            string shown = null;
            // The message box is modal, so the test cannot answer it inline; this timer fires
            // inside the box's message loop, reads its text and closes it.
            var timer = new Timer { Interval = 200 };
            timer.Tick += delegate
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Navigation task pane data is not available");
                if (box == null)
                    return;
                shown = string.Join(" ", box.Controls.Cast<Control>().Select(c => c.Text));
                box.Close();
                timer.Stop();
            };
            try
            {
                // The value is written before the selection, so the pane meets it when it
                // processes the select.
                userInfo.SetValue("UUID", "4294967295");
                timer.Start();
                Select("$D$3");
            }
            finally
            {
                timer.Dispose();
                // Restores the old UUID if there was one, otherwise deletes the value, or the
                // whole key tree when the test created it.
                if (uuid != null) userInfo.SetValue("UUID", uuid);
                else if (existed) userInfo.DeleteValue("UUID");
                else Registry.LocalMachine.DeleteSubKeyTree(@"Software\Talrotro");
            }
            Assert.NotNull(shown);
        }

        [Fact]
        public void AnActionWithoutItsAddressIsLoggedAndThePaneGoesOn()
        {
            // An action sent without its address argument is followed by a normal select, which
            // must still move the anchor.
            _pane.AsyncInvokeAction(null, new[] { "ExcelSelectedRangeAddress" });
            Select("$C$2");
            Assert.False(_pane.IsDisposed);
            Assert.Equal("[Book1]Sheet1!$C$2", typeof(NavigationTaskpaneController)
                .GetField("_anchorSecurityAddress", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Navigation.NavPaneController).ToString());
        }
    }
}
