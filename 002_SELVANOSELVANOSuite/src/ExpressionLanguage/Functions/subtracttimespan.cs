/*
 * Subtracts a TimeSpan from a DateTime and returns the result converted to UTC. A null date gives
 * null, and a null span returns the date as it came, without the UTC conversion.
 */
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections.Generic;
using System.Collections;
using NCalc;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /*
     *  Subtracts given TimeSpan from datetime
     */
    public class subtracttimespan : ExpressionFunctionBase
    {
        public subtracttimespan(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 2, new string[] { "datetime", "timespan" }, false)
        { }

        public override object evaluate()
        {
            object input = parameters[0];
            if (input == null)
                return null;

            DateTime datetime = (DateTime)input;

            object timespan = parameters[1];
            if (timespan == null)
                return datetime;
            
            TimeSpan span = (TimeSpan)timespan;

            // ToUniversalTime treats a Local or Unspecified Kind as local time and shifts it,
            // while a Utc value stays as it is.
            return datetime.Subtract(span).ToUniversalTime();
        }
    }
}
