using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections.Generic;
using System.Collections;
using NCalc;
using System.Globalization;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /*
     * Returns median (Sort of middle value of)  the given array
     */
    public class median : ExpressionFunctionBase
    {
        /// <summary>
        /// One required argument, an object array; null elements are skipped rather than counted.
        /// </summary>
        public median(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 1, new string[] { "object[]" }, false)
        { }

        public override object evaluate()
        {
            object[] array = (object[])parameters[0];
            if (array == null || array.Length == 0)
                return null;

            // Only non-null elements are collected, so the median is taken over these and not over
            // the raw array length.
            List<double> values = new List<double>();

            for (int i = 0; i < array.Length; i++)
            {
                if (array[i] != null)
                {
                    double doubleValue;
                    try
                    {
                        doubleValue = Convert.ToDouble(array[i], CultureInfo.InvariantCulture);
                    }
                    catch (Exception e)
                    {
                        throw new Exception("Value \"" + array[i] + "\" cannot be converted to numeric");
                    }

                    values.Add(doubleValue);
                }
            }

            // Sorting is required before indexing the middle; the order is ascending numeric.
            values.Sort();

            // With values 1, 3, 5, 9 the result is (3 + 5) / 2.0 = 4.0. An array of only nulls
            // leaves this list empty and gives null, as an empty array does.
            if (values.Count == 0)
                return null;
            if (values.Count % 2 == 0)  // Value count is even, calculating mean of the two central values
            {
                return (values[values.Count / 2 - 1] + values[values.Count / 2]) / 2.0;
            }
            else  // Value count is odd, returning the central value
            {
                return values[values.Count / 2];
            }
        }
    }
}
