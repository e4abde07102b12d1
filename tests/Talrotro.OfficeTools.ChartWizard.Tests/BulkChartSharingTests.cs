/*
 * Drives the bulk chart sharing dialog against a store set up by a Wizard. Ticks in the chart grid
 * choose what is shared and set the mail subject, and Send writes the ticked chart with its
 * recipients into the store file.
 */
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace Talrotro.OfficeTools.ChartWizard.Tests
{
    public class BulkChartSharingTests
    {
        [Fact]
        public void TickedChartsMakeTheSubjectAndSendSharesThem()
        {
            using (Wizard store = new Wizard("Excel", "ImportChart"))
            using (BulkChartSharingControl dialog = new BulkChartSharingControl())
            {
                dialog.Show();
                DataGridView charts = (DataGridView)dialog.Controls.Find("_dataGridViewChartNames", true)[0];
                // Pump processes messages until the condition holds and returns whether it did, so
                // no click lands before the five rows have loaded.
                Assert.True(Wizard.Pump(() => charts.Rows.Count == 5));
                // Ticks, unticks and ticks again; the last click is on a chart's name, which leaves its tick alone.
                foreach (int[] cell in new[] { new[] { 3, 0 }, new[] { 3, 2 }, new[] { 3, 0 }, new[] { 2, 1 } })
                {
                    charts.CurrentCell = charts.Rows[cell[1]].Cells[cell[0]];
                    // OnCellContentClick is protected, so reflection calls it to raise
                    // CellContentClick as a mouse click would, on the cell just made current.
                    typeof(DataGridView).GetMethod("OnCellContentClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                        .Invoke(charts, new object[] { new DataGridViewCellEventArgs(cell[0], cell[1]) });
                }
                // Row 0 was ticked and then unticked, so row 2 is the only chart ticked and the
                // subject is its name.
                Assert.Equal((string)charts.Rows[2].Cells[2].Value, dialog.Controls.Find("_tbbxSubject", true)[0].Text);
                dialog.Controls.Find("_tbxTo", true)[0].Text = "ann, bob";
                ((Button)dialog.Controls.Find("_btnSend", true)[0]).PerformClick();
                Assert.Equal(DialogResult.OK, dialog.DialogResult);
                // Only the chart still ticked goes to the store, shared with each word of To.
                XElement[] shared = XDocument.Load(store.Store).Root.Elements("chart").Where(c => c.Attribute("sharedWith") != null).ToArray();
                Assert.Equal(charts.Rows[2].Cells[1].Value.ToString(), (string)shared.Single().Attribute("id"));
                Assert.Equal("ann bob", (string)shared.Single().Attribute("sharedWith"));
            }
        }
    }
}
