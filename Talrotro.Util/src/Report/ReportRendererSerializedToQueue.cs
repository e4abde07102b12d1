/*
 * Wraps another renderer so that its calls go through a command queue. Each call becomes a closure
 * over the underlying renderer and the arguments, which is wrapped in a CommandAdapter and
 * enqueued rather than called directly.
 */
using System.Collections.Generic;
using Talrotro.Util.Excel;
using Talrotro.Util.Threading;

namespace Talrotro.Util.Report
{
    public class ReportRendererSerializedToQueue : IReportRenderer
    {
        private readonly IReportRenderer   underlying;
        private readonly ICommandQueue     queue;

        public ReportRendererSerializedToQueue(IReportRenderer underlying, ICommandQueue queue)
        {
            this.underlying = underlying;
            this.queue = queue;
        }

        public void OnSuggestedFormat(ExcelAddress address, ReportDataFormat format)
        {
            // The closure captures the argument variables, so an object such as the layout is used
            // as it stands when the command runs, not as it was at the call.
            CommandAdapter.ExecuteDelegate action = delegate ()
            {
                underlying.OnSuggestedFormat(address, format);
            };

            Enqueue(action);
        }
        
        public void OnSuggestedFormats(List<string> addresses, List<ReportDataFormat> formats)
        {
            throw new System.NotImplementedException();
        }

        public void OnReportLayout(ExcelAddress address, IReportLayout reportLayout)
        {
            CommandAdapter.ExecuteDelegate action = delegate ()
            {
                underlying.OnReportLayout(address, reportLayout);
            };

            Enqueue(action);
        }

        public void GotoNewSheet(string name, bool createNewBook)
        {
            CommandAdapter.ExecuteDelegate action = delegate ()
            {
                underlying.GotoNewSheet(name, createNewBook);
            };

            Enqueue(action);
        }

        public void NameCurrentSheetRange(string name)
        {
            CommandAdapter.ExecuteDelegate action = delegate ()
            {
                underlying.NameCurrentSheetRange(name);
            };

            Enqueue(action);
        }

        /// <summary>
        /// Commands are enqueued in the order the renderer methods are called; when they run, and
        /// on which thread, is up to the queue.
        /// </summary>
        private void Enqueue(CommandAdapter.ExecuteDelegate action)
        {
            CommandAdapter command = new CommandAdapter(action);
            queue.Enqueue(command);
        }
    }
}
