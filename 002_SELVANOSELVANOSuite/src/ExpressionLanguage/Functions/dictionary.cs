/*
 * Builds a string-keyed dictionary from a keys array and a values array given in an expression,
 * pairing entries by their position in the two arrays.
 */
using System;
using System.Collections.Generic;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /// <summary>
    /// Creates a new dictionary based on key and values arrays.
    /// </summary>
    public class dictionary : ExpressionFunctionBase
    {

        /// <summary>
        /// Evaluates the function
        /// </summary>
        /// <param name="args"></param>
        public dictionary(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, new string[] { "object[]", "object[]" }) { }

        /// <summary>
        /// Evaluates the function and returns the value
        /// </summary>
        public override object evaluate()
        {
            // Each key item must be a string or the conversion throws, so a null item also fails;
            // a null keys array comes back as null for the check below.
            var keys = convertObjectArrayToStringArray((object[])parameters[0]);
            var values = (object[])parameters[1];

            if (keys == null)
                throw new System.Exception("Keys array is null in Dictionary function");
            if (values == null)
                throw new System.Exception("Values array is null in Dictionary function");
            // Keys and values pair by index, so ["a","b"] with [1,2] gives a with 1 and b with 2;
            // arrays of unequal length cannot be paired.
            if (keys.Length != values.Length)
                throw new System.Exception("Keys array length is different than values array length in Dictionary function");

            Dictionary<string, object> outputDictionary = new Dictionary<string, object>();
            for (int i = 0; i < keys.Length; i++)
            {
                // Add throws on a repeated key, so the keys must be distinct.
                outputDictionary.Add(keys[i], values[i]);
            }
            return outputDictionary;
        }
    }

}
