/*
 * Implements a group of expression-language functions, each a class whose constructor hands a
 * count and a list of argument types to ExpressionFunctionBase and whose evaluate reads the
 * already evaluated values from parameters. They cover null-or-empty fallback, conversion to
 * double, whole number and string with optional defaults, building and reading DataSets with
 * 1-based row numbers, runtime type names and the current user. Several of them run expressions
 * through the context's expression engine with a variable map. diagrampath walks parent relations
 * through the web services client recursively, and executerecursion drives a user-supplied
 * recursion expression and return expression through the engine, combining results from the leaves
 * upward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Globalization;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.SELVANOWebServices;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /// <summary>
    /// Returns the first argument that is neither null nor an empty string; a non-string value such
    /// as 0 or false counts as present. When none qualifies, the last argument is returned as it
    /// is, so coalesce(null, "") yields "" and coalesce("", null) yields null.
    /// </summary>
    public class coalesce : ExpressionFunctionBase
    {
        
        public coalesce(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, new string[] { "object", "object" }, false)
		{
		
		}
		
		public override object evaluate()
		{
			 for(int i = 0;i<parameters.Length;i++)
             {
                 if ((!(parameters[i] is string) && parameters[i] != null) || (parameters[i] is string && !string.IsNullOrEmpty((string)parameters[i])))
                 {
                     return parameters[i];
                 }
             } 
             return parameters[parameters.Length-1];
		}
    }

    public class converttodouble : ExpressionFunctionBase
    {

        public converttodouble(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, new string[] { "object", "double" }, false)
        {

        }

        public override object evaluate()
        {
            object value = parameters[0];
            double defaultValue = 0;
            if(parameters.Length > 1 && parameters[1] != null)
            {
                // The unboxing cast requires the optional default to arrive as a double, and it
                // runs before the conversion is attempted.
                defaultValue = (double)parameters[1];
            }
            try
            {
                return Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                // Only an explicit non-null default replaces the error; without one, the failure
                // is reported with the offending value in the message.
                if(parameters.Length > 1 && parameters[1] != null)
                {
                    return defaultValue;
                }
                throw new Exception("Error in converting \"" + value + "\" to double");
            }
        }
    }

    /// <summary>
    /// Converts a value to a whole number. A successful conversion returns a 64-bit long while the
    /// fallback returns an int, so callers may receive either type. Convert.ToInt64 rounds doubles
    /// to the nearest even integer on ties (2.5 gives 2, 3.5 gives 4), while the string "3.5" fails
    /// to parse and takes the default path.
    /// </summary>
    public class converttoint : ExpressionFunctionBase
    {

        public converttoint(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, new string[] { "object", "int" }, false)
        {

        }

        public override object evaluate()
        {
            object value = parameters[0];
            int defaultValue = 0;
            if (parameters.Length > 1 && parameters[1] != null)
            {
                defaultValue = (int)parameters[1];
            }
            try
            {
                return Convert.ToInt64(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                if (parameters.Length > 1 && parameters[1] != null)
                {
                    return defaultValue;
                }
                throw new Exception("Error in converting \"" + value + "\" to integer");
            }
        }
    }

    /// <summary>
    /// Formats a value as text through the shared context helper, using the optional date format
    /// (DEFAULT_DATEFORMAT when absent) and an optional fallback string.
    /// </summary>
    public class converttostring : ExpressionFunctionBase
    {

        public converttostring(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, new string[] { "object", "string", "string" }, false)
        {

        }

        public override object evaluate()
        {
            object value = parameters[0];
            string dateFormat = SELVANOWebServicesExtensionsContext.DEFAULT_DATEFORMAT;
            if (parameters.Length > 1 && parameters[1] != null)
            {
                dateFormat = (string)parameters[1];
            }
            string defaultValue = "";
            if (parameters.Length > 2 && parameters[2] != null)
            {
                defaultValue = (string)parameters[2];
            }
            try
            {
                return SELVANOWebServicesExtensionsContext.convertObjectToString(value, dateFormat);
            }
            catch (Exception e)
            {
                // A failure returns the default value when one is given.
                if (parameters.Length > 2 && parameters[2] != null)
                {
                    return defaultValue;
                }
                throw new Exception("Error in converting \"" + value + "\" to string");
            }
        }
    }

    /// <summary>
    /// Creates an empty DataSet whose columns are the given names in order; a null or empty name
    /// list yields null instead of a set without columns.
    /// </summary>
    public class createdataset : ExpressionFunctionBase
    {

        public createdataset(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, new string[] { "string[]" }, false)
        {

        }

        public override object evaluate()
        {
            string[] names = (string[])parameters[0];
            if (names == null || names.Length == 0) return null;
            return new DataSet(names);
        }
    }

    /// <summary>
    /// Looks up one attribute of the current user, reading id when the argument is missing or
    /// empty.
    /// </summary>
    public class currentuser : ExpressionFunctionBase
    {
        public currentuser(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 0, new string[] { "string" }, false)
        {

        }

        public override object evaluate()
        {
            string attribute = "id";
            if (parameters.Length > 0 && !string.IsNullOrEmpty((string)parameters[0]))
            {
                attribute = (string)parameters[0];
            }

            Dictionary<string, object> args = new Dictionary<string, object>();
            // The attribute name goes into the variable map under the key attribute, which the
            // query text reads as [attribute] instead of splicing the name into the string.
            args.Add("attribute", attribute);
            return context.getExpressionEngine().evaluateExpressionAsString("QueryObjectsFirstAttribute('[UM].currentuser', '', '', [attribute], '')", args);
        }
    }

    /// <summary>
    /// Reads one cell by column name and 1-based row number; a null set yields null.
    /// </summary>
    public class datasetcell : ExpressionFunctionBase
    {
        public datasetcell(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, new string[] { "DataSet", "String", "Int" }, false)
        {

        }

        public override object evaluate()
        {
            DataSet set = (DataSet)parameters[0];
            string columnName = (string)parameters[1];
            if (set == null) return null;
            if (string.IsNullOrEmpty(columnName)) throw new Exception("Column name must not be empty in DataSetCell");
            int columnIndex = set.getColumnNumber(columnName);
            if (columnIndex == -1) throw new Exception("Column \"" + columnName + "\" not found.");
            int rowIndex = (int)parameters[2];
            // Row numbers are 1-based: row 1 reads index 0, and on a 3-row set row 4 fails the
            // bounds check, with the 1-based number restored in the message.
            if (rowIndex < 1) throw new Exception("Row number is not valid in DataSetCell");
            rowIndex--;
            if (rowIndex >= set.rowsCount()) throw new Exception("Row index \"" + (rowIndex + 1) + "\" doesn't exist. (number of rows " + set.rowsCount() + ")");
            return set.getCell(columnIndex, rowIndex);
        }
    }

    /// <summary>
    /// Returns every cell of one 1-based row as an object array in column order; a null set yields
    /// null.
    /// </summary>
    public class datasetrowtoarray : ExpressionFunctionBase
    {
        public datasetrowtoarray(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, new string[] { "DataSet", "Int" }, false)
        {

        }

        public override object evaluate()
        {
            DataSet set = (DataSet)parameters[0];
            if (set == null) return null;

            int rowIndex = (int)parameters[1];
            if (rowIndex < 1) throw new Exception("Row number must be a positive number in DataSetRowToArray");
            List<object> array = new List<object>();
            // Converts the 1-based number to the 0-based index that getCell uses.
            rowIndex--;
            for (int i = 0; i < set.columnsCount(); i++)
            {
                array.Add(set.getCell(i, rowIndex));
            }
            return array.ToArray();
        }
    }

    /// <summary>
    /// Returns the row count, or -1 for a null set, so callers can tell a missing DataSet from an
    /// empty one (0).
    /// </summary>
    public class datasetsize : ExpressionFunctionBase
    {
        public datasetsize(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, new string[] { "DataSet" }, false)
        {

        }

        public override object evaluate()
        {
            DataSet set = (DataSet)parameters[0];
            if (set == null) return -1;
            return set.rowsCount();
        }
    }

    /// <summary>
    /// Collects one column's values from top to bottom into an object array; a null set yields null
    /// and an empty set an empty array.
    /// </summary>
    public class datasetcolumntoarray : ExpressionFunctionBase
    {
        public datasetcolumntoarray(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, new string[] { "DataSet", "String" }, false)
        {

        }

        public override object evaluate()
        {
            DataSet set = (DataSet)parameters[0];
            if (set == null) return null;

            string columnName = (string)parameters[1];
            if (string.IsNullOrEmpty(columnName)) throw new Exception("Column name must not be empty in DataSetColumnToArray");
            int colIndex = set.getColumnNumber(columnName);
            if (colIndex == -1) throw new Exception("Column \"" + columnName + "\" not found.");
            List<object> array = new List<object>();
            for (int i = 0; i < set.rowsCount(); i++)
            {
                array.Add(set.getCell(colIndex, i));
            }
            return array.ToArray();
        }
    }

    /// <summary>
    /// Returns the short name of the runtime type, such as String, or Int64 for a successful
    /// converttoint result; null yields the empty string.
    /// </summary>
    public class datatype : ExpressionFunctionBase
    {
        public datatype(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, new string[] { "Object" }, false)
        {

        }

        public override object evaluate()
        {
            object value = parameters[0];
            if (value == null) return "";
            return value.GetType().Name;
        }
    }

    /// <summary>
    /// Builds every ancestor path of a node as strings of attribute values joined by the separator,
    /// farthest ancestor first, and returns them sorted.
    /// </summary>
    public class diagrampath : ExpressionFunctionBase
    {
        public diagrampath(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 4, new string[] { "string", "string", "string", "string", "string" }, false)
        {

        }

        public override object evaluate()
        {
            string nodeId = (string)parameters[0];
            // A missing node id gives an empty array, and so does a node without parents.
            if (string.IsNullOrEmpty(nodeId)) return new List<string>().ToArray();
            string attributeId = (string)parameters[1];
            if (string.IsNullOrEmpty(attributeId)) throw new Exception("Attribute cannot be empty in DiagramPath");
            string parentRelation = (string)parameters[2];
            if (string.IsNullOrEmpty(parentRelation)) throw new Exception("Parent relation cannot be empty in DiagramPath");
            string separator = (string)parameters[3];
            if (separator == null) separator = "";
            string options = (string)parameters[4];
            if (options == null) options = "";

            List<string> paths = processDiagramPathStep(nodeId, parentRelation, attributeId, separator, options);
            // Sorting with the default string order makes the result independent of the order in
            // which the web service returns parents.
            paths.Sort();
            return paths.ToArray();
        }

        /// <summary>
        /// Queries the parents of objectId through parentRelation, excluding objects of type Model.
        /// For each parent it recurses first to learn that parent's own ancestor paths, then
        /// appends the parent's attribute value to each of them. The starting node's own value is
        /// never included: for N whose parent P has parent G, the call for G finds nothing, P's
        /// call returns ["g"], and N's call returns ["g" + separator + "p"]. A parent that itself
        /// has two parents yields two paths.
        /// </summary>
        private List<string> processDiagramPathStep(string objectId, string parentRelation, string attribute, string separator, string options)
        {
            List<string> paths = new List<string>();
            ResultSet parents = context.getWebServicesClient().queryObjects("[" + objectId + "]." + parentRelation, "typename<>\"Model\"", "id", attribute, options);
            if (parents == null || parents.ChildElements == null || parents.ChildElements.Length == 0) return paths;
            for (int i = 0; i < parents.ChildElements.Length; i++)
            {
                string id = ((ResultObject)parents.ChildElements[i]).Id;
                List<string> parentPaths = processDiagramPathStep(id, parentRelation, attribute, separator, options);
                string value = "";
                // The requested attribute comes back as the first child value element; a parent
                // without it contributes an empty segment.
                if (((ResultObject)parents.ChildElements[i]).ChildElements != null && ((ResultObject)parents.ChildElements[i]).ChildElements.Length > 0)
                {
                    value = ((ValueElement)((ResultObject)parents.ChildElements[i]).ChildElements[0]).Value;
                }
                if (parentPaths.Count == 0)
                {
                    paths.Add(value);
                }
                else
                {
                    for (int pp = 0; pp < parentPaths.Count; pp++)
                    {
                        paths.Add(parentPaths[pp] + separator + value);
                    }
                }
            }
            return paths;
        }
    }

    /// <summary>
    /// Tests whether text ends with suffix using the current culture's comparison; a null on either
    /// side gives false instead of an error.
    /// </summary>
    public class endswith : ExpressionFunctionBase
    {
        public endswith(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, new string[] { "string", "string" }, false)
        {

        }

        public override object evaluate()
        {
            string text = (string)parameters[0];
            if (text == null) return false;
            string suffix = (string)parameters[1];
            if (suffix == null) return false;
            return text.EndsWith(suffix);
        }
    }

    /// <summary>
    /// Evaluates a string as an expression, giving it a copy of the caller's context arguments as
    /// variables so the text can read the same variables; a null or empty expression is returned
    /// unchanged.
    /// </summary>
    public class eval : ExpressionFunctionBase
    {
        public eval(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, new string[] { "string" }, false)
        {

        }

        public override object evaluate()
        {
            string expression = (string)parameters[0];
            if (string.IsNullOrEmpty(expression)) return expression;

            Dictionary<string, object> args = new Dictionary<string, object>();
            foreach (string key in contextArguments.Keys)
            {
                args[key] = contextArguments[key];
            }
            object value = null;
            try
            {
                value = context.getExpressionEngine().evaluateExpressionAsObject(expression, args);
            }
            catch (Exception e)
            {
                // Wraps engine errors with the expression text and keeps the original error as the
                // inner exception.
                throw new Exception("Error in function Eval when evaluating expression: " + expression, e);
            }
            return value;
        }
    }

    /// <summary>
    /// Runs a user-defined depth-first recursion: recursionExpression produces the next items from
    /// the current one, and returnExpression combines a step's item with its children's results
    /// into that step's result.
    /// </summary>
    public class executerecursion : ExpressionFunctionBase
    {
        /// <summary>
        /// Every item visited during this evaluation, at any depth; it is consulted only when
        /// excludeTraversed is set.
        /// </summary>
        private List<object> traversedItems = new List<object>();
        string returnExpression = null;
        string recursionExpression = null;
        bool excludeTraversed = false;

        public executerecursion(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 4, new string[] { "string", "string", "object", "boolean" }, false)
        {

        }

        public override object evaluate()
        {
            returnExpression = (string)parameters[0];
            recursionExpression = (string)parameters[1];
            object initialValue = parameters[2];
            // The unboxing cast requires the fourth argument to be a boolean.
            excludeTraversed = (bool)parameters[3];
            return executeRecursionStep(initialValue);
        }

        /// <summary>
        /// Each call exposes its item as currentrecursionstep, recurses into each item returned for
        /// it, then evaluates returnExpression with recursionresult holding the children's results
        /// in order. Example: start X yields [A, B], A yields [B] and B yields []. With
        /// excludeTraversed, B is marked while A is handled, so X's recursionresult has one entry
        /// and B is evaluated once; without it, B is evaluated twice and X gets two entries.
        /// </summary>
        private object executeRecursionStep(object initialValue)
        {
            List<object> result = new List<Object>();

            //get next set
            Dictionary<string, object> args = new Dictionary<string, object>();
            foreach (string key in contextArguments.Keys)
            {
                args[key] = contextArguments[key];
            }
            args["currentrecursionstep"] = initialValue;
            // The recursion expression must evaluate to an object array; an empty array makes this
            // step a leaf whose recursionresult is empty.
            object[] nextset = (object[])context.getExpressionEngine().evaluateExpressionAsObject(recursionExpression, args);

            //traverse all items in the next set
            for (int i = 0; i < nextset.Length; i++)
            {
                // Contains compares with Equals, so separate boxed values with equal content count
                // as already traversed.
                if (excludeTraversed && traversedItems.Contains(nextset[i])) continue;
                traversedItems.Add(nextset[i]);
                result.Add(executeRecursionStep(nextset[i]));
            }

            //resolve the final value
            args = new Dictionary<string, object>();
            foreach (string key in contextArguments.Keys)
            {
                args[key] = contextArguments[key];
            }
            // The step's own item is set again alongside the children's results so
            // returnExpression can combine both.
            args["recursionresult"] = result.ToArray();
            args["currentrecursionstep"] = initialValue;
            return context.getExpressionEngine().evaluateExpressionAsObject(returnExpression, args);
        }
    }
}
