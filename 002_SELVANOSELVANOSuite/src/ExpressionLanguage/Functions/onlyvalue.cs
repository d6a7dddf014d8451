using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections.Generic;
using System.Collections;
using NCalc;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /*
     * Returns first value (unwraps array) if array contains one element. Raises an error if array contains more than one value.
     */ 
    public class onlyvalue : ExpressionFunctionBase
    {
        /// <summary>
        /// One required argument, an object array.
        /// </summary>
        public onlyvalue(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 1, new string[] { "object[]" }, false)
        { }

        public override object evaluate()
        {
            object[] array = (object[])parameters[0];
            // A null or empty array gives null rather than an error, so a missing group yields no
            // value.
            if (array == null || array.Length == 0)
                return null;

            if (array.Length > 1)
                throw new Exception("Array contains more than one value in OnlyValue function. This is usually related to erroneous data in dataset grouping.");

            // Exactly one element is unwrapped; a null element is returned as null.
            return array[0];
        }
    }
}
