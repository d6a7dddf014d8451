using System;
using System.Collections.Generic;
using System.Linq;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /// <summary>
    /// Returns an array of the given items
    /// </summary>
    public class itemstoarray : ExpressionFunctionBase
    {

        /// <summary>
        /// Evaluates the function
        /// </summary>
        /// <param name="args"></param>
        public itemstoarray(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, new string[] { "object" }) { }

        /// <summary>
        /// Evaluates the function and returns the value
        /// </summary>
        public override object evaluate()
        {
            List<Object> list = new List<Object>();
            // Collects every evaluated argument, not just the first declared one, and keeps nulls.
            // Example: (1, "a", null) gives [1, "a", null]. At least one argument is required.
            foreach (var item in parameters)
            {
                list.Add(item);
            }
            return list.ToArray();
        }
    }

}
