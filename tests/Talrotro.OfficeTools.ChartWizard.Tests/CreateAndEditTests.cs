/*
 * Drives the chart wizard through its create, edit and drag-and-drop modes by finding its controls
 * by name, typing into them and clicking them, then checks the macro calls that reached the Office
 * application. Each test builds a Wizard for an Office kind and a mode, plus any key=value
 * parameters, and disposes it at the end. Lists that fill in later are awaited with Wizard.Pump on
 * a condition. Results are read through DocumentState.Of on the active workbook, document or
 * presentation, whose Charts hold the recorded MacroCall entries.
 */
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Interop;
using Talrotro.OfficeTools.TSFieldsSearchTool;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace Talrotro.OfficeTools.ChartWizard.Tests
{
    public class CreateAndEditTests
    {
        /// <summary>
        /// Types one security and clicks Add, so each call is one add attempt that the wizard may
        /// refuse, as the limit test relies on.
        /// </summary>
        static void AddSecurity(Wizard wizard, string security)
        {
            wizard.Find<TextBox>("textBoxSecurity").Text = security;
            wizard.Find<Button>("buttonAdd").PerformClick();
        }

        /// <summary>
        /// Searches the field control for a mnemonic, waits until its grid shows results, makes the
        /// first row current and clicks Add, so the field added is the top hit of the search.
        /// </summary>
        static void AddField(Wizard wizard, string mnemonic)
        {
            TalrotroFieldsControl fields = wizard.Find<TalrotroFieldsControl>("talrotroFieldsControl");
            DataGridView grid = (DataGridView)fields.Controls.Find("dataGridView1", true).First();
            ((TextBox)fields.Controls.Find("_searchText", true).First()).Text = mnemonic;
            ((Button)fields.Controls.Find("_searchButton", true).First()).PerformClick();
            Assert.True(Wizard.Pump(() => grid.Rows.Count > 0));
            grid.CurrentCell = grid.Rows[0].Cells[0];
            ((Button)fields.Controls.Find("_addButton", true).First()).PerformClick();
        }

        [Fact]
        public void CreateInsertsAMultiSecurityChartWithItsInputsAndFormulaInExcel()
        {
            using (Wizard wizard = new Wizard("Excel", "CreateChart"))
            {
                AddSecurity(wizard, "IBM US Equity");
                AddSecurity(wizard, "MSFT US Equity");
                // The ampersand must come back escaped as &amp; in the chart XML checked below.
                AddSecurity(wizard, "AT&T US Equity");
                wizard.Container.NextButton.PerformClick();
                Assert.Equal("ChartWizardFieldPicker", wizard.View);
                AddField(wizard, "PX_LAST");
                wizard.Container.NextButton.PerformClick();
                Assert.Equal("ChartWizardDefinitionControl", wizard.View);
                wizard.Find<TextBox>("_textBoxChartName").Text = "Tech closes";
                wizard.Container.NextButton.PerformClick();
                Assert.Equal("ChartWizardLayoutControl", wizard.View);
                Assert.True(Wizard.Pump(() => wizard.Find<ComboBox>("_cbxTheme").Items.Count > 0));
                // Turning formula linking on with F1 as the range is why the last assertion
                // expects a formula starting =BChart( in Sheet1!F1.
                wizard.Find<CheckBox>("checkBoxFormulaLinking").Checked = true;
                wizard.Find<WizardControls.RangePicker>("rangePickerFormulaRange").Range = "Sheet1!F1";
                wizard.Container.FinishButton.PerformClick();

                Excel.ApplicationClass excel = (Excel.ApplicationClass)wizard.App;
                // Args[3] of the chart call holds the chart XML; Single also fails the test if no
                // chart call or more than one was recorded.
                string xml = (string)DocumentState.Of(excel.ActiveWorkbook).Charts.Single().Args[3];
                Assert.Contains("<security>IBM US Equity</security><field>PX_LAST</field>", xml);
                Assert.Contains("<security>MSFT US Equity</security><field>PX_LAST</field>", xml);
                Assert.Contains("<security>AT&amp;T US Equity</security><field>PX_LAST</field>", xml);
                Assert.Contains("<chartTitle>Tech closes</chartTitle>", xml);
                Assert.StartsWith("=BChart(", (string)excel.get_Range("Sheet1!F1").Formula);
            }
        }
    
        [Theory]
        [InlineData("Word", "UpdateSelectedWordChart")]
        [InlineData("PowerPoint", "UpdateSelectedPPTChart")]
        public void EditUpdatesTheSelectedChartWithItsOverrides(string office, string macro)
        {
            using (Wizard wizard = new Wizard(office, "EditChart", "ChartNumber=106", "ChartType=HS", "ChartUUID=4242",
                       "SecurityOverride=", "HideFooterText=False", "HideFooterDate=False", "AutoLinkSecurity=False"))
            {
                // In edit mode the wizard is expected to open with Back disabled, and the
                // overrides are entered and applied on the page it opens on.
                Assert.False(wizard.Container.BackButton.Enabled);
                Assert.True(Wizard.Pump(() => wizard.Find<ComboBox>("_cbxTheme").Items.Count > 0));
                wizard.Find<TextBox>("textBoxSecurityOverride").Text = "MSFT US Equity";
                wizard.Find<Button>("buttonApply").PerformClick();
                wizard.Find<CheckBox>("cbfooterText").Checked = true;
                wizard.Container.FinishButton.PerformClick();

                object document = office == "Word"
                    ? (object)((Microsoft.Office.Interop.Word.ApplicationClass)wizard.App).ActiveDocument
                    : ((Microsoft.Office.Interop.PowerPoint.ApplicationClass)wizard.App).ActivePresentation;
                Excel.MacroCall update = DocumentState.Of(document).Charts.Single();
                Assert.Equal(macro, update.Macro);
                // The applied security override is expected as the second argument, and the
                // checked footer-text box as "True" in the fifth, though HideFooterText=False was
                // passed in.
                Assert.Equal("MSFT US Equity", update.Args[1]);
                Assert.Equal("True", update.Args[4]);
            }
        }

        [Fact]
        public void DragAndDropInsertsTheDroppedChartAtTheCell()
        {
            using (Wizard wizard = new Wizard("Excel", "DragDropChart", "ChartNumber=106", "ChartType=HS", "ChartUUID=4242"))
            {
                // Drag-and-drop is expected to open straight on the layout page, with no security
                // or field steps.
                Assert.Equal("ChartWizardLayoutControl", wizard.View);
                Assert.True(Wizard.Pump(() => wizard.Find<ComboBox>("_cbxTheme").Items.Count > 0));
                wizard.Container.FinishButton.PerformClick();
                Excel.MacroCall chart = DocumentState.Of(((Excel.ApplicationClass)wizard.App).ActiveWorkbook).Charts.Single();
                // No cell parameter is given and the anchor is expected in absolute form; the XML
                // must carry the chart number, type and UUID passed in, in that order.
                Assert.Equal("Sheet1!$B$2", chart.Args[0]);
                Assert.Contains("<chartNumber>106</chartNumber><chartType>HS</chartType><OwnerUUID>4242</OwnerUUID>", (string)chart.Args[3]);
            }
        }

        [Fact]
        public void CreateRefusesTooManySecuritiesASecurityWithoutFieldAndBadNames()
        {
            using (Wizard wizard = new Wizard("Excel", "CreateChart"))
            {
                // Twenty-one adds against a cap of 20: the last is refused, the list stays at 20
                // and the error label names the limit.
                for (int i = 1; i <= 21; i++)
                    AddSecurity(wizard, "T" + i + " US Equity");
                Assert.Equal(20, wizard.Controller.SecurityList.Securities.Length);
                Assert.Contains("At most 20", wizard.Find<Label>("labelError").Text);

                wizard.Container.NextButton.PerformClick();
                // Next was pressed with no field chosen; on the field picker it must stay disabled
                // until one field is added.
                Assert.False(wizard.Container.NextButton.Enabled);
                AddField(wizard, "PX_LAST");
                Assert.True(wizard.Container.NextButton.Enabled);
                wizard.Container.NextButton.PerformClick();

                TextBox name = wizard.Find<TextBox>("_textBoxChartName");
                // Each name holds one of <, [ and ], a double quote or *, and each alone must
                // disable Next; a plain name enables it again.
                foreach (string bad in new[] { "a<b", "[x]", "say \"hi\"", "*star" })
                {
                    name.Text = bad;
                    Assert.False(wizard.Container.NextButton.Enabled, bad);
                }
                name.Text = "fine";
                Assert.True(wizard.Container.NextButton.Enabled);
            }
        }
    }
}
