/*
 * Renders report layouts into a live Excel instance by wrapping each Excel call in a small command
 * object and running it through Retry. Retry holds a lock shared by every instance of this class
 * and its subclasses, and repeats a command after exceptions up to the configured number of tries.
 * Number formats are looked up in a table filled by InstallFormat, so format suggestions do
 * nothing until formats are installed. OnReportLayout checks the whole layout's bounds against the
 * sheet first, and only then writes each block. Subclasses change how a block is written by
 * overriding CreateRenderRangeCommand.
 */
using Talrotro.Util.Report;
using Talrotro.Util.Threading;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;

namespace Talrotro.Util.Excel
{
    public class ReportRendererExcel : IReportRendererExcel
    {
        private readonly Application excelApp;
        /// <summary>
        /// Passed to CommandRepeat as the number of tries for every command; retryInterval goes
        /// along with it and is 0 when the two-argument constructor is used.
        /// </summary>
        private readonly int tryLimit;
        private readonly int retryInterval;

        /// <summary>
        /// Handed to each SetNumberFormat command; replaced by InstallDefaultFormat.
        /// </summary>
        private string defaultFormat = "General";
        /// <summary>
        /// Maps report formats to Excel number-format strings; a report format with no entry here
        /// makes its format suggestions do nothing.
        /// </summary>
        private readonly Dictionary<ReportDataFormat, string> formats = new Dictionary<ReportDataFormat, string>();

        private static readonly NLog.Logger LOGGER = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Static, so a single lock covers all renderer instances in the process, including
        /// subclasses, and commands run through Retry never overlap.
        /// </summary>
        private static readonly Object _lockExcelObjectModel = new Object();
        /// <summary>
        /// Thrown by OnReportLayout when the layout does not fit on the sheet from the given
        /// address; it carries no message.
        /// </summary>
        public class OutOfBoundsException : Exception
        {
            public OutOfBoundsException() : base()
            {
            }
        }

        public ReportRendererExcel(Application excelApp, int tryLimit, int retryInterval)
        {
            this.excelApp = excelApp;
            this.tryLimit = tryLimit;
            this.retryInterval = retryInterval;
        }
        public ReportRendererExcel(Application excelApp, int tryLimit)
            : this(excelApp, tryLimit, 0)
        {
        }

        public void InstallDefaultFormat(string defaultFormat)
        {
            this.defaultFormat = defaultFormat;
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException when the same report format is installed twice,
        /// so each format can be installed only once per renderer.
        /// </summary>
        public void InstallFormat(ReportDataFormat dataFormat, string excelFormat)
        {
            formats.Add(dataFormat, excelFormat);
        }

        /// <summary>
        /// Unknown formats are skipped silently, and a command that still fails after all tries is
        /// not rethrown because throwAfterRetry is false.
        /// </summary>
        public void OnSuggestedFormat(ExcelAddress address, ReportDataFormat format)
        {
            string excelFormat;
            if (formats.TryGetValue(format, out excelFormat))
            {
                Retry(tryLimit, retryInterval, new SetNumberFormat(excelApp, address, excelFormat, defaultFormat), false);
            }
        }

        /// <summary>
        /// The lists pair up by index, so addresses[i] gets the format mapped from formats[i]. If
        /// any one format has no mapping, the method returns before calling Excel and nothing in
        /// the batch is formatted. For example, with three formats whose second is unmapped, none
        /// of the three is written.
        /// </summary>
        public void OnSuggestedFormats(List<string> addresses, List<ReportDataFormat> formats)
        {
            List<string> excelFormats = new List<string>();
            List<string> defaultFormats = new List<string>();

            for (int i = 0; i < formats.Count; ++i)
            {
                string excelFormat;
                // this.formats is the installed table; the parameter of the same name is the
                // caller's list.
                if (this.formats.TryGetValue(formats[i], out excelFormat))
                {
                    excelFormats.Add(excelFormat);
                }
                else    // We don't have a match for this format
                {
                    return;
                }
                // Each default entry is the literal "General", not the value set by
                // InstallDefaultFormat.
                defaultFormats.Add("General"); // Don't know, assume defaults
            }

            Retry(tryLimit, retryInterval, new SetNumberFormats(excelApp, addresses.ToArray(), excelFormats.ToArray(), defaultFormats.ToArray()), false);
        }

        public void OnReportLayout(ExcelAddress address, IReportLayout reportLayout)
        {
            LOGGER.Trace("Start rendering at {0}", address);

            // The bounds check is itself a retried command; its result is read from Valid only
            // after Retry returns.
            CheckOutOfRange rc = new CheckOutOfRange(excelApp, address, reportLayout);
            Retry(tryLimit, retryInterval, rc, true);
            if (!rc.Valid)
            {
                throw new OutOfBoundsException();
            }

            for (int layoutIndex = 0; layoutIndex < reportLayout.Count; ++layoutIndex)
            {
                IReportData formulas = reportLayout.Values(layoutIndex);

                Offset topLeft = reportLayout.TopLeft(layoutIndex);
                // The block's range starts at its top-left offset from address and grows by one
                // less than the block's width and height, because the start cell already counts. A
                // 3-column, 4-row block expands by 2 and 3 and covers exactly 3 by 4 cells.
                ExcelAddress formulasAddress = address.OffsetBy(topLeft.col, topLeft.row)
                    .ExpandBy(formulas.Columns - 1, formulas.Rows - 1);

                // throwAfterRetry is true, so a block that keeps failing stops the blocks after
                // it.
                Retry(tryLimit, retryInterval, CreateRenderRangeCommand(excelApp, formulasAddress, formulas), true);
            }

            LOGGER.Trace("Done rendering at {0}", address);
        }

        public void GotoNewSheet(string name, bool createNewBook)
        {
            Retry(tryLimit, retryInterval, new AddNewSheetCommand(excelApp, name, createNewBook), true);
        }

        public void NameCurrentSheetRange(string name)
        {
            Retry(tryLimit, retryInterval, new NameCurrentSheetRangeCommand(excelApp, name), true);
        }

        /// <summary>
        /// This is the override point for subclasses. This version converts the block to a 2-D
        /// array and writes it as formulas over the whole range in one call.
        /// </summary>
        protected virtual ICommand CreateRenderRangeCommand(Application excelApp, ExcelAddress range, IReportData formulas)
        {
            return new SetFormula(excelApp, range, ReportDataAdaptor.ToArray(formulas));
        }

        /// <summary>
        /// The whole layout is sized once with ReportLayoutAdaptor.LayoutBounds in the constructor.
        /// Execute stores the negation of the Excel out-of-range test, so Valid stays false until
        /// Execute has run.
        /// </summary>
        private class CheckOutOfRange : ICommand
        {
            private readonly Application excel;
            private readonly ExcelAddress address;
            private readonly Offset size;
            private bool valid;

            public bool Valid { get { return valid; } }

            public CheckOutOfRange(Application excel, ExcelAddress address, IReportLayout reportLayout)
            {
                this.excel = excel;
                this.address = address;
                this.size = ReportLayoutAdaptor.LayoutBounds(reportLayout);
            }

            void ICommand.Execute()
            {
                valid =  !ExcelUtilVba.CheckOutOfRange(excel, address.ToString(), size.col, size.row);
            }
        }

        private class SetNumberFormat : ICommand
        {
            private readonly Application excel;
            private readonly ExcelAddress address;
            private readonly string format;
            private readonly string defaultFormat;

            public SetNumberFormat(Application excel, ExcelAddress address, string format, string defaultFormat)
            {
                this.excel = excel;
                this.address = address;
                this.format = format;
                this.defaultFormat = defaultFormat;
            }

            void ICommand.Execute()
            {
                ExcelUtilVba.TrySetNumberFormat(excel, address.ToString(), format);
            }
        }

        private class SetNumberFormats : ICommand
        {
            private readonly Application excel;
            private readonly string[] addresses;
            private readonly string[] formats;
            private readonly string[] defaultFormats;

            public SetNumberFormats(Application excel, string[] addresses, string[] formats, string[] defaultFormats)
            {
                this.excel = excel;
                this.addresses = addresses;
                this.formats = formats;
                this.defaultFormats = defaultFormats;
            }

            void ICommand.Execute()
            {
                ExcelUtilVba.TrySetNumberFormats(excel, addresses, formats);
            }
        }

        /// <summary>
        /// Writes the block's full array over the range in a single call;
        /// ReportRendererExcelNoRanges falls back from this path when it fails.
        /// </summary>
        private class SetFormula : ICommand
        {
            private readonly Application excel;
            private readonly ExcelAddress range;
            private readonly object[,] data;

            public SetFormula(Application excel, ExcelAddress range, object[,] data)
            {
                this.excel = excel;
                this.range = range;
                this.data = data;
            }

            void ICommand.Execute()
            {
                ExcelUtilVba.SetFormula(excel, range.ToString(), data);
            }
        }

        private class AddNewSheetCommand : ICommand
        {
            private readonly Application excel;
            private readonly string name;
            private readonly bool createNewBook;

            public AddNewSheetCommand(Application excel, string name, bool createNewBook)
            {
                this.excel = excel;
                this.name = name;
                this.createNewBook = createNewBook;
            }

            public void Execute()
            {
                ExcelUtilVba.AddNewSheet(excel, name, createNewBook);
            }
        }

        private class NameCurrentSheetRangeCommand : ICommand
        {
            private readonly Application excel;
            private readonly string name;
            public NameCurrentSheetRangeCommand(Application excel, string name)
            {
                this.excel = excel;
                this.name = name;
            }

            public void Execute()
            {
                ExcelUtilVba.NameCurrentSheetRange(excel, name);
            }
        }

        /// <summary>
        /// Every command goes through here. The lock is taken before CommandRepeat starts, so the
        /// whole sequence of tries runs while holding it. CommandVBA.RetryAfterException is passed
        /// as the rule for which exceptions are retried.
        /// </summary>
        private static void Retry(int tryCount, int retryInterval, ICommand command, bool throwAfterRetry)
        {
            lock (_lockExcelObjectModel)
            {
                new CommandRepeat(command, tryCount, CommandVBA.RetryAfterException, throwAfterRetry, retryInterval).Execute();
            }
        }
    }
}
