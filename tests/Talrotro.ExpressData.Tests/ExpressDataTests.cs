/*
 * Runs the ExpressData converter over one XML layout sample, which Write puts in a fresh temp
 * file, and checks the formula and style blocks it produces cell by cell. It also checks the
 * report size predicted for the same file, a priming run, and an XSLT transform whose stylesheet
 * parameters come from files. The last two tests check the exceptions for a missing file and for a
 * view element the converter does not know. The blocks are indexed column first, then row.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;
using Talrotro.ExpressData;
using Talrotro.Util.Report;
using Xunit;

namespace Talrotro.ExpressData.Tests
{
    public class ExpressDataTests
    {
        // Parameters (a placeholder with "&", a quoted default, a cell showing a parameter), a grid
        // narrower than the stack and a transposed table with three fields.
        private const string Sample = @"<BBExpressData xmlns='urn:x'>
  <Parameters>
    <Parameter name='Ticker' value='AAPL US Equity' encloseInQuotes='true'/>
    <Parameter name='Other' value='IBM US Equity' encloseInQuotes='true'/>
    <Parameter name='Desk' value='Rates &amp; FX' scanForPlaceHolders='true'/>
  </Parameters>
  <Layout>
    <StackPanel>
      <StackPanel Orientation='Horizontal'><StackItem text='Desk: {Desk}'/><StackItem displayParameter='Ticker'/></StackPanel>
      <Grid security='MSFT US Equity'>
        <Grid.RowDefinitions><RowDefinition/></Grid.RowDefinitions>
        <Grid.ColumnDefinitions><ColumnDefinition/></Grid.ColumnDefinitions>
        <GridItem Grid.Row='0' Grid.Column='0' field='PX_LAST'/>
      </Grid>
      <DataTableView dataTableOrientation='VerticalItems'>
        <Securities><Security name='{Ticker}'/><Security name='{Other}'/></Securities>
        <Fields><Field mnemonic='PX_LAST' title='Last'/><Field mnemonic='PX_OPEN' title='Open'/><Field mnemonic='VOLUME' title='Volume'/></Fields>
      </DataTableView>
    </StackPanel>
  </Layout>
</BBExpressData>";

        private static string Write(string xml)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, xml);
            return path;
        }

        [Fact]
        public void ConvertsFileIntoFormulaAndStyleBlocks()
        {
            IReportData formula, style;
            // The path goes in wrapped in double quotes, unlike in the other tests that pass a
            // file.
            ExpressData.XmlFileToIReportDataAndStyle("\"" + Write(Sample) + "\"", out formula, out style);

            // The stacked parts take rows in turn: the horizontal stack row 0, the grid row 1, and
            // the transposed table rows 2 to 5 (a header of securities, then one row per field).
            // The width is that of the widest part, the table's title column plus two securities,
            // so 3.
            Assert.Equal(3, formula.Columns);
            Assert.Equal(6, formula.Rows);
            // Indexing is [column, row]; the &amp; entity in the Desk value arrives decoded, and
            // the {Desk} placeholder is filled in with it.
            Assert.Equal("Desk: Rates & FX", formula[0, 0]);
            Assert.Equal("AAPL US Equity", formula[1, 0]);
            Assert.Equal("=BDP(\"MSFT US Equity\",\"PX_LAST\")", formula[0, 1]);
            Assert.Equal("", formula[1, 1]);                                  // nothing past the grid's edge
            Assert.Equal("=R[-2]C[0]", formula[1, 2]);                        // the cell showing Ticker
            // From [1,3], three rows up and the same column land on [1,0], the cell showing
            // Ticker, as R[-2] does from [1,2]; so {Ticker} becomes a link to that cell rather
            // than a quoted value.
            Assert.Equal("=BDP(R[-3]C[0],\"PX_LAST\")", formula[1, 3]);
            // {Other} is shown in no cell, so its value is written in quoted, unlike {Ticker}
            // above.
            Assert.Equal("=BDP(\"IBM US Equity\",\"VOLUME\")", formula[2, 5]); // the default value
            Assert.Equal("Volume", formula[0, 5]);                           // transposed: fields down

            Assert.Equal(formula.Columns, style.Columns);
            Assert.Equal(formula.Rows, style.Rows);
            Assert.Equal(1, style[0, 5]);                                    // emphasised field title
            Assert.Equal(0, style[2, 2]);
            // Indexing at -1, -1 reads the style block's Excel type instead of a cell.
            Assert.Equal(Talrotro.Util.Excel.ReportDataExcelType.Dynamic, style[-1, -1]);
        }

        [Fact]
        public void CalculatesReportSize()
        {
            // Width 3 and height 6 match the Columns and Rows of the converted blocks; here the
            // path goes in without quotes.
            Assert.Equal(new Size(3, 6), ExpressData.CalculateReportSizeFromXmlFile(Write(Sample)));
        }

        [Fact]
        public void PrimesOnTheEmbeddedSample()
        {
            // Record.Exception gives null when the call throws nothing, so this only checks that
            // priming completes.
            Assert.Null(Record.Exception(() => ExpressData.PrimeJITCompiler()));
        }

        [Fact]
        public void TransformsWithDocumentParameters()
        {
            // The stylesheet prints the document's /a text, a plus sign and the b element of its
            // extra parameter, so x+y shows both inputs reached it.
            string xsl = Write(@"<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'>
  <xsl:param name='extra'/>
  <xsl:template match='/'><r><xsl:value-of select='/a'/>+<xsl:value-of select='$extra/b'/></r></xsl:template>
</xsl:stylesheet>");
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<a>x</a>");
            XmlDocument paramList = new XmlDocument();
            // Each param element names a stylesheet parameter and, by its file attribute, the XML
            // file whose content the transform gets for it; here $extra/b reads y.
            paramList.LoadXml($"<p><param name='extra' file='{Write("<b>y</b>")}'/></p>");

            // EndsWith lets the result carry anything the transform writes ahead of <r>.
            Assert.EndsWith("<r>x+y</r>", Transformer.Transform(doc, xsl, paramList.DocumentElement.ChildNodes));
        }

        [Fact]
        public void MissingFileThrows()
        {
            IReportData formula, style;
            Assert.Throws<FileNotFoundException>(() => ExpressData.XmlFileToIReportDataAndStyle(Path.Combine(Path.GetTempPath(), "no-such-expressdata.xml"), out formula, out style));
        }

        [Fact]
        public void UnknownViewThrows()
        {
            IReportData formula, style;
            string path = Write("<BBExpressData><Layout><StackPanel><ChartView/></StackPanel></Layout></BBExpressData>");
            // ChartView is a view this converter has no entry for, and the failed lookup comes out
            // as KeyNotFoundException.
            Assert.Throws<KeyNotFoundException>(() => ExpressData.XmlFileToIReportDataAndStyle(path, out formula, out style));
        }
    }
}
