using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /// <summary>
    /// UsageLog function
    /// </summary>
    public class usagelog : ExpressionFunctionBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="args">Expression function argument parser object</param>
        /// <param name="context">Context manager object</param>
        /// <param name="contextArguments">Arguments from the context this function is called from (can be null)</param>
        public usagelog(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, new string[] { "string", "string", "string" }, true) { }

        /// <summary>
        /// Implementation of the function
        /// </summary>
        /// <returns>Value returned by the function</returns>
        public override object evaluate()
        {
            // A null message or an empty file name writes nothing and returns "".
            string str = (string)parameters[0];
            if (str == null) return "";

            string filename = (string)parameters[1];
            if (String.IsNullOrEmpty(filename)) return "";

            // Mode 1, the default, hides write errors; 2 returns the error message; 3 throws.
            string mode = "1";
            if (parameters.Length > 2 && !String.IsNullOrEmpty((string)parameters[2]))
            {
                mode = (string)parameters[2];
            }

            // The mode is checked before writing, so an invalid mode throws even when the write
            // would succeed.
            if (mode != "1" && mode != "2" && mode != "3")
                throw new Exception("Error mode must be 1, 2 or 3 in UsageLog");

            try
            {
                // AppendText creates the file if it does not exist and appends one line per call.
                using (StreamWriter sw = File.AppendText(filename))
                {
                    sw.WriteLine(str);
                } // eo using
            } // eo try

            catch (Exception e)
            {
                if (mode == "1")
                    return "";
                else if (mode == "2")
                    return e.Message;
                else
                    throw new Exception("Error in writing file \"" + filename + "\" in function UsageLog", e);

            } // eo catch

            return "";
        }
    }
}
