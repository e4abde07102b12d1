/*
 * Drives the chart wizard through the Wizard helper, which starts it in one Office host and launch
 * mode with extra arguments, finds its controls by name and pumps messages until loading finishes.
 * The tests press the container's Next, Back and Finish buttons and check where each outcome
 * lands: the chart calls kept per workbook by the stub, the cell formula, the store file, the
 * controller's path, and a default that the next controller reads back.
 */
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Interop;
using Talrotro.OfficeTools.DataModel.Charts;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace Talrotro.OfficeTools.ChartWizard.Tests
{
    public class ChartWizardTests
    {
        /// <summary>
        /// Each row gives the host, the launch mode, the first view expected and the controller's
        /// path; every row passes the same chart number and type arguments.
        /// </summary>
        [Theory]
        [InlineData("Excel", "ImportChart", "ChartWizardSavedAndTemplatesControl", "ChartWizardTemplatesPath")]
        [InlineData("Excel", "CreateChart", "ChartWizardSecurityPicker", "ChartWizardMultipleSecurityPath")]
        [InlineData("Excel", "DragDropChart", "ChartWizardLayoutControl", "ChartWizardDragDropPath")]
        [InlineData("Word", "EditChart", "ChartWizardLayoutControl", "ChartWizardEditPath")]
        [InlineData("PowerPoint", "ImportChart", "ChartWizardSavedAndTemplatesControl", "ChartWizardTemplatesPath")]
        public void EachLaunchModeOpensItsPathAtItsFirstStep(string office, string mode, string firstView, string path)
        {
            using (Wizard wizard = new Wizard(office, mode, "ChartNumber=101", "ChartType=GC"))
            {
                Assert.Equal(firstView, wizard.View);
                Assert.Equal(path, wizard.Controller.ChartWizardPath.Value);
            }
        }

        [Fact]
        public void ImportInsertsTheChosenChartAndItsFormulaInExcel()
        {
            using (Wizard wizard = new Wizard("Excel", "ImportChart"))
            {
                DataGridView charts = wizard.Find<DataGridView>("_dataGridViewChartNames");
                Assert.True(Wizard.Pump(() => charts.Rows.Count == 5));
                charts.Rows[3].Selected = true;
                // Selecting grid row 3 sets the model's selected saved chart, here chart 106,
                // which the later checks look for in the chart definition.
                Assert.Equal(106, wizard.Controller.SavedChartsModel.SelectedSavedChart.ChartId);
                wizard.Container.NextButton.PerformClick();
                Assert.Equal("ChartWizardLayoutControl", wizard.View);

                wizard.Find<WizardControls.RangePicker>("rangePickerChartLocation").Range = "Sheet1!D4";
                wizard.Find<CheckBox>("checkBoxFormulaLinking").Checked = true;
                wizard.Find<WizardControls.RangePicker>("rangePickerFormulaRange").Range = "Sheet1!A1";
                Assert.True(wizard.Container.FinishButton.Enabled);
                wizard.Container.FinishButton.PerformClick();

                Excel.ApplicationClass excel = (Excel.ApplicationClass)wizard.App;
                // Single also proves that Finish ran exactly one chart macro on the active
                // workbook.
                Excel.MacroCall chart = DocumentState.Of(excel.ActiveWorkbook).Charts.Single();
                Assert.Equal("CreateXLChart", chart.Macro);
                // The location typed as Sheet1!D4 reaches the macro in absolute form, and Args[3]
                // holds the chart definition as XML text.
                Assert.Equal("Sheet1!$D$4", chart.Args[0]);
                Assert.Contains("<chartNumber>106</chartNumber>", (string)chart.Args[3]);
                Assert.Contains("<chartcontrolheight>216</chartcontrolheight>", (string)chart.Args[3]);
                Assert.StartsWith("=BChart(", (string)excel.get_Range("Sheet1!A1").Formula);
            }
        }

        [Fact]
        public void BackAndAnotherChartShowsThatChartInThePreview()
        {
            using (Wizard wizard = new Wizard("Excel", "ImportChart"))
            {
                DataGridView charts = wizard.Find<DataGridView>("_dataGridViewChartNames");
                Assert.True(Wizard.Pump(() => charts.Rows.Count == 5));
                charts.Rows[0].Selected = true;
                wizard.Container.NextButton.PerformClick();
                // Going back and picking row 3 must replace the row 0 chart in the layout step
                // rather than keep the first one.
                wizard.Container.BackButton.PerformClick();
                wizard.Find<DataGridView>("_dataGridViewChartNames").Rows[3].Selected = true;
                wizard.Container.NextButton.PerformClick();
                // What the layout reads back from the chart control is the chart picked last.
                MultiSecurityNoSpreadRatioChartsModel chart = wizard.Controller.MultiSecurityNoSpreadRatioChartsModel;
                // Row 3 is chart 106, as in the import test; Pump waits until the model reports
                // that chart's name instead of row 0's.
                Assert.True(Wizard.Pump(() => chart.ChartName == "IBM Price History"));
                Assert.Equal("IBM US Equity", chart.MultiSecurityDefinitionItems.Single().Security1.DisplayName);
            }
        }

        [Fact]
        public void SetOfficeDefaultRemembersTheChosenTheme()
        {
            using (Wizard wizard = new Wizard("Excel", "DragDropChart", "ChartNumber=106", "ChartType=HS"))
            {
                ComboBox themes = wizard.Find<ComboBox>("_cbxTheme");
                Assert.True(Wizard.Pump(() => themes.Items.Count > 0));
                // Picks the theme whose id is 7 from the loaded list, not by its position in the
                // combo box.
                themes.SelectedItem = themes.Items.Cast<ThemeInfo>().First(t => t.ThemeId == 7);
                wizard.Find<Button>("_btnDefaultTheme").PerformClick();
                ChartWizardController next = new ChartWizardController();
                // A new controller reads the stored default, so the button saved it beyond this
                // wizard; the part after the colon is the chosen theme id 7.
                Assert.Equal("4242:7", next.ExcelChartThemeDefault);
                // Clearing and saving the default keeps other tests from starting with theme 7.
                next.ExcelChartThemeDefault = null;
                next.UpdateChartSettings();
            }
        }

        [Fact]
        public void DeletingAChartAfterConfirmingRemovesItFromTheStore()
        {
            using (Wizard wizard = new Wizard("Excel", "ImportChart"))
            {
                DataGridView charts = wizard.Find<DataGridView>("_dataGridViewChartNames");
                Assert.True(Wizard.Pump(() => charts.Rows.Count == 5));
                charts.Rows[0].Selected = true;
                // AnswerMessageBox answers the delete confirmation with Yes for as long as its
                // scope lasts.
                using (Wizard.AnswerMessageBox("Yes"))
                {
                    // The Delete key as .NET's grid handles it (Mono's grid deletes the row without asking first).
                    typeof(DataGridView).GetMethod("OnUserDeletingRow", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                        .Invoke(charts, new object[] { new DataGridViewRowCancelEventArgs(charts.Rows[0]) });
                    // Row 0 is chart 101; the store file is read again on each pump until no
                    // element with id 101 remains.
                    Assert.True(Wizard.Pump(() => !System.IO.File.ReadAllText(wizard.Store).Contains("id=\"101\"")));
                }
                // The deleted chart is gone from its own tag too.
                DataGridView tags = wizard.Find<DataGridView>("_dataGridViewFolderNames");
                // Choosing the Equities tag reloads the chart grid; the wait below lets the grid
                // fill before any cell is checked for 101.
                tags.CurrentCell = tags.Rows.Cast<DataGridViewRow>().Single(r => "Equities".Equals(r.Cells[0].Value)).Cells[0];
                Assert.True(Wizard.Pump(() => charts.Rows.Count > 0));
                Assert.DoesNotContain(charts.Rows.Cast<DataGridViewRow>(), r => r.Cells.Cast<DataGridViewCell>().Any(c => "101".Equals(c.Value?.ToString())));
            }
        }

        [Fact]
        public void FinishStaysOffWithoutAChartOrWithABadFormulaCell()
        {
            using (Wizard wizard = new Wizard("Excel", "ImportChart"))
            {
                DataGridView tags = wizard.Find<DataGridView>("_dataGridViewFolderNames");
                Assert.True(Wizard.Pump(() => tags.Rows.Count == 5));
                // Row 4 is the Archive tag; with it selected and no chart chosen, neither Next nor
                // Finish is on.
                tags.CurrentCell = tags.Rows[4].Cells[0];
                Assert.Equal("Archive", tags.Rows[4].Cells[0].Value);
                Assert.False(wizard.Container.FinishButton.Enabled);
                Assert.False(wizard.Container.NextButton.Enabled);

                tags.CurrentCell = tags.Rows[0].Cells[0];
                DataGridView charts = wizard.Find<DataGridView>("_dataGridViewChartNames");
                // Back on the first tag, making a chart cell current is enough to turn Next on.
                charts.CurrentCell = charts.Rows[0].Cells[1];
                Assert.True(wizard.Container.NextButton.Enabled);
                wizard.Container.NextButton.PerformClick();
                wizard.Find<CheckBox>("checkBoxFormulaLinking").Checked = true;
                // Text that is not a cell reference keeps Finish off even with a chart chosen.
                wizard.Find<WizardControls.RangePicker>("rangePickerFormulaRange").Range = "not a cell";
                Assert.False(wizard.Container.FinishButton.Enabled);
            }
        }
    }
}
