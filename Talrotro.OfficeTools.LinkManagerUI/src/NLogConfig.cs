/*
 * Sets up NLog's global configuration: every logger writes at the chosen level and above to one
 * file under the temp directory, with each line holding timestamp, upper-case level, logger name
 * and message separated by "|".
 */
using NLog;
using NLog.Config;
using NLog.Targets;

namespace Talrotro.OfficeTools.LinkManagerUI {
    public class NLogConfig {
        public NLogConfig() {
            LoggingConfiguration config = new LoggingConfiguration();
            var fileTarget = new FileTarget();
            config.AddTarget("file", fileTarget);
            fileTarget.FileName = "${tempdir}/Talrotro/Log/LinkManager.log";
            fileTarget.Layout = "${longdate}|${level:uppercase=true}|${logger}|${message}";

            // Fixed to "Debug", so the switch always picks LogLevel.Debug; a string matching no
            // case would leave the Error default.
            string logLevel = "Debug";
            var logLevelEnum = LogLevel.Error;
            switch (logLevel) {
                case "Trace":
                    logLevelEnum = LogLevel.Trace;
                    break;
                case "Debug":
                    logLevelEnum = LogLevel.Debug;
                    break;
                case "Info":
                    logLevelEnum = LogLevel.Info;
                    break;
                case "Warn":
                    logLevelEnum = LogLevel.Warn;
                    break;
                case "Error":
                    logLevelEnum = LogLevel.Error;
                    break;
                case "Fatal":
                    logLevelEnum = LogLevel.Fatal;
                    break;
            }
            // "*" matches every logger name, and the level is the minimum that gets written.
            var logRule = new LoggingRule("*", logLevelEnum, fileTarget);
            config.LoggingRules.Add(logRule);
            // Assigning LogManager.Configuration replaces any earlier configuration for the whole
            // process.
            LogManager.Configuration = config;
        }
    }
}
