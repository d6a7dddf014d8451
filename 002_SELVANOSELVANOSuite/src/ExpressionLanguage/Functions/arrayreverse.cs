/*
 * Returns a new array with the input's elements in reverse order and leaves the input unchanged; a
 * null input is returned as null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;
namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class arrayreverse : ExpressionFunctionBase
    {
        public arrayreverse(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 1, new string[] { "Object[]" }, false)
        {
        }
        public override object evaluate()
        {
            object[] array = (object[])parameters[0];
            if (array == null) return array;
            // The list copy keeps the caller's array intact when Reverse runs.
            List<object> reversedArray = new List<object>(array);
            reversedArray.Reverse();
            return reversedArray.ToArray();
        }
    }

}
