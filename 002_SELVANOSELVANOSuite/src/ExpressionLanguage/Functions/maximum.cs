using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections.Generic;
using System.Collections;
using NCalc;
using System.Globalization;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /*
     * Returns maximum from the given array
     */
    public class maximum : ExpressionFunctionBase
    {
        /// <summary>
        /// One required argument, an object array, per the base constructor's count and type list.
        /// </summary>
        public maximum(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 1, new string[] { "object[]" }, false)
        { }

        public override object evaluate()
        {
            object[] valuesArray = (object[])parameters[0];
            if (valuesArray == null || valuesArray.Length == 0)
                return null;

            // The MinValue sentinel also marks "nothing seen yet", so an array of only nulls
            // returns null, as an empty array does.
            double maximumValue = double.MinValue;

            for (int i = 0; i < valuesArray.Length; i++)
            {
                if (valuesArray[i] != null)
                {
                    double doubleValue;
                    try
                    {
                        doubleValue = Convert.ToDouble(valuesArray[i], CultureInfo.InvariantCulture);
                    }
                    catch (Exception e)
                    {
                        throw new Exception("Value \"" + valuesArray[i] + "\" cannot be converted to numeric");
                    }

                    // A real value equal to double.MinValue is treated as unset and simply
                    // overwritten by the next value.
                    if (maximumValue == double.MinValue || doubleValue > maximumValue)
                    {
                        maximumValue = doubleValue;
                    }
                }
            }

            if (maximumValue == double.MinValue)
                return null;

            // Whole results within the range of long come back as long, so 7.0 returns 7L while
            // 7.5 and 1e20 stay doubles.
            if (Math.Round(maximumValue) == maximumValue && maximumValue >= long.MinValue && maximumValue < long.MaxValue)
            {
                return Convert.ToInt64(maximumValue);
            }
            else
                return maximumValue;
        }
    }
}
