/*
 * Defers connecting to Excel until the renderer is first used. InitUnderlying looks up the Excel
 * application registered in the running object table under the instance cookie, and falls back to
 * the active Excel instance if that lookup throws COMException. It then builds the real renderer
 * from the application with the supplied factory. Every public rendering call, and
 * RentExcelApplication, runs this step first and then delegates. Dispose releases the application
 * reference through ExcelUtil.Release.
 */
using Talrotro.Util.Report;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Talrotro.Util.Excel
{
    public class ReportRendererExcelRot : IReportRenderer, IDisposable
    {
        private readonly string instanceCookie;
        /// <summary>
        /// Called once, under initLock, with the resolved application.
        /// </summary>
        private readonly Func<Application, IReportRenderer> CreateUnderlying;

        private Application excelApplication;
        private IReportRenderer underlying;
        private readonly object initLock = new object();

        private static readonly NLog.Logger LOGGER = NLog.LogManager.GetCurrentClassLogger();

        public ReportRendererExcelRot(string instanceCookie, Func<Application, IReportRenderer> CreateUnderlying) 
        {
            this.instanceCookie = instanceCookie;
            this.CreateUnderlying = CreateUnderlying;
        }

        /// <summary>
        /// Hands the callback the same application the renderer uses, resolving it first if needed.
        /// </summary>
        public void RentExcelApplication(Action<Application> callback)
        {
            InitUnderlying();
            callback(excelApplication);
        }

        public void OnSuggestedFormat(ExcelAddress address, ReportDataFormat format)
        {
            InitUnderlying();
            underlying.OnSuggestedFormat(address, format);
        }

        public void OnSuggestedFormats(List<string> addresses, List<ReportDataFormat> formats)
        {
            InitUnderlying();
            underlying.OnSuggestedFormats(addresses, formats);
        }

        public void OnReportLayout(ExcelAddress address, IReportLayout reportLayout)
        {
            InitUnderlying();
            underlying.OnReportLayout(address, reportLayout);
        }

        public void GotoNewSheet(string name, bool createNewBook)
        {
            InitUnderlying();
            underlying.GotoNewSheet(name, createNewBook);
        }

        public void NameCurrentSheetRange(string name)
        {
            InitUnderlying();
            underlying.NameCurrentSheetRange(name);
        }

        public void Dispose()
        {
            CleanupExcel();
            GC.SuppressFinalize(this);
        }

        private void InitUnderlying()
        {
            lock (initLock)
            {
                // If the fallback lookup or the factory throws, underlying stays null, and the
                // next call tries the whole lookup again.
                if (underlying == null)
                {
                    try
                    {
                        excelApplication = (Application)RunningTableUtil.GetObject(instanceCookie);
                    }
                    catch (COMException ce)
                    {
                        LOGGER.WarnException($"ROT Excel instance not found: {instanceCookie}, falling back to active Excel.Application", ce);
                        // Whichever Excel is registered as active is used here, and it may not be
                        // the instance named by the cookie.
                        excelApplication = (Application)Marshal.GetActiveObject("Excel.Application");
                    }

                    underlying = CreateUnderlying(excelApplication);
                }
            }
        }
        private void CleanupExcel()
        {
            ExcelUtil.Release(ref excelApplication);
        }
    }
}
