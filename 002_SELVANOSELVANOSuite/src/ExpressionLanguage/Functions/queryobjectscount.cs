/*
 * Counts the objects matching a query by asking the web services client for ids only and returning
 * TotalResultsReturned. The query must be non-empty. Null variables and language become empty
 * strings, and a null result counts as 0.
 */
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections.Generic;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /**
     * An extension function count of the of objects with selected query.
     */
    public class queryobjectscount : ExpressionFunctionBase
    {
        public queryobjectscount(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 3, new string[] { "string", "string", "string" }, false)
        { }

        public override object evaluate()
        {
            string query = (string)parameters[0];
            if (string.IsNullOrEmpty(query))
                throw new Exception("Query cannot be empty in QueryObjectsCount");

            string variables = (string)parameters[1];
            if (variables == null) variables = "";

            string language = (string)parameters[2];
            if (language == null) language = "";

            // Only the id attribute is requested, because nothing but the total is read from the
            // result.
            var result = context.getWebServicesClient().queryObjects(query, variables, "", "id", language);
            if (result == null) return 0;
            return result.TotalResultsReturned;
        }
    }
}
