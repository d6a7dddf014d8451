using System;
using System.Collections.Generic;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /// <summary>
    /// Changes datetime object to a time string. Format is yyyy-MM-ddTHH:mm:ss.fffzzz the default format, which can be modified using time format.
    /// Also timezone can be defined (local or utc). Please see http://msdn.microsoft.com/fi-fi/library/8kb3ddd4(v=vs.110).aspx how to define time format.
    /// If input time is null, result is null.
    /// For example:
    /// DateToString(CurrentDateTime()," yyyy-MM-dd HH:mm:ss.fff") -> "2014-02-24 17:03:36.555"
    /// </summary>
    public class datetostring : ExpressionFunctionBase
    {
        /// <summary>
        /// Evaluates the function
        /// </summary>
        /// <param name="args"></param>
        public datetostring(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, new string[] { "datetime", "boolean", "string" }) { }

        /// <summary>
        /// Evaluates the function and returns the value
        /// </summary>
        public override object evaluate()
        {
            var time = parameters[0];
            // A null time yields null.
            if (time == null) return null;
            DateTime dt = (DateTime)time;
            // The zzz specifier in the default format appends the offset as signed hours and
            // minutes.
            string format = WebServicesExtensions.SELVANOWebServicesExtensionsContext.XML_DATEFORMAT;
            // Local time is the default; passing false as the second argument formats in UTC.
            bool useLocalTimezone = true;
            if (parameters.Length > 1 && parameters[1] != null)
            {
                useLocalTimezone = (bool)parameters[1];
            }
            if (parameters.Length > 2 && parameters[2] != null)
            {
                format = (String)parameters[2];
            }

            String result;
            try
            {
                // ToLocalTime treats a Kind of Unspecified as UTC and ToUniversalTime treats it as
                // local, so the input's Kind decides the shift.
                if (useLocalTimezone)
                {
                    dt = dt.ToLocalTime();
                }
                else
                {
                    dt = dt.ToUniversalTime();
                }
                // Invariant culture keeps separators and digits fixed regardless of server
                // culture. An invalid format string throws FormatException, which is wrapped
                // below.
                result = dt.ToString(format, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                throw new Exception("Converting date to string failed in DateToString function", ex);
            }

            return result;
        }
    }

}
