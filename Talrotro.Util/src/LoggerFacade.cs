using System;
using System.Diagnostics;
using NLog;

namespace Talrotro.Util
{
    /// <summary>
    /// Static logging entry for callers that only hold a TraceLevel: maps it onto NLog and never
    /// lets a logging failure reach the caller.
    /// </summary>
    public static class LoggerFacade
    {
        private static readonly Logger LOGGER = LogManager.GetLogger("Talrotro");

        public static void SafeWrite(TraceLevel level, string message, Exception exception)
        {
            if (level == TraceLevel.Off)
            {
                return;
            }
            try
            {
                LogLevel logLevel = level == TraceLevel.Error ? LogLevel.Error
                    : level == TraceLevel.Warning ? LogLevel.Warn
                    : level == TraceLevel.Info ? LogLevel.Info
                    : LogLevel.Debug;
                LOGGER.Log(logLevel, exception, message);
            }
            catch
            {
            }
        }
    }
}
