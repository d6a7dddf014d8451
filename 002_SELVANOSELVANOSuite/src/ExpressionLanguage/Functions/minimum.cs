using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections.Generic;
using System.Collections;
using NCalc;
using System.Globalization;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /*
     * Returns minimum from the given array
     */ 
    public class minimum : ExpressionFunctionBase
    {
        /// <summary>
        /// One required argument, an object array; null elements are ignored.
        /// </summary>
        public minimum(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 1, new string[] { "object[]" }, false)
        { }

        public override object evaluate()
        {
            object[] valuesArray = (object[])parameters[0];
            if (valuesArray == null || valuesArray.Length == 0)
                return null;

            // The MaxValue sentinel marks "nothing seen yet", so an array of only nulls ends with
            // MaxValue still set and returns null, as an empty array does.
            double minimumValue = double.MaxValue;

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

                    // A real value equal to double.MaxValue is treated as unset and replaced by
                    // the next value.
                    if (minimumValue == double.MaxValue || doubleValue < minimumValue)
                    {
                        minimumValue = doubleValue;
                    }
                }
            }

            if (minimumValue == double.MaxValue)
                return null;

            // Whole results within the range of long are returned as long, so 3.0 gives 3L and 2.5
            // and -1e20 stay doubles.
            if (Math.Round(minimumValue) == minimumValue && minimumValue >= long.MinValue && minimumValue < long.MaxValue)
            {
                return Convert.ToInt64(minimumValue);
            }
            else
                return minimumValue;
        }
    }
}
