// Does the Excel-side CLR host's part for the navigation task pane (Talrotro.OfficeTools.NavigationTaskpane): shows a stand-in Excel
// window (a sheet with Excel's window classes XLDESK > EXCEL7 > ScrollBar as control names), creates the
// pane with the parameters Excel would give (address, cookie, version) and the Excel window as owner,
// and sends it Excel's events: a click or arrow key on the sheet (selection changed), the toolbar's
// "Deactivate sheet" and "Hide pane" (sheet deactivated, visibility changed) and "Data Transparency"
// (IDualContainer.SwitchContent). What Excel sends is printed on stdout.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Talrotro.OfficeTools.NavigationTaskpane.WinForm;
using Talrotro.Util;

namespace Talrotro.Start
{
    static class NavigationPane
    {
        private const string OFFLINE_UUID = "4294967295";

        /// <summary>Parameters: address=[Book1]Sheet1!$A$1, cookie=..., version="Excel 16.0" (as Excel gives them),
        /// offline (the terminal's user id reads as offline for this run).</summary>
        public static Form Start(IDictionary<string, string> parameters)
        {
            var config = new NLog.Config.LoggingConfiguration();
            config.AddRule(NLog.LogLevel.Info, NLog.LogLevel.Fatal, new NLog.Targets.ConsoleTarget("console") { Layout = "${logger:shortName=true}: ${message} ${exception}" });
            NLog.LogManager.Configuration = config;

            string value;
            string[] excelParameters =
            {
                parameters.TryGetValue("address", out value) ? value : "[Book1]Sheet1!$A$1",
                parameters.TryGetValue("cookie", out value) ? value : "navigation",
                "",
                parameters.TryGetValue("version", out value) ? value : "Excel 16.0",
            };
            var excel = new ExcelWindow();
            if (parameters.ContainsKey("offline"))
            {
                // As the terminal leaves it when logged off: Software\Talrotro\User Info, UUID (restored on exit).
                Microsoft.Win32.RegistryKey userInfo = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\Talrotro\User Info");
                object uuid = userInfo.GetValue("UUID");
                userInfo.SetValue("UUID", OFFLINE_UUID);
                excel.FormClosed += delegate
                {
                    if (uuid == null) userInfo.DeleteValue("UUID"); else userInfo.SetValue("UUID", uuid);
                };
            }
            excel.Shown += delegate
            {
                var pane = new NavigationContainer();
                pane.Attach(null, excelParameters, excel.Handle);
                pane.ShowTool();
                Console.WriteLine("pane at {0} size {1}", pane.Location, pane.Size);
                pane.LocationChanged += delegate { Console.WriteLine("pane at {0} size {1}", pane.Location, pane.Size); };
                pane.FormClosed += delegate { Console.WriteLine("pane closed"); };
                excel.Pane = pane;
            };
            return excel;
        }

        /// <summary>
        /// The Excel stand-in: a sheet of 64-pixel columns and 20-pixel rows scrolled by a horizontal
        /// scrollbar, like the sheet window EXCEL7.
        /// </summary>
        public sealed class ExcelWindow : Form
        {
            private const int ColumnWidth = 64, RowHeight = 20, HeaderWidth = 40;
            private readonly Panel _sheet = new Panel { Name = "EXCEL7", Dock = DockStyle.Fill, BackColor = Color.White };
            private readonly HScrollBar _scrollBar = new HScrollBar { Name = "ScrollBar", Dock = DockStyle.Bottom, Maximum = 16383, LargeChange = 1 };
            private int _column = 1, _row = 1;

            public NavigationContainer Pane { get; set; }

            public ExcelWindow()
            {
                Text = "Book1 - Excel (stand-in)";
                Bounds = new Rectangle(0, 0, 900, 600);
                KeyPreview = true;
                var desk = new Panel { Name = "XLDESK", Dock = DockStyle.Fill };
                _sheet.Controls.Add(_scrollBar);
                desk.Controls.Add(_sheet);
                var toolbar = new ToolStrip();
                toolbar.Items.Add("Deactivate sheet", null, delegate { Send("SheetDeactivate", Address(), LastVisibleColumn().ToString()); });
                toolbar.Items.Add("Hide pane", null, delegate { Send("VisibleChanged", "False"); });
                toolbar.Items.Add("Data Transparency", null, delegate { ((IDualContainer)Pane).SwitchContent(); });
                Controls.Add(desk);
                Controls.Add(toolbar);
                _sheet.Paint += PaintSheet;
                _sheet.MouseDown += (sender, e) => Select(FirstColumn() + Math.Max(0, e.X - HeaderWidth) / ColumnWidth, 1 + Math.Max(0, e.Y - RowHeight) / RowHeight);
                _scrollBar.ValueChanged += delegate
                {
                    Console.WriteLine("Excel scrolled: first column {0}", ExcelAddress.ColNumToDisplay(FirstColumn() - 1));
                    _sheet.Invalidate();
                };
                KeyDown += (sender, e) =>
                {
                    if (e.KeyCode == Keys.Right) Select(_column + 1, _row);
                    else if (e.KeyCode == Keys.Left && _column > 1) Select(_column - 1, _row);
                };
            }

            private int FirstColumn() { return 1 + _scrollBar.Value; }

            /// <summary>The last column the sheet window shows, even in part (Excel's VisibleRange).</summary>
            private int LastVisibleColumn() { return FirstColumn() + (_sheet.ClientSize.Width - HeaderWidth - 1) / ColumnWidth; }

            private string Address()
            {
                return "[Book1]Sheet1!$" + ExcelAddress.ColNumToDisplay(_column - 1) + "$" + _row;
            }

            /// <summary>Like Excel, a selection past the window's right edge first scrolls it into view.</summary>
            private void Select(int column, int row)
            {
                _column = column;
                _row = row;
                if (_column > LastVisibleColumn())
                    _scrollBar.Value += _column - LastVisibleColumn();
                _sheet.Invalidate();
                Send("ExcelSelectedRangeAddress", Address(), LastVisibleColumn().ToString());
            }

            private void Send(params string[] action)
            {
                Console.WriteLine("Excel -> pane: " + string.Join(" ", action));
                if (Pane != null && !Pane.IsDisposed)
                    Pane.AsyncInvokeAction(null, action);
            }

            private void PaintSheet(object sender, PaintEventArgs e)
            {
                for (int c = 0; HeaderWidth + c * ColumnWidth < _sheet.Width; c++)
                {
                    int x = HeaderWidth + c * ColumnWidth;
                    e.Graphics.DrawLine(Pens.LightGray, x, 0, x, _sheet.Height);
                    e.Graphics.DrawString(ExcelAddress.ColNumToDisplay(FirstColumn() - 1 + c), Font, Brushes.Black, x + 26, 3);
                }
                for (int r = 1; r * RowHeight < _sheet.Height; r++)
                {
                    e.Graphics.DrawLine(Pens.LightGray, 0, r * RowHeight, _sheet.Width, r * RowHeight);
                    e.Graphics.DrawString(r.ToString(), Font, Brushes.Black, 4, r * RowHeight + 3);
                }
                if (_column >= FirstColumn())
                    e.Graphics.DrawRectangle(new Pen(Color.Green, 2), HeaderWidth + (_column - FirstColumn()) * ColumnWidth, _row * RowHeight, ColumnWidth, RowHeight);
            }
        }
    }
}
