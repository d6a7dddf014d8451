using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.IO;
using System.Linq;

namespace SELVANO.SELVANOSuite.ETLTaskWorkbench
{
    /// <summary>
    /// Class for writing ETL Workbench's logging information in a file
    /// </summary>
    public class FileLogger: ILogger, IDisposable
    {
        /// <summary>
        /// Writes the logging information to this log file
        /// </summary>
        public FileLogger (string path, string logLevel)
        {
            // An empty or whitespace path leaves logWriter null, so every later writeLog call does
            // nothing.
            if (!string.IsNullOrWhiteSpace(path))
            {
                // The file is created empty first and closed at once, so the append writer below
                // always opens an existing file.
                if (!File.Exists(path))
                {
                    using (StreamWriter writer = File.CreateText(path))
                    {

                    }
                }
                this.logWriter = File.AppendText(path);
                // AutoFlush writes every line through at once, so the log keeps what was written
                // before a crash.
                logWriter.AutoFlush = true;
            }
            // logLevel must not be null or ToLower throws. Matching ignores case, and any other
            // value, the empty string included, falls back to Error.
            switch (logLevel.ToLower())
            {
                case "verbose":
                    this.logLevel = LogLevel.Verbose;
                    break;
                case "information":
                    this.logLevel = LogLevel.Information;
                    break;
                default:
                    this.logLevel = LogLevel.Error;
                    break;
            }
        }

        /// <summary>
        /// Log level
        /// </summary>
        private LogLevel logLevel;

        /// <summary>
        /// Writer which is used by this logger
        /// </summary>
        private StreamWriter logWriter;

        /// <summary>
        /// Date format which is used in log file
        /// </summary>
        public static string LOG_DATE_FORMAT = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// Writes the logging information to this logger
        /// </summary>
        /// <param name="logLine"></param>
        /// <param name="logLevel"></param>
        public void writeLog(string logLine, LogLevel logLevel)
        {
            // A logger built without a path takes every line and writes none.
            if (this.logWriter == null)
                return;

            //Check if log line comes from task which has lower log level than this logger
            if (this.logLevel == LogLevel.Verbose ||
                (this.logLevel == LogLevel.Information && logLevel != LogLevel.Verbose) ||
                (this.logLevel == LogLevel.Error && (logLevel != LogLevel.Information && logLevel != LogLevel.Verbose)))
            {
                //Write log line in log file
                logWriter.WriteLine(DateTime.Now.ToString(LOG_DATE_FORMAT) + "\t" + logLevel + "\t" + logLine);
            }
        }

        /// <summary>
        /// This logger sinks only the logging information, the log can't be fetched
        /// </summary>
        /// <param name="dateFormat"></param>
        /// <returns></returns>
        public string[] getLog(string dateFormat)
        {
            // This logger only writes lines out, so any caller that asks for the log text gets an
            // exception.
            throw new Exception("Log for file logger cannot be fetched");
        }

        /// <summary>
        /// Close the log stream
        /// </summary>
        public void Dispose()
        {
            // The null check and the reset to null make a second Dispose call do nothing.
            if (logWriter != null)
            {
                logWriter.Flush();
                logWriter.Close();
                logWriter.Dispose();
                logWriter = null;
            }
        }
    }
}
