/*
 * Sums the first value of the given attribute over every object a single web services query
 * returns. Unlike the average, attributes are required here and no separate count query runs.
 * Objects with no values are skipped, and a null result gives 0.0. A value that does not parse as
 * a number stops the whole sum with an exception.
 */
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using SELVANO.SELVANOSuite.SELVANOWebServices;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /**
     * An extension function for calculating sum of the values of any object attribute with selected query.
     */
    public class queryobjectssum : ExpressionFunctionBase
    {
        public queryobjectssum(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 4, new string[] { "string", "string", "string", "string" }, false)
        { }

        public override object evaluate()
        {
            string query = (string)parameters[0];
            if (string.IsNullOrEmpty(query))
                throw new Exception("Query was empty in QueryObjectsSum");

            string variables = (string)parameters[1];
            if (variables == null) variables = "";

            string attributes = (string)parameters[2];
            if (string.IsNullOrEmpty(attributes))
                throw new Exception("Attributes was empty in QueryObjectsSum");

            string language = (string)parameters[3];
            if (language == null) language = "";

            var result = context.getWebServicesClient().queryObjects(query, variables, "", attributes, language);
            double sum = 0.0;
            for (int i = 0; result != null && result.ChildElements != null && i < result.ChildElements.Length; i++)
            {
                // Objects that return no values are passed over, so values 2.5, none and 4 sum to
                // 6.5.
                if (result.ChildElements[i].ChildElements.Length == 0)
                    continue;

                // Only using first value
                string val = ((ValueElement)((ResultObject)result.ChildElements[i]).ChildElements[0]).Value;
                double d;
                // The thousands separator is accepted, so "2,5" reads as 25, not 2.5.
                if (!double.TryParse(val, NumberStyles.Any, CultureInfo.InvariantCulture, out d))
                {
                    throw new Exception("Value \"" + val + "\" cannot be converted to numeric in QueryObjectsSum function");
                }

                sum += d;
            }

            return sum;
        }
    }
}
