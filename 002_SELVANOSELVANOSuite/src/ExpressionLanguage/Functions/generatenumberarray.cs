using System;
using System.Collections.Generic;
using System.Linq;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /// <summary>
    /// Generates a number array from startNumber to startNumber+((number-1)*increment). 
    /// For example generateNumberArray(1,2,5) generates an array of five items from 1 to 9 with increment of 2: 1, 3, 5, 7, 9.
    /// </summary>
    public class generatenumberarray : ExpressionFunctionBase
    {

        /// <summary>
        /// Evaluates the function
        /// </summary>
        /// <param name="args"></param>
        public generatenumberarray(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 3, new string[] { "int", "int", "int" }) { }

        /// <summary>
        /// Evaluates the function and returns the value
        /// </summary>
        public override object evaluate()
        {
            int startNumber = (int)parameters[0];
            int increment = (int)parameters[1];
            int count = (int)parameters[2];
            // Argument order is start, increment, count. A count of zero or less gives an empty
            // array. Example: (10, -3, 4) gives 10, 7, 4, 1.
            IList<Object> list = new List<Object>();
            for (int i = 0; i < count; i++)
            {
                list.Add(startNumber + i * increment);
            }
            // Items are boxed ints in an object[], the shape that "object[]" parameters such as
            // Dictionary's accept.
            return list.ToArray();
        }
    }

}
