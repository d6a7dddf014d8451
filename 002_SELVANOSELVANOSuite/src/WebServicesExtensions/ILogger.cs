/*
 * Declares a disposable logging contract: each line is written with a LogLevel, and getLog returns
 * the log as strings, formatting dates with the given format.
 */
using System.Diagnostics.CodeAnalysis;

namespace SELVANO.SELVANOSuite.WebServicesExtensions {
    public interface ILogger : System.IDisposable {
        void writeLog([SuppressMessage("Microsoft.Performance", "CA1820:TestForEmptyStringsUsingStringLength")]string logLine, LogLevel logLevel);
        [SuppressMessage("Microsoft.Design","CA1024:UsePropertiesWhereAppropriate")]
        string[] getLog(string dateFormat);
    }
}
