// Does the Excel add-in's part for ExpressData (Talrotro.ExpressData): a file dropped on a sheet is turned into a formula
// block and a style block, which the add-in's renderers write from the drop cell into a workbook of the Excel
// stand-in. The cells are then printed: address, what the cell holds, and its style flags (1 emphasis,
// 8 alternating rows).
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using Talrotro.Util;
using Talrotro.Util.Excel;
using Talrotro.Util.Report;

namespace Talrotro.Start
{
    static class ExpressData
    {
        /// <summary>Parameters: file=&lt;ExpressData file&gt;, cell=&lt;drop cell&gt; (default A1). Prints and opens no window.</summary>
        public static Form Start(IDictionary<string, string> parameters)
        {
            string file, cell;
            if (!parameters.TryGetValue("file", out file))
            {
                Console.Error.WriteLine("usage: Talrotro.Start.exe ExpressData file=<ExpressData file> [cell=A1]");
                return null;
            }
            IReportData formula, style;
            Talrotro.ExpressData.ExpressData.XmlFileToIReportDataAndStyle(file, out formula, out style);

            var excel = new ApplicationClass();
            var sheet = (Worksheet)excel.Workbooks.Add().Sheets[1];
            var drop = new ExcelAddress(parameters.TryGetValue("cell", out cell) ? cell : "A1");
            new ReportRendererExcel(excel, 1).OnReportLayout(drop, new ReportLayoutAdaptor(formula));
            new ReportRendererExcelStyle(excel, 1, 0).OnReportLayout(drop, new ReportLayoutAdaptor(style));

            Console.WriteLine("{0} rows x {1} columns at {2}", formula.Rows, formula.Columns, drop);
            for (int r = 0; r < formula.Rows; r++)
            {
                for (int c = 0; c < formula.Columns; c++)
                {
                    var address = drop.OffsetBy(c, r);
                    var content = excel.get_Range(address.ToString()).Formula;
                    var font = sheet.Cell(address.RowNum, address.ColumnNum).Font;
                    if (!"".Equals(content) || !0.Equals(font))
                        Console.WriteLine("{0,-6}{1,-45} style {2}", address, content, font);
                }
            }
            return null;
        }
    }
}
