/*
 * Holds one ParameterReferenceController in a static field shared by every report.
 * ScanAndPreprocess replaces it with a new one, which discards earlier results. The scan walks
 * cells row by row, registering display-parameter base cells and the cells that use parameters. It
 * then adds default values for names that no cell registered. ReplaceParameterRef forwards to
 * whichever controller the latest scan created.
 */
using System;
using System.Collections.Generic;

namespace Talrotro.ExpressData
{
    internal class UtilParameterReference
    {
        private static ParameterReferenceController _parameterReferenceController;

        public static void ScanAndPreprocess(IReportDataExpressData expressData, string[,] parameters, int maxDragFormulaRows)
        {
            // A positive limit caps the rows scanned: a limit of 10 on 25 rows scans 10, while 0
            // or less scans all 25.
            int rows = (0 < maxDragFormulaRows) ? Math.Min(maxDragFormulaRows, expressData.Rows) : expressData.Rows;
            _parameterReferenceController = new ParameterReferenceController();

            // first pass to add the BaseAddress references
            for (int row = 0; row < rows; row++)
            {
                for (int column = 0; column < expressData.Columns; column++)
                {
                    string displayParameter = expressData.GetDisplayParameter(column, row);
                    if (!string.IsNullOrEmpty(displayParameter))
                    {
                        _parameterReferenceController.AddOneBaseAddressToMap(displayParameter, column, row);
                    }
                    var modelRefs = new System.Collections.Generic.List<RelativeToBaseAddress>();
                    if (expressData.GetUseParameterRefList(column, row, modelRefs))
                    {
                        _parameterReferenceController.AddModelInfo(column, row, modelRefs);
                    }
                }
            }

            // second pass to fill in  parameter values
            _parameterReferenceController.AddDefaultValuesToMap(parameters);
        }

        public static string ReplaceParameterRef(int column, int row, IReportDataExpressData report, string formula)
        {
            return _parameterReferenceController.ReplaceParameterRef(column, row, report, formula);
        }
    }
}
