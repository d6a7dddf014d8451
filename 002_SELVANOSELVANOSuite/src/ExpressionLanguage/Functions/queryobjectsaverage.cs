/*
 * Averages the first value of a chosen attribute over all objects that match a query. Two queries
 * run: one requests only ids to get the total result count, and one requests the attributes to sum
 * their values. The sum is divided by the first query's count, so objects without a value still
 * count in the denominator.
 */
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections.Generic;
using SELVANO.SELVANOSuite.SELVANOWebServices;
using System.Globalization;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /**
     * An extension function for calculating average of the values of any object attribute with selected query.
     */
    public class queryobjectsaverage : ExpressionFunctionBase
    {
        public queryobjectsaverage(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 4, new string[] { "string", "string", "string", "string" }, false)
        { }

        public override object evaluate()
        {
            string query = (string)parameters[0];
            if (string.IsNullOrEmpty(query))
                throw new Exception("Query was empty in QueryObjectsAverage");

            string variables = (string)parameters[1];
            if (variables == null) variables = "";

            string attributes = (string)parameters[2];
            if (attributes == null) attributes = "";

            string language = parameters.Length > 3 && parameters[3] != null ? (string)parameters[3] : "";
            if (language == null) language = "";

            ResultSet result = context.getWebServicesClient().queryObjects(query, variables, "", "id", language);
            if (result == null) return null;
            // When the count is 0, the division at the end is a double division 0.0 / 0 and gives
            // NaN rather than throwing.
            int count = result.TotalResultsReturned;

            result = context.getWebServicesClient().queryObjects(query, variables, "", attributes, language);
            double sum = 0.0;
            for (int i = 0; result != null && result.ChildElements != null && i < result.ChildElements.Length; i++)
            {
                if (result.ChildElements[i].ChildElements.Length == 0)
                    continue;

                // Only using first value
                string val = ((ValueElement)((ResultObject)result.ChildElements[i]).ChildElements[0]).Value;
                double d;
                // NumberStyles.Any with the invariant culture accepts thousands separators and
                // exponents, so "1,234.5" parses as 1234.5.
                if (!double.TryParse(val, NumberStyles.Any, CultureInfo.InvariantCulture, out d))
                {
                    throw new Exception("Value \"" + val + "\" cannot be converted to numeric in QueryObjectsAverage function");
                }

                sum += d;
            }

            // With three matches whose values are 4, 8 and none, the result is 12 / 3 = 4.
            return sum / count;
        }
    }
}
