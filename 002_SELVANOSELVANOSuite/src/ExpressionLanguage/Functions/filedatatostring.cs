using System;
using System.Collections.Generic;
using System.Text;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /// <summary>
    /// Converts UTF-8 byte array (file data for example) into string. Can be used for converting one file to different format, for example.
    /// </summary>
    public class filedatatostring : ExpressionFunctionBase
    {

        /// <summary>
        /// Evaluates the function
        /// </summary>
        /// <param name="args"></param>
        public filedatatostring(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, new string[] { "byte[]" }) { }

        /// <summary>
        /// Evaluates the function and returns the value
        /// </summary>
        public override object evaluate()
        {
            var fileData = (byte[])parameters[0];
            // Null gives null, and an empty array gives an empty string.
            if (fileData == null) return null;
            if (fileData.Length == 0) return "";

            // Invalid byte sequences are replaced with U+FFFD rather than throwing, and a leading
            // byte order mark is kept as U+FEFF in the result.
            try
            {
                //Convert
                return Encoding.UTF8.GetString(fileData, 0, fileData.Length);
            }
            catch (Exception ex)
            {
                throw new Exception("Error in converting file data to string in FileDataToString", ex);
            }
        }
    }

}
