/*
 * Runs an object query through the web services client and turns the results into a dataset whose
 * columns come from parsing the queried attribute list. Each result object becomes one row, filled
 * by name from its id and its value elements.
 */
using SELVANO.SELVANOSuite.SELVANOWebServices;
using System;
using System.Collections.Generic;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class from : ExpressionFunctionBase
    {
        /// <summary>
        /// Four arguments are required; a fifth, the maximum number of result objects, is optional.
        /// </summary>
        public from(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 4, new string[] { "string", "string", "string", "string", "string" }) { }

        public override object evaluate()
        {
            // An absent or null fifth argument is passed to the query as an empty string.
            string maxResultObjects = (parameters.Length > 4 && parameters[4] != null) ? (string)parameters[4] : "";

            // execute query
            var resultSet = context.getWebServicesClient().queryObjects((string)parameters[0], (string)parameters[1], (string)parameters[2], (string)parameters[3], maxResultObjects);

            // gather column names
            string[] columnNames = parseQueriedAttributes();
            // This check runs after the query has already been sent, so an empty attribute list
            // still costs a web service call before it throws.
            if (columnNames == null || columnNames.Length == 0)
            {
                throw new Exception("Dataset contains no columns; some attributes need to be defined.");
            }

            // create dataset
            var output = new DataSet(columnNames);

            // no results
            if (resultSet == null || resultSet.ChildElements == null)
            {
                return output;
            }

            // loop through results
            for (int i = 0; i < resultSet.ChildElements.Length; ++i)
            {
                object[] data = new object[columnNames.Length];
                
                Dictionary<string, string> record = new Dictionary<string, string>();
                // The object's Id is stored under the key id, so a column named id picks it up; a
                // value element also named id replaces it.
                record["id"] = ((ResultObject)resultSet.ChildElements[i]).Id;
                if (resultSet.ChildElements[i].ChildElements != null)
                {
                    for (int j = 0; j < resultSet.ChildElements[i].ChildElements.Length; ++j)
                    {
                        record[((ValueElement)((ResultObject)resultSet.ChildElements[i]).ChildElements[j]).Name] = ((ValueElement)((ResultObject)resultSet.ChildElements[i]).ChildElements[j]).Value;
                    }
                }
                
                for (int k = 0; k < columnNames.Length; ++k)
                {
                    // Columns with no matching id or value element name stay null in the row.
                    if (record.ContainsKey(columnNames[k]))
                    {
                        data[k] = record[columnNames[k]];
                    }
                    else
                    {
                        data[k] = null;
                    }
                }
                output.addRow(data);
            }

            return output;
        }

        /// <summary>
        /// Splits the attribute string at top-level commas into column names, where an attribute
        /// may carry parenthesized options and an as="..." option renames its column. Example:
        /// name, values(series="a" as="v"), type gives name, v, type.
        /// </summary>
        private string[] parseQueriedAttributes()
        {
            string attributes = (string)parameters[3];
            
            int p = 0;
            List<String> colNames = new List<string>();
            while (p < attributes.Length)
            {
              int nextAttrStart = attributes.IndexOf("(", p);
              int nextComma = attributes.IndexOf(",", p);
              if (nextAttrStart == -1 && nextComma == -1)
              {
                colNames.Add(attributes.Substring(p).Trim());
                p = attributes.Length;
              }
              else if (nextComma != -1 && nextComma < nextAttrStart || nextAttrStart == -1)
              {
                colNames.Add(attributes.Substring(p, nextComma - p).Trim());
                p = nextComma + 1;
              }
              else
              {
                // Commas inside the parentheses are not treated as separators, because this branch
                // reads straight to the closing parenthesis.
                int nextAttrEnd = attributes.IndexOf(")", nextAttrStart);
                var options = attributes.Substring(nextAttrStart + 1, nextAttrEnd - nextAttrStart - 1);
                if (options.Contains("as=\""))
                {
                  int asStart = options.IndexOf("as=\"") + 4;
                  int asEnd = options.IndexOf("\"", asStart);
                  colNames.Add(options.Substring(asStart, asEnd - asStart).Trim());
                }
                else
                {
                  colNames.Add(attributes.Substring(p, nextAttrStart - p).Trim());
                }
                // Skips the closing parenthesis and the one character after it, expected to be the
                // separating comma.
                p = nextAttrEnd + 2;
              }
            }
            return colNames.ToArray();
        }
    }
}
