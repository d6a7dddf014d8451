/*
 * Throws a general Exception carrying the single string argument as its message, so this function
 * never returns normally.
 */
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections.Generic;
using NCalc;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /*
     * Raises error with given message
     */
    public class raiseerror : ExpressionFunctionBase
    {
        public raiseerror(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 1, new string[] { "string" }, false)
        { }

        public override object evaluate()
        {
            string message = (string)parameters[0];

            // A null argument still throws, with the runtime's default Exception message.
            throw new Exception(message);
        }
    }
}
