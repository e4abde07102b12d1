/*
 * Reads the chartIds array of a share-chart response message and casts each value to int, in
 * order. It traces the ids joined by commas and returns them as a List<int>; an empty array gives
 * an empty list.
 */
using System.Collections.Generic;

namespace Talrotro.OfficeTools.ChartWizard.Services
{
    internal partial class GExcelServiceAdapter
    {
        /// <summary>The ids of the charts the service shared.</summary>
        private static object ProcessSharedChartResponse(Talrotrolp.Blpapi.Message msg)
        {
            List<int> shared = new List<int>();
            Talrotrolp.Blpapi.Element chartIds = msg.GetElement("chartIds");
            for (int i = 0; i < chartIds.NumValues; ++i)
            {
                shared.Add((int)chartIds.GetValue(i));
            }
            LOGGER.Trace("Shared charts: " + string.Join(",", shared));
            return shared;
        }
    }
}
