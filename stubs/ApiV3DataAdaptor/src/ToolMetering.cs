// Stand-in for the terminal's usage metering client (ApiV3DataAdaptor.Metering), which these machines lack: each
// metering event is written to the log and goes nowhere else.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NLog;

namespace ApiV3DataAdaptor.Metering
{
    public class ToolMetering
    {
        private static readonly Logger LOGGER = LogManager.GetCurrentClassLogger();

        protected ToolMetering()
        {
        }

        public static Task SendMeteringTailAsync(string key)
        {
            LOGGER.Info("Metering tail {0}", key);
            return Task.FromResult(0);
        }

        public static void SendMeteringTail(KeyValuePair<string, string> first, KeyValuePair<string, string> second)
        {
            LOGGER.Info("Metering tail {0}", string.Join(", ", new[] { first, second }.Select(p => p.Key + "=" + p.Value)));
        }

        public static void SendBevoEvent(string tool, Guid eventId, bool isStart, string action, string details)
        {
            LOGGER.Info("Metering event {0} {1} start={2} {3} {4}", tool, eventId, isStart, action, details);
        }
    }
}

namespace Talrotro.OfficeTools.Tool
{
    /// <summary>
    /// The name Talrotro.OfficeTools.DocumentTemplateTool meters through (Tool.ToolMetering); the same client as above.
    /// </summary>
    public class ToolMetering : ApiV3DataAdaptor.Metering.ToolMetering
    {
    }
}
