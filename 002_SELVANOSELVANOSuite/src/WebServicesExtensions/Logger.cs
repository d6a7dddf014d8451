/*
 * Provides a log-level filter for loggers and an in-memory logger built on it. LoggerBase reads
 * the loglevel application setting once, falling back to error, and doWriteLine decides for each
 * entry whether it passes. MemoryLogger applies that check and keeps lines and their UTC
 * timestamps in parallel lists, which getLog zips back together with an optional formatted time
 * prefix.
 */
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace SELVANO.SELVANOSuite.WebServicesExtensions
{
    public abstract class LoggerBase : ILogger, IDisposable
    {
        private IContextManager context;
        private LogLevel logLevel;

        public abstract void writeLog(String logLine, LogLevel loglevel);

        public abstract String[] getLog(String dateFormat);

        public LoggerBase(IContextManager context)
        {
            this.context = context;

            var loglevelStr = this.context.getOptionalApplicationSetting("loglevel", null);
            if (String.IsNullOrEmpty(loglevelStr))
                loglevelStr = "error";

            logLevel = LoggerBase.getLogLevelEnumByName(loglevelStr);
        }

        public Boolean doWriteLine(LogLevel logLevel)
        {
            // Levels nest. Verbose passes everything, Information passes all but Verbose, and
            // Error passes only entries that are neither Information nor Verbose. A None setting
            // passes nothing.
            return (this.logLevel == LogLevel.Verbose || (this.logLevel == LogLevel.Information && logLevel != LogLevel.Verbose) || (this.logLevel == LogLevel.Error && logLevel != LogLevel.Information && logLevel != LogLevel.Verbose));
        }

        public static LogLevel getLogLevelEnumByName(String logLevel)
        {
            // Unknown or empty names map to Error.
            if (String.IsNullOrEmpty(logLevel)) logLevel = "";

            switch (logLevel.ToLower())
            {
                case "verbose":
                    return LogLevel.Verbose;
                case "information":
                    return LogLevel.Information;
                case "none":
                    return LogLevel.None;
                default:
                    return LogLevel.Error;
            }
        }

        #region IDisposable Members

        public void Dispose()
        {

        }
        #endregion
    }

    public class MemoryLogger : LoggerBase
    {
        private List<String> logLines = new List<string>();
        /// <summary>
        /// This list runs parallel to logLines: index i holds the time at which line i was written.
        /// </summary>
        private List<DateTime> timestamps = new List<DateTime>();

        public MemoryLogger(IContextManager context)
            : base(context)
        {

        }

        public override void writeLog(String logLine, LogLevel logLevel)
        {
            if (doWriteLine(logLevel))
            {
                logLines.Add(logLine);
                timestamps.Add(DateTime.UtcNow);
            }
        }

        public override String[] getLog(String dateFormat)
        {

            var returnArray = new String[logLines.Count];
            for (var i = 0; i < logLines.Count; i++)
            {
                // A null or empty format omits the timestamp.
                returnArray[i] = (!String.IsNullOrEmpty(dateFormat) ? (timestamps[i].ToString(dateFormat, CultureInfo.InvariantCulture) + " ") : "") + logLines[i];

            }
            return returnArray;
        }

    }
}
