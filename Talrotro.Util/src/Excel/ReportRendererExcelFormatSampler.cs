/*
 * Decorates another Excel renderer so that number formats can be learned from sample values
 * instead of being installed by hand. On the first format suggestion it starts a separate Excel
 * automation instance and reads the format of A1 as the default. It then writes each sample into
 * consecutive rows and reads back the number format Excel assigns, installing each result on the
 * underlying renderer. Any earlier direct InstallDefaultFormat or InstallFormat call marks
 * sampling as done, so hand-installed formats suppress it. Layout, sheet and naming calls pass
 * straight through without sampling.
 */
using Talrotro.Util.Report;
using System.Collections.Generic;

namespace Talrotro.Util.Excel
{
    public class ReportRendererExcelFormatSampler : IReportRendererExcel
    {
        private readonly IReportRendererExcel underlying;
        private readonly KeyValuePair<ReportDataFormat, object>[] samples;
        /// <summary>
        /// Set once sampling has been tried or formats were installed directly, and never reset.
        /// </summary>
        private bool initializeAttempted;

        public ReportRendererExcelFormatSampler(IReportRendererExcel underlying, params KeyValuePair<ReportDataFormat, object>[] samples)
        {
            this.underlying = underlying;
            this.samples = samples;
        }

        public void InstallDefaultFormat(string defaultFormat)
        {
            initializeAttempted = true;
            underlying.InstallDefaultFormat(defaultFormat);
        }

        public void InstallFormat(ReportDataFormat dataFormat, string excelFormat)
        {
            initializeAttempted = true;
            underlying.InstallFormat(dataFormat, excelFormat);
        }

        public void OnSuggestedFormat(ExcelAddress address, ReportDataFormat format)
        {
            // Sampling runs before the first suggestion is forwarded, so the learned formats are
            // already installed when it arrives.
            InitFormatSampling();
            underlying.OnSuggestedFormat(address, format);
        }

        public void OnSuggestedFormats(List<string> addresses, List<ReportDataFormat> formats)
        {
            throw new System.NotSupportedException("The method or operation is not implemented.");
        }

        public void OnReportLayout(ExcelAddress address, IReportLayout reportLayout)
        {
            underlying.OnReportLayout(address, reportLayout);
        }

        public void GotoNewSheet(string name, bool createNewBook)
        {
            underlying.GotoNewSheet(name, createNewBook);
        }

        public void NameCurrentSheetRange(string name)
        {
            underlying.NameCurrentSheetRange(name);
        }

        private void InitFormatSampling()
        {
            if (!initializeAttempted)
            {
                // Set before any Excel work, so a failure during sampling is not tried again on
                // later calls.
                initializeAttempted = true;
                if (samples.Length > 0)
                {
                    var excel = ExcelUtil.StartAutomation();
                    try
                    {
                        ExcelAddress address = new ExcelAddress("A1", false);
                        // Read before any sample is written, so this is the format of the
                        // still-empty cell.
                        string defaultFormat = (string)ExcelUtil.GetNumberFormat(excel, address);
                        underlying.InstallDefaultFormat(defaultFormat);
                        for (int i = 0; i < samples.Length; ++i)
                        {
                            var pair = samples[i];
                            object sample = pair.Value;
                            ReportDataFormat rdf = pair.Key;
                            ExcelUtil.SetFormula(excel, address, sample);
                            string excelFormat = (string)ExcelUtil.GetNumberFormat(excel, address);
                            underlying.InstallFormat(rdf, excelFormat);
                            // The first sample goes in A1, the second in A2, and so on down the
                            // column.
                            address = address.OffsetBy(0, 1);
                        }
                    }
                    finally
                    {
                        // Runs even when a sample fails, so the automation instance is stopped;
                        // formats already installed stay installed.
                        ExcelUtil.StopAutomation(ref excel);
                    }
                }
            }
        }
    }
}
