/*
 * Parses a string into a DateTime and returns it converted to UTC. With a third argument, the
 * string must match that exact format under the invariant culture; without it, the XML Schema
 * date-time form is expected. The optional second argument, default true, decides whether text
 * with no zone is read as local time or as UTC. A null or empty string gives null.
 */
using SELVANO.SELVANOSuite.WebServicesExtensions;
using NCalc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /*
     * Converts string to date in UTC time with given format
     */ 
    public class stringtodate : ExpressionFunctionBase
    {
        public stringtodate(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 1, new string[] { "string", "boolean", "string" }, false)
        { }

        public override object evaluate()
        {
            string value = (string)parameters[0];
            if (string.IsNullOrEmpty(value))
                return null;

            DateTime returnValue;
            bool convertToBinaryTime = true;
            if (parameters.Length > 1 && parameters[1] != null)
            {
                // The (bool) cast is an unboxing, so any type other than a boxed bool throws
                // InvalidCastException.
                convertToBinaryTime = (bool)parameters[1];
            }

            if (parameters.Length > 2 && parameters[2] != null)
            {
                string format = (string)parameters[2];
                // Example: "02.09.2006 10:14" with format "dd.MM.yyyy HH:mm" and the default true
                // is read as local time, then shifted to UTC by the final conversion.
                if (!DateTime.TryParseExact(
                    value,
                    format, CultureInfo.InvariantCulture,
                    (convertToBinaryTime ? DateTimeStyles.AssumeLocal : DateTimeStyles.AssumeUniversal),
                    out returnValue))
                {
                    throw new Exception("Value \"" + value + "\" cannot be converted to date using date format \"" + format + "\" in StringToDate function");
                }
            }
            else
            {
                // Using XML formatting! 2006-09-02T10:14:10.006813Z
                try
                {
                    returnValue = XmlConvert.ToDateTime(
                        value,
                        (convertToBinaryTime ? XmlDateTimeSerializationMode.Local : XmlDateTimeSerializationMode.Utc)
                        );
                }
                catch (Exception e)
                {
                    throw new Exception("Value \"" + value + "\" cannot be converted to date using XML date formatting in StringToDate function", e);
                }
            }

            return returnValue.ToUniversalTime();
        }
    }
}
