using System;
using System.Collections.Generic;
using System.Linq;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /// <summary>
    /// Gets a value from dictionary. If the value is not present, throws an exception. 
    /// If defaultValue is defined, exception is not thrown, but defaultValue is returned instead.
    /// </summary>
    public class getdictionaryvalue : ExpressionFunctionBase
    {

        /// <summary>
        /// Evaluates the function
        /// </summary>
        /// <param name="args"></param>
        public getdictionaryvalue(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, new string[] { "dictionary`2", "string", "object" }) { }

        /// <summary>
        /// Evaluates the function and returns the value
        /// </summary>
        public override object evaluate()
        {
            // "dictionary`2" is the lower-cased CLR name of Dictionary<TKey, TValue>, so only that
            // generic dictionary type passes the check.
            var dictionary = (Dictionary<String, Object>)parameters[0];
            var key = (String)parameters[1];
            Object defaultValue = null;
            // A null third argument counts as no default.
            if (parameters.Length > 2 && parameters[2] != null)
            {
                defaultValue = parameters[2];
            }
            // A present key returns its value even if that value is null. A null key makes
            // ContainsKey throw ArgumentNullException.
            if (dictionary.ContainsKey(key))
            {
                return dictionary[key];
            }
            else if (defaultValue != null)
            {
                return defaultValue;
            }
            else
            {
                throw new Exception("Key \"" + key + "\" was not found from the dictionary");
            }
        }
    }

}
