/*
 * Runs a configurable search described by an XDocument and returns a deduplicated array of object
 * ids. Each search:scopepart under the root is handled in turn. It fetches rows through the
 * engine's From function, using a criteria string built from the XML criteria tree. It then
 * filters those rows through Where, using an expression built from the same tree in engine syntax.
 * Finally it merges the id column, optionally mapped through a transformation path, into a running
 * array by union or intersection. The namespace manager built in the constructor is shared by
 * every XPath call in the class.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Linq;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class executesearch : ExpressionFunctionBase
    {
        /// <summary>
        /// Elements of the input document must be in this namespace, because every XPath below uses
        /// the "search" prefix bound to it.
        /// </summary>
        public const string SEARCH_CONFIGURATION_NAMESPACE = "http://www.vendor.example/ExpressionSuite/ExecuteSearch";

        /// <summary>
        /// Created once per instance in the constructor; XPath calls resolve "search:" only through
        /// it.
        /// </summary>
        XmlNamespaceManager namespaceManager = null;

        public executesearch(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 1, new string[] { "xdocument" }, false)
        {
            namespaceManager = new XmlNamespaceManager(new NameTable());
            namespaceManager.AddNamespace("search", SEARCH_CONFIGURATION_NAMESPACE);
        }

        public override object evaluate()
        {
            // A null document returns an empty array before Root is touched.
            XDocument doc = (XDocument)parameters[0];

            if (doc == null)
                return new string[] { };

            // A missing attribute becomes "" through getAttributeValue, which selects union
            // further down.
            string scopecombining = getAttributeValue(doc.Root.Attribute("scopecombining"));

            // Only scopepart children of a root executesearch element count; with none, the loop
            // is skipped and the result is ArrayUnique of an empty array.
            XElement[] scopes = doc.XPathSelectElements("/search:executesearch/search:scopepart", namespaceManager).ToArray();

            // Root-level criteria act as the fallback for any scope that has no criteria of its
            // own.
            XElement rootCriteria = doc.XPathSelectElement("/search:executesearch/search:criteria", namespaceManager);

            // Running id result; starting empty means the first scope's union simply yields its
            // own ids.
            object[] combinedObjects = new string[] { };

            for (int i = 0; i < scopes.Length; i++)
            {
                // Declared attribute names are lowercased and used twice: as the fields searched
                // by text criteria without an attribute, and as requested result columns. A
                // search:attribute with no name attribute makes Value throw.
                XElement[] attributes = scopes[i].XPathSelectElements("search:attribute", namespaceManager).ToArray();
                List<string> attributeColumnNames = new List<string>();
                List<string> resultColumnNames = new List<string>();
                for (int j = 0; j < attributes.Length; j++)
                {
                    attributeColumnNames.Add(attributes[j].Attribute("name").Value.ToLower());
                    resultColumnNames.Add(attributes[j].Attribute("name").Value.ToLower());
                }
                // "id" is always requested because the merge step below reads the dataset's id
                // column.
                if (!resultColumnNames.Contains("id"))
                    resultColumnNames.Add("id");

                // Snapshot taken before criteria attributes are appended, so attribute-less text
                // criteria search only the declared attributes.
                string[] searchAttributes = attributeColumnNames.ToArray();

                // The scope's own criteria win, the root criteria are used otherwise, and having
                // neither is an error.
                XElement partCriteria = scopes[i].XPathSelectElement("search:criteria", namespaceManager);
                if (partCriteria == null)
                    partCriteria = rootCriteria;
                if (partCriteria == null)
                    throw new Exception("Search criteria was not found in ExecuteSearch function");
                string wsCriteria = getWebServiceSearchCriteria(partCriteria, searchAttributes);

                //Add attributes that are used in criteria to query attributes also
                foreach (string wsAttr in getWsAttributesUsedInCriteria(partCriteria))
                    resultColumnNames.Add(wsAttr);
                
                 // Each key fills the bracketed placeholder of the same name in the engine
                 // expression. The query attribute is required; options defaults to "".
                 Dictionary<string, object> arguments = new Dictionary<string, object>();
                 arguments.Add("query", scopes[i].Attribute("query").Value);
                 arguments.Add("criteria", wsCriteria);
                 arguments.Add("options", scopes[i].Attribute("options") == null ? "" : scopes[i].Attribute("options").Value);
                 // Distinct drops repeats from the id column and criteria attributes; e.g.
                 // declared "name" plus a criteria on "name" gives "name,id".
                 arguments.Add("attributes", string.Join(",", resultColumnNames.Distinct().ToArray()));
                DataSet searchResult = (DataSet)context.getExpressionEngine().evaluateExpressionAsObject("From([query], [criteria], '', [attributes], [options])", arguments);
                
                // Second pass over the fetched rows: the same criteria tree rendered in engine
                // syntax, so the Where filter applies checks such as "begin" exactly.
                string expressionEngineCriteria = getExpressionEngineSearchCriteria(partCriteria, searchAttributes);
                arguments = new Dictionary<string, object>();
                arguments.Add("dataset", searchResult);
                arguments.Add("expression", expressionEngineCriteria);
                searchResult = (DataSet)context.getExpressionEngine().evaluateExpressionAsObject("Where([dataset], [expression])", arguments);

                string transformation = scopes[i].Attribute("transformation") == null ? "" : scopes[i].Attribute("transformation").Value;
                arguments = new Dictionary<string, object>();
                arguments.Add("combinedObjects", combinedObjects);
                arguments.Add("dataset", searchResult);
                string operationFunction = "";
                // The first scope always unions into the empty start array. Later scopes intersect
                // whenever scopecombining is non-empty and not exactly "or"; e.g. "and", but also
                // "OR" or any other value.
                if (i == 0 || string.IsNullOrEmpty(scopecombining) || scopecombining == "or")
                {
                    operationFunction = "ArrayUnion";
                }
                else
                {
                    operationFunction = "ArrayIntersect";
                }
                if (string.IsNullOrEmpty(transformation))
                {
                    // Without a transformation, the ids of the filtered rows are merged directly.
                    combinedObjects = (object[])context.getExpressionEngine().evaluateExpressionAsObject(operationFunction + "([combinedObjects], DatasetColumnToArray([dataset], 'id'))", arguments);
                }
                else
                {
                    // With a transformation, the ids are joined by commas into a bracketed list
                    // followed by "." and the transformation text, e.g. ids 5 and 7 with
                    // transformation T give "[5,7].T". That path is queried for its "id" values,
                    // and those are merged instead.
                    combinedObjects = (object[])context.getExpressionEngine().evaluateExpressionAsObject(operationFunction + "([combinedObjects], QueryObjects('[' + Concatenate(DatasetColumnToArray([dataset], 'id'), ',') + ']." + transformation + "', '', '', 'id', ''))", arguments);
                }
            }

            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("combinedObjects", combinedObjects);
            // The final array passes through ArrayUnique, so each id appears once in the result.
            return (object[])context.getExpressionEngine().evaluateExpressionAsObject("ArrayUnique([combinedObjects])", dict);
        }

        /// <summary>
        /// Recursively renders a criteria element into the web-service query syntax (upper-case
        /// AND/OR/NOT, find and lower). Children are rendered before the node's own type is
        /// checked, so errors in deeper nodes surface first.
        /// </summary>
        private string getWebServiceSearchCriteria(XElement criteria, string[] searchAttributes)
        {
            XElement[] subcriterias = criteria.XPathSelectElements("search:criteria", namespaceManager).ToArray();
            List<string> parts = new List<string>();
            for (int j = 0; j < subcriterias.Length; j++)
            {
                parts.Add(getWebServiceSearchCriteria(subcriterias[j], searchAttributes));
            }

            // The type attribute is required (Value on a missing attribute throws), and matching
            // is case-sensitive, so "AND" is an unknown type.
            string criteriaType = criteria.Attribute("type").Value;

            if (criteriaType == "text")
            {
                if (parts.Count != 0)
                    throw new Exception("\"text\" type of criteria contains subcriterias in ExecuteSearch function");

                string searchtext = getAttributeValue(criteria.Attribute("searchtext"));
                string attribute = getAttributeValue(criteria.Attribute("attribute"));
                string comparisontype = getAttributeValue(criteria.Attribute("comparisontype"));
                string matchcase = getAttributeValue(criteria.Attribute("matchcase"));
                // With no attribute, the text is searched across every declared scope attribute
                // joined with OR; with no declared attributes this yields "()".
                if (string.IsNullOrEmpty(attribute))
                {
                    string[] orParts = new string[searchAttributes.Length];
                    for (int j = 0; j < searchAttributes.Length; j++)
                    {
                        orParts[j] = getWebServiceSearchCriteriaPart(matchcase, comparisontype, searchtext, searchAttributes[j]);
                    }

                    // E.g. attributes name and description, text abc, contain, not matching case:
                    // (find(lower("abc"), lower(name)) OR find(lower("abc"), lower(description))).
                    return "(" + string.Join(" OR ", orParts) + ")";
                }
                else
                {
                    return getWebServiceSearchCriteriaPart(matchcase, comparisontype, searchtext, attribute);
                }
            }
            else if (new string[] { "and", "or" }.Contains(criteriaType))
            {
                // Children are joined with the upper-cased operator, e.g. "(A AND B)"; an and/or
                // node with no children yields "()".
                return "(" + string.Join(" " + criteriaType.ToUpper() + " ", parts) + ")";
            }
            else if (criteriaType == "not")
            {
                // A not node must wrap exactly one child criteria.
                if (parts.Count != 1)
                    throw new Exception("\"not\" type of criteria contains " + parts.Count + " subcriterias (only one is allowed) in ExecuteSearch function");
                return "NOT " + parts[0];
            }
            else
            {
                throw new Exception("Unknown criteria type \"" + criteriaType + "\" in ExecuteSearch function");
            }
        }

        /// <summary>
        /// Builds one comparison for the web-service syntax. Backslashes are escaped before quotes,
        /// otherwise the backslashes added for quotes would be doubled; e.g. a"b becomes a\"b.
        /// </summary>
        private string getWebServiceSearchCriteriaPart(string matchcase, string comparisontype, string searchtext, string attribute)
        {
            searchtext = searchtext.Replace("\\", "\\\\").Replace("\"", "\\\"");
            // Only the exact string "true" is case-sensitive; absent, "True" or anything else
            // falls to the lowered form.
            if (matchcase == "true")
            {
                // "begin" is sent as the same find as "contain" here; the start-of-value check
                // happens in the Where pass through IndexOf(...)=0.
                if (comparisontype == "contain" || comparisontype == "begin")
                    return "find(\"" + searchtext + "\", " + attribute + ")";
                else if (comparisontype == "is")
                    return attribute + "=\"" + searchtext + "\"";
                // An unknown or missing comparisontype throws.
                throw new Exception("Comparison type \"" + comparisontype + "\" is unknown in ExecuteSearch function");
            }
            else
            {
                if (comparisontype == "contain" || comparisontype == "begin")
                    return "find(lower(\"" + searchtext + "\"), lower(" + attribute + "))";
                else if (comparisontype == "is")
                    return "lower(" + attribute + ")=lower(\"" + searchtext + "\")";
                throw new Exception("Comparison type \"" + comparisontype + "\" is unknown in ExecuteSearch function");
            }
        }

        /// <summary>
        /// Mirrors getWebServiceSearchCriteria in the engine's Where syntax: lower-case and/or/not,
        /// bracketed column names and single-quoted literals. Both builders must accept the same
        /// tree shapes.
        /// </summary>
        private string getExpressionEngineSearchCriteria(XElement criteria, string[] searchAttributes)
        {
            XElement[] subcriterias = criteria.XPathSelectElements("search:criteria", namespaceManager).ToArray();
            List<string> parts = new List<string>();
            for (int j = 0; j < subcriterias.Length; j++)
            {
                parts.Add(getExpressionEngineSearchCriteria(subcriterias[j], searchAttributes));
            }

            string criteriaType = criteria.Attribute("type").Value;

            if (criteriaType == "text")
            {
                if (parts.Count != 0)
                    throw new Exception("\"text\" type of criteria contains subcriterias in ExecuteSearch function");

                string searchtext = getAttributeValue(criteria.Attribute("searchtext"));
                string attribute = getAttributeValue(criteria.Attribute("attribute"));
                string comparisontype = getAttributeValue(criteria.Attribute("comparisontype"));
                string matchcase = getAttributeValue(criteria.Attribute("matchcase"));
                if (string.IsNullOrEmpty(attribute))
                {
                    string[] orParts = new string[searchAttributes.Length];
                    for (int j = 0; j < searchAttributes.Length; j++)
                    {
                        orParts[j] = getExpressionEngineSearchCriteriaPart(matchcase, comparisontype, searchtext, searchAttributes[j]);
                    }

                    return "(" + string.Join(" or ", orParts) + ")";
                }
                else
                {
                    return getExpressionEngineSearchCriteriaPart(matchcase, comparisontype, searchtext, attribute);
                }
            }
            else if (new string[] { "and", "or" }.Contains(criteriaType))
            {
                return "(" + string.Join(" " + criteriaType + " ", parts) + ")";
            }
            else if (criteriaType == "not")
            {
                if (parts.Count != 1)
                    throw new Exception("\"not\" type of criteria contains " + parts.Count + " subcriterias (only one is allowed) in ExecuteSearch function");
                return "not " + parts[0];
            }
            else
            {
                throw new Exception("Unknown criteria type \"" + criteriaType + "\" in ExecuteSearch function");
            }
        }

        private string getExpressionEngineSearchCriteriaPart(string matchcase, string comparisontype, string searchtext, string attribute)
        {
            // Escapes backslash first, then single quote, for a single-quoted engine literal; e.g.
            // O'Brien becomes O\'Brien.
            searchtext = searchtext.Replace("\\", "\\\\").Replace("'", "\\'");
            if (matchcase == "true")
            {
                // Case-sensitive forms: Contains for contain, equality for is, and IndexOf equal
                // to 0 for begin.
                if (comparisontype == "contain")
                    return "Contains([" + attribute + "],'" + searchtext + "')";
                else if (comparisontype == "is")
                    return "[" + attribute + "]='" + searchtext + "'";
                else if (comparisontype == "begin")
                    return "IndexOf([" + attribute + "],'" + searchtext + "')=0";
                throw new Exception("Comparison type \"" + comparisontype + "\" is unknown in ExecuteSearch function");
            }
            else
            {
                // The search text is lowered in C# and the column through ToLower in the engine,
                // e.g. "Abc" with contain gives Contains(ToLower([name]), 'abc').
                if (comparisontype == "contain")
                    return "Contains(ToLower([" + attribute + "]), '" + searchtext.ToLower() + "')";
                else if (comparisontype == "is")
                    return "ToLower([" + attribute + "])='" + searchtext.ToLower() + "'";
                else if (comparisontype == "begin")
                    return "IndexOf(ToLower([" + attribute + "]),'" + searchtext.ToLower() + "')=0";
                throw new Exception("Comparison type \"" + comparisontype + "\" is unknown in ExecuteSearch function");
            }
        }

        /// <summary>
        /// Collects every attribute named anywhere in the criteria tree, node before children,
        /// unchanged in case and with repeats kept. The caller adds them to the requested columns,
        /// which are then passed through Distinct.
        /// </summary>
        private List<string> getWsAttributesUsedInCriteria(XElement criteria)
        {
            List<string> ret = new List<string>();

            String attribute = getAttributeValue(criteria.Attribute("attribute"));
            if (!string.IsNullOrEmpty(attribute))
                ret.Add(attribute);

            XElement[] subcriterias = criteria.XPathSelectElements("search:criteria", namespaceManager).ToArray();
            for (int j = 0; j < subcriterias.Length; j++)
            {
                List<string> subAttributes = getWsAttributesUsedInCriteria(subcriterias[j]);
                foreach (string attr in subAttributes)
                    ret.Add(attr);
            }

            return ret;
        }

        /// <summary>
        /// Maps a missing attribute to "", so optional attributes compare as empty strings.
        /// </summary>
        private string getAttributeValue(XAttribute attribute)
        {
            if (attribute == null)
                return "";
            return attribute.Value;
        }
    }
}
