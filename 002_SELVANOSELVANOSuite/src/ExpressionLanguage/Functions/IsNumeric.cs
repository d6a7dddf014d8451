/*
 * Reports whether a string parses as a double under the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class isnumeric : ExpressionFunctionBase
    {
        public isnumeric(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments): 
            base(args, context, contextArguments, 1, new string[]{"string"}, false)
        {
        }

        public override object evaluate()
        {
        	string str = (string)parameters[0];
        	
        	double d;
        	// NumberStyles.Any accepts signs, thousands separators, exponents, currency symbols
        	// and surrounding whitespace, so "1,234.5" is true; a null string gives false.
        	return (Double.TryParse(str, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out d));
        }
    }
}
