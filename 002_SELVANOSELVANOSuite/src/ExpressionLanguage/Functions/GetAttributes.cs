/*
 * Fetches the named attributes of one object through the web-service client and returns their
 * values as an object array, in the order the service returns them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.SELVANOWebServices;


namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class getattributes : ExpressionFunctionBase
    {
        public getattributes(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) :
            base(args, context, contextArguments, 2, new string[] {"string", "string", "string"}, false)
        {
        }

        public override object evaluate()
        {
             string objectid = (string)parameters[0];
			if (string.IsNullOrEmpty(objectid))
			    throw new Exception("Objectid is empty in GetAttributes");
				
			string attributes = (string)parameters[1];
			if (string.IsNullOrEmpty(attributes))
			    throw new Exception("Attributes is empty in GetAttributes");
			
			string options = "";
			// The options argument is optional; when missing or null it becomes "".
			if (parameters.Length > 2)
				options = (string)parameters[2];
			if (options == null)
				options = "";
			
			// The id is wrapped in brackets to form the object reference passed to queryObjects.
			ResultSet res = context.getWebServicesClient().queryObjects("[" + objectid +"]", "", "", attributes, options);
			List<object> vals = new List<object>();
			// A missing or empty result gives an empty array; more than one returned object
			// throws.
			if (res != null && res.ChildElements != null && res.ChildElements.Length > 0)
			{
				if (res.ChildElements.Length > 1)
					throw new Exception("Multiple objects were returned in \"getattributes\"");
				for (int i=0; res.ChildElements[0].ChildElements != null && i<res.ChildElements[0].ChildElements.Length; i++)
				{
					// Each child of the single result object is cast to ValueElement and its Value
					// taken in order.
					vals.Add(((ValueElement)((ResultObject)res.ChildElements[0]).ChildElements[i]).Value);
				}
			}
            return vals.ToArray();
        }
    }
}
