/*
 * Queries one object by id through the web services client for a single attribute and turns that
 * attribute's sub-elements into a dataset with the caller's column names. The first child of the
 * first result object is taken as the attribute, and each of its child items becomes one row. An
 * item's own attributes are keyed by lowercased name. Attributes of the item's child elements are
 * keyed as lowercased child name, underscore, attribute name. Each row cell is the lowercased
 * value under its column name, or null when the key is absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class subattributesasdataset : ExpressionFunctionBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="args">Expression function argument parser object</param>
        /// <param name="context">Context manager object</param>
        /// <param name="contextArguments">Arguments from the context this function is called from (can be null)</param>
        public subattributesasdataset(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 3, new string[] { "string", "string", "string[]" }, false) { }

        /// <summary>
        /// Implementation of the function
        /// </summary>
        /// <returns>Value returned by the function</returns>
        public override object evaluate()
        {
            string objID = (string)parameters[0];
            string attributeName= (string)parameters[1];
            string[] colnames = (string[])parameters[2];

            // The id is wrapped in square brackets to form the query, so id 42 becomes "[42]".
            // Criteria, sort and options are passed empty.
            SELVANO.SELVANOSuite.SELVANOWebServices.ResultSet rs = context.getWebServicesClient().queryObjects("[" + objID + "]", "", "", attributeName, "");

            DataSet ds = new DataSet(colnames);

            // If any level of the result is missing, the dataset keeps its columns but has no
            // rows.
            if(rs != null && rs.ChildElements!=null && rs.ChildElements.Length>0 && rs.ChildElements[0].ChildElements!= null
                && rs.ChildElements[0].ChildElements.Length >0
                && rs.ChildElements[0].ChildElements[0].ChildElements != null)
            {
                for (int i = 0; i < rs.ChildElements[0].ChildElements[0].ChildElements.Length; i++)
                {
                    // The key map is rebuilt for each item, so values never carry over between
                    // rows.
                    Dictionary<string, string> selements = new Dictionary<string, string>();
                    SELVANO.SELVANOSuite.SELVANOWebServices.Element item = (SELVANO.SELVANOSuite.SELVANOWebServices.Element)rs.ChildElements[0].ChildElements[0].ChildElements[i];
                    for (int j = 0; item.Attributes != null 
                        && j < item.Attributes.Length; j++)
                    {
                        string elem = item.Attributes[j].Name.ToLower();
                        // Values are lowercased too, so the original case is lost in the output.
                        string value = item.Attributes[j].Value.ToLower();
                        // Dictionary.Add throws on a repeated key, such as two attributes whose
                        // names match once lowercased.
                        selements.Add(elem, value);
                    }
                    if (rs.ChildElements[0].ChildElements[0].ChildElements[i].ChildElements != null)
                        for (int j = 0; j < rs.ChildElements[0].ChildElements[0].ChildElements[i].ChildElements.Length; j++)
                        {
                            SELVANO.SELVANOSuite.SELVANOWebServices.Element subitem = (SELVANO.SELVANOSuite.SELVANOWebServices.Element)rs.ChildElements[0].ChildElements[0].ChildElements[i].ChildElements[j];
                            for (int k = 0; subitem.Attributes != null 
                                && k < subitem.Attributes.Length; k++)
                            {
                                // A child element Owner with attribute Id and value X1 gives key
                                // "owner_id" with value "x1". Two children with the same name and
                                // attribute would collide and throw.
                                string elem = subitem.Name.ToLower() +
                                    "_" + subitem.Attributes[k].Name.ToLower();
                                string value = subitem.Attributes[k].Value.ToLower();
                                selements.Add(elem, value);
                            }
                        }

                    object[] row = new object[colnames.Length];
                    for(int j=0;j<colnames.Length;j++)
                    {
                        // Lookup is case-sensitive against lowercased keys, so a column named
                        // "Owner_Id" always gets null while "owner_id" is found.
                        if(selements.ContainsKey(colnames[j]))
                            row[j] = selements[colnames[j]];
                        else
                            row[j] = null;
                    }
                    ds.addRow(row);
                }

            }

            return ds;

        }
    }
}
