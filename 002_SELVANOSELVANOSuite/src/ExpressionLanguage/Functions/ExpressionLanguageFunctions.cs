/*
 * Implements the built-in functions of the expression language, one class per function, each
 * deriving from ExpressionFunctionBase and reading its inputs from the parameters array. Most
 * functions work purely on arrays and strings. average, loop, transform and subattributesasarray
 * call back into the expression engine held by the context, building a fresh argument dictionary
 * for every evaluation so that one expression string can run once per element. The http functions
 * fetch data over HTTP, and the qpr functions, queryobjects and subattributesasarray go through
 * the context's web services client. httpfiledata, httpfilemediatype and arrayexcept read their
 * parameters in the constructor instead of in evaluate.
 */
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.SELVANOWebServices;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.IO;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class arraysize : ExpressionFunctionBase
    {
        public arraysize(IFunctionArguments args, IContextManager context, IDictionary<String, Object> contextArguments)
            : base(args, context, contextArguments, 1, new String[] { "object[]" }, false)
        {

        }

        public override Object evaluate()
        {
            var inputArray = (Object[])parameters[0];
            // A null array yields -1 rather than 0, so a caller can tell a missing array from an
            // empty one.
            return inputArray != null ? inputArray.Length : -1;
        }
    }

    public class average : ExpressionFunctionBase
    {

        private IFunctionArguments arguments;

        public average(IFunctionArguments arguments, IContextManager context, IDictionary<String, Object> contextArguments)
            : base(arguments, context, contextArguments, 1, new String[] { "object[]" }, false)
        {
            this.arguments = arguments;
        }

        public override Object evaluate()
        {
            var inputArray = (Object[])parameters[0];

            // Null or empty input returns null, which also keeps the division below from dividing
            // by a zero length.
            if (inputArray == null || inputArray.Length == 0)
            {
                return null;
            }

            var queryArguments = new Dictionary<String, Object>();
            // The whole array is bound to the name value, and the sum is delegated to the engine
            // by evaluating sum([value]). The result is cast to double, so that expression must
            // produce a boxed double. The divisor is the full array length: for example, a sum of
            // 6.0 over 3 items returns 2.0.
            queryArguments.Add("value", parameters[0]);

            var sum = (double)context.getExpressionEngine().evaluateExpressionAsObject(@"sum([value])", queryArguments);
            return sum / inputArray.Length;
        }
    }

    public class concatenate : ExpressionFunctionBase
    {
        public concatenate(IFunctionArguments args, IContextManager context, IDictionary<String, Object> contextArguments)
            : base(args, context, contextArguments, 1, new String[] { "object[]", "string" }, false)
        {

        }

        public override Object evaluate()
        {
            var inputArray = (Object[])parameters[0];
            var separator = ","; //The default separator is comma, and if that doesn't suit you can change it.

            // The second argument replaces the separator only when it is given and non-null, so a
            // null separator keeps the comma.
            if(parameters.Length > 1 && parameters[1] != null)
            {
                separator = (String)parameters[1];
            }

            // Null input gives an empty string rather than null.
            if (inputArray == null)
            {
                return "";
            }
            var returnStr = "";
            for (var i = 0; i < inputArray.Length; i++)
            {
                // Each item is converted with convertObjectToString and DEFAULT_DATEFORMAT. A null
                // result becomes empty so the separators stay in place, and [a, null, b] yields
                // "a,,b".
                var item = SELVANOWebServicesExtensionsContext.convertObjectToString(inputArray[i], SELVANOWebServicesExtensionsContext.DEFAULT_DATEFORMAT);

                if (item == null)
                    item = "";

                // The separator goes only between items: [1,2,3] gives "1,2,3", and a one-item
                // array gives just that item.
                if (i == 0)
                {
                    returnStr = item;
                }
                else{
                    returnStr = returnStr + separator + item;
                }        
            }
            return returnStr;
        }
    }

    public class httpfiledata : ExpressionFunctionBase
    {
        /// <summary>
        /// Read from the first argument when the object is built. Convert.ToString with the
        /// invariant culture turns a null argument into an empty string, which evaluate then treats
        /// as "no URL".
        /// </summary>
        private String url;
        /// <summary>
        /// This optional fallback URL is tried only when the first request fails with an exception
        /// whose message contains 404.
        /// </summary>
        private String alternateUrl = null;

        public httpfiledata(IFunctionArguments args, IContextManager context, IDictionary<String, Object> contextArguments)
            : base(args, context, contextArguments, 1, new String[] { "string", "string" }, false)
        {
            url = Convert.ToString(parameters[0], CultureInfo.InvariantCulture);
            if(parameters.Length > 1)
            {
                alternateUrl = (String)parameters[1];
            }
        }

        public override Object evaluate()
        {
            // An empty URL returns null without making any request.
            if (String.IsNullOrEmpty(url))
            {
                return null;
            }

            byte[] content = null;
            try
            {
                var request = System.Net.WebRequest.Create(url);
                // Requests use CredentialCache.DefaultCredentials, the credentials of the security
                // context the process runs under.
                request.Credentials = System.Net.CredentialCache.DefaultCredentials;
                WebResponse response = null;
                try
                {
                    response = request.GetResponse();
                }catch(Exception exc)
                {
                    
                     // The fallback is chosen by searching the exception message for 404. Any
                     // other failure, or a 404 with no alternate URL, is rethrown to the outer
                     // catch.
                     if(exc.Message.Contains("404") && !String.IsNullOrEmpty(alternateUrl))
                    {
                        request = System.Net.WebRequest.Create(alternateUrl);
                        request.Credentials = System.Net.CredentialCache.DefaultCredentials;
                        response = request.GetResponse();
                    } else throw exc;
                }
                // The response, its stream and the buffer are disposed in reverse order. The whole
                // body is copied into memory and returned as one byte array.
                using (response)
                using (var stream = response.GetResponseStream())
                using (MemoryStream ms = new MemoryStream())
                {
                    stream.CopyTo(ms);
                    content = ms.ToArray();
                }

            }
            catch (Exception e)
            {
                // Failures are logged at Information level and swallowed, so the function returns
                // null instead of throwing. With a LoggerBase-derived logger at its default error
                // level, doWriteLine drops these entries.
                context.getLogger().writeLog("Getting data using http failed. Url=\"" + url + "\", " + e.Message, LogLevel.Information);
            }
            return content;
        }
    }

    public class httpfilemediatype : ExpressionFunctionBase
    {
        private String url;
        private String alternateUrl = null;

        public httpfilemediatype(IFunctionArguments args, IContextManager context, IDictionary<String, Object> contextArguments)
            : base(args, context, contextArguments, 1, new String[] { "string", "string" }, false)
        {
            url = Convert.ToString(parameters[0], CultureInfo.InvariantCulture);
            if(parameters.Length > 1)
            {
                alternateUrl = (String)parameters[1];
            }
        }

        public override Object evaluate()
        {
            // Unlike httpfiledata, an empty URL yields an empty string, and so does any failure.
            if (url == null || url == "")
                return "";

            try
            {
                var request = System.Net.WebRequest.Create(url);
                request.Credentials = System.Net.CredentialCache.DefaultCredentials;
                WebResponse response = null;
                try
                {
                    response = request.GetResponse();
                }
                catch (Exception exc)
                {
                    if (exc.Message.Contains("404") && !String.IsNullOrEmpty(alternateUrl))
                    {
                        request = System.Net.WebRequest.Create(alternateUrl);
                        request.Credentials = System.Net.CredentialCache.DefaultCredentials;
                        response = request.GetResponse();
                    }
                    else throw exc;
                }

                // Only the Content-Type of the response is read. The body stream is never read,
                // and the response is closed before the type is returned.
                var type = response.ContentType;

                response.Close();

                return type;

            }
            catch (Exception e)
            {
                context.getLogger().writeLog("Getting file data type using http failed. Url=\"" + url + "\", " + e.Message, LogLevel.Information);
            }
            // This line is reached only after a failure has been logged.
            return "";
        }
    }

    public class indexofinarray : ExpressionFunctionBase
    {
        public indexofinarray(IFunctionArguments args, IContextManager context, IDictionary<String, Object> contextArguments)
            : base(args, context, contextArguments, 2, new String[] { "object[]", "object" }, false)
        {

        }

        public override Object evaluate()
        {
            var inputArray = (Object[])parameters[0];
            
            // IndexOf compares with each element's Equals, so boxed values match by value and the
            // first match wins: 2 in [1,2,2] gives 1. A boxed int 2 and a boxed double 2.0 are
            // different types and do not match. A missing element or a null array gives -1.
            return inputArray != null ? inputArray.ToList().IndexOf(parameters[1]) : -1;
        }
    }

    public class arrayintersect : ExpressionFunctionBase
    {
        public arrayintersect(IFunctionArguments args, IContextManager context, IDictionary<String, Object> contextArguments)
            : base(args, context, contextArguments, 2, new String[] { "object[]", "object[]" }, false)
        {

        }

        public override Object evaluate()
        {
            var inputArray1 = (Object[])parameters[0];
            var inputArray2 = (Object[])parameters[1];

            // When either side is null, the other array is returned whole, so intersecting with a
            // missing array does not filter anything.
            if (inputArray1 == null)
            {
                return inputArray2;
            }
            else if (inputArray2 == null)
            {
                return inputArray1;
            }
            else
            {
                var newValuesList = new List<object>();
                // Order and duplicates follow the first array: [1,1,2] with [1,3] gives [1,1].
                // Membership uses Contains, which compares with Equals.
                for (var i = 0; i < inputArray1.Length; i++)
                {
                    if (inputArray2.Contains(inputArray1[i]))
                        newValuesList.Add(inputArray1[i]);
                }

                return newValuesList.ToArray();
            }
        }
    }

    public class itemat : ExpressionFunctionBase
    {
        public itemat(IFunctionArguments args, IContextManager context, IDictionary<String, Object> contextArguments)
            : base(args, context, contextArguments, 2, new String[] { "object[]", "int" }, false)
        {

        }

        public override Object evaluate()
        {
            var inputArray = (Object[])parameters[0];
            // The index is unboxed directly as an int, so the argument must arrive as a boxed int.
            var index = (int)parameters[1];

            // An out-of-range index returns null instead of throwing, whether it is negative or
            // past the end (for example, index 3 on a three-item array).
            if (index < 0 || inputArray == null) {
                return null;
            }

            if (inputArray.Length <= index)
            {
                return null;
            }

            return inputArray[index];
        }
    }

    public class arrayunion : ExpressionFunctionBase
    {
        public arrayunion(IFunctionArguments args, IContextManager context, IDictionary<String, Object> contextArguments)
            : base(args, context, contextArguments, 1, new String[] { "object[]", "object[]" }, false)
        {
            // One argument (an array of arrays) flattens, two arguments join; a null second array
            // still counts as given.
            parameters = parameters.Take(args.getParametersLength()).ToArray();
        }

        public override Object evaluate()
        {
            // With two arguments the arrays are concatenated and duplicates are kept: [1,2] and
            // [2,3] give [1,2,2,3]. A null side returns the other array unchanged.
            if (parameters.Length == 2)
            {
                var inputArray1 = (Object[])parameters[0];
                var inputArray2 = (Object[])parameters[1];

                if (inputArray1 == null)
                {
                    return inputArray2;
                }
                else if(inputArray2 == null)
                {
                    return inputArray1;
                }
                else
                {
                    var newValueList = inputArray1.ToList();
                    foreach (var value in inputArray2.ToList())
                    {
                        newValueList.Add(value);
                    }

                    return newValueList.ToArray();
                }
            }
            else
            {
                // With one argument, each element must itself be an Object[], because the foreach
                // cast throws for any other element type. Null and empty inner arrays are skipped,
                // so [[1],[2,3],null] flattens to [1,2,3], and a null or empty outer array gives
                // an empty array.
                var inputArray = (Object[])parameters[0];

                if (inputArray == null || inputArray.Count() == 0)
                {
                    return new List<object>().ToArray();
                }
                else
                {
                    var newValuesList = new List<object>();
                    foreach (Object[] item in inputArray)
                    {
                        if (item == null || item.Count() == 0)
                            continue;

                        foreach (var value in item)
                        {
                            newValuesList.Add(value);
                        }
                    }
                    return newValuesList.ToArray();
                }
            }
        }
    }

    public class lastindexof : ExpressionFunctionBase
    {
        public lastindexof(IFunctionArguments args, IContextManager context, IDictionary<String, Object> contextArguments)
            : base(args, context, contextArguments, 2, new String[] { "string", "string", "int" }, false)
        {

        }

        public override Object evaluate()
        {
            var str = (String)parameters[0];
            if (str == null)
            {
                return -1;
            }

            var search = (String)parameters[1];
            if (search == null)
            {
                return -1;
            }

            // The value int.MinValue marks that no start index was given.
            var startIndex = int.MinValue;
            if (parameters.Length > 2 && parameters[2] != null)
            {
                startIndex = (int)parameters[2];
                // A negative start index is rejected with an exception rather than clamped.
                if (startIndex < 0)
                {
                    throw new Exception("Start index must not be a negative number in LastIndexOf");
                }
            }

            // A start index past the string's end falls back to searching the whole string.
            // Otherwise LastIndexOf searches backward from startIndex, so "abcabc" with "b" and
            // start 3 gives 1. Both overloads use culture-sensitive comparison under the current
            // culture.
            if (startIndex == int.MinValue || startIndex > str.Length)
            {
                return str.LastIndexOf(search);//last pos by default
            }
            else
            {
                return str.LastIndexOf(search, startIndex);
            }
        }
    }

    public class loop : ExpressionFunctionBase
    {
        public loop(IFunctionArguments args, IContextManager context, IDictionary<String, Object> contextArguments)
            : base(args, context, contextArguments, 2, new String[] { "object[]", "string" }, false)
        {

        }

        public override Object evaluate()
        {
            var inputArray = (Object[])parameters[0];
            // A null array returns null. An empty array also returns null, because the loop never
            // runs.
            if (inputArray == null)
            {
                return null;
            }

            var expression = (String)parameters[1];

            // currentObj carries each evaluation's result into the next one as previousresult,
            // starting as null. The array is therefore folded into one value, and the result of
            // the last evaluation is returned.
            object currentObj = null;
            for (int i = 0; i < inputArray.Length; i++)
            {
                var queryArguments = new Dictionary<String, Object>();
                // The caller's arguments are copied first so the expression can still reach them.
                // index, previousresult and value are written afterwards and override any caller
                // arguments with those names.
                foreach (var item in contextArguments.Keys)
                {
                    queryArguments[item] = contextArguments[item];
                }
                queryArguments["index"] = i;
                queryArguments["previousresult"] = currentObj;
                queryArguments["value"] = inputArray[i];

                currentObj = context.getExpressionEngine().evaluateExpressionAsObject(expression, queryArguments);

            }
            return currentObj;
        }
    }

    public class qprembeddedfiledata : ExpressionFunctionBase
    {

        public qprembeddedfiledata(IFunctionArguments args, IContextManager context, IDictionary<String, Object> contextArguments)
            : base(args, context, contextArguments, 3, new String[] { "string", "string", "string" }, false)
        {

        }

        public override Object evaluate()
        {
            var objectid = (String)parameters[0];
            // A missing object id or attribute throws, while a null query is sent as an empty
            // string.
            if (String.IsNullOrEmpty(objectid))
                throw new Exception("ObjectId is null in SelvanoEmbeddedFileData");

            var attribute = (String)parameters[1];
            if (String.IsNullOrEmpty(attribute))
                throw new Exception("Attribute is null in SelvanoEmbeddedFileData");

            var query = (String)parameters[2];
            if (query == null)
                query = "";
            
            BinaryData binaryData = context.getWebServicesClient().getBinaryData(objectid, attribute, query);

            // When no data comes back, an empty byte array is returned instead of null, so callers
            // can take Length directly.
            if (binaryData == null || binaryData.Content == null)
            {
                return new byte[0];
            }

            return binaryData.Content;
        }
    }

    public class qprgraphmediatype : ExpressionFunctionBase
    {
        public qprgraphmediatype(IFunctionArguments args, IContextManager context, IDictionary<String, Object> contextArguments)
            : base(args, context, contextArguments, 2, new String[] { "string", "string" }, false)
        {

        }

        public override Object evaluate()
        {
            var objectid = (String)parameters[0];
            if (String.IsNullOrEmpty(objectid))
                throw new Exception("ObjectId is null in SelvanoGraphMediaType");

            var parameter = (String)parameters[1];
            if (parameter == null)
                parameter = "";

            // Unless the caller already set a type (the check is case-insensitive), type=png is
            // appended with a comma separator: "" becomes "type=png" and "a=1" becomes
            // "a=1,type=png".
            if (!parameter.ToLower().Contains("type="))
                parameter = parameter + (parameter != "" ? "," : "") + "type=png";

            // Only the part before the first comma is used as the object id, so "x,y" becomes "x".
            if (objectid.Contains(","))
                objectid = objectid.Substring(0, objectid.IndexOf(","));

            BinaryData binaryData = context.getWebServicesClient().getGraph(objectid, parameter);

            // A missing result gives an empty string rather than null.
            if (binaryData == null)
            {
                return "";
            }

            return binaryData.MimeType;
        }
    }

    public class qprgraphdata : ExpressionFunctionBase
    {
        public qprgraphdata(IFunctionArguments args, IContextManager context, IDictionary<String, Object> contextArguments)
            : base(args, context, contextArguments, 2, new String[] { "string", "string" }, false)
        {

        }

        public override Object evaluate()
        {
            var objectid = (String)parameters[0];
            if (String.IsNullOrEmpty(objectid))
                throw new Exception("ObjectId is null in SelvanoGraphData");

            var parameter = (String)parameters[1];
            if (parameter == null)
                parameter = "";

            // The parameter and object id are prepared exactly as in qprgraphmediatype, so the two
            // functions make the same getGraph request for the same arguments.
            if (!parameter.ToLower().Contains("type="))
                parameter = parameter + (parameter != "" ? "," : "") + "type=png";

            if (objectid.Contains(","))
                objectid = objectid.Substring(0, objectid.IndexOf(","));

            BinaryData binaryData = context.getWebServicesClient().getGraph(objectid, parameter);

            // Missing data gives an empty byte array, never null.
            if (binaryData == null || binaryData.Content == null)
            {
                return new byte[0];
            }

            return binaryData.Content;
        }
    }

    public class queryobjects : ExpressionFunctionBase
    {
        public queryobjects(IFunctionArguments args, IContextManager context, IDictionary<String, Object> contextArguments)
            : base(args, context, contextArguments, 4, new String[] { "string", "string", "string", "string", "string" }, false)
        {

        }

        public override Object evaluate()
        {
            var options = "";
            // A fifth argument, when present, is passed as options; otherwise an empty string is
            // passed.
            if(!(parameters.Length < 5))
                options = (String)parameters[4];

            ResultSet results = context.getWebServicesClient().queryObjects((String)parameters[0], (String)parameters[1], (String)parameters[2], (String)parameters[3], options);
            List<object> returnResults = new List<object>();
            // The loop condition checks for a null result set and null children, so a missing
            // result yields an empty array.
            for (int i = 0; (results != null && results.ChildElements != null && i < results.ChildElements.Length); i++)
            {
                // When the fourth argument is "id" (compared after lower-casing, so "ID" also
                // matches), the object's Id is collected. Otherwise the Value of its first child
                // element is collected, and objects with no children are skipped. Once any result
                // is present, the fourth argument must not be null.
                if (((String)parameters[3]).ToLower() == "id")
                {
                    returnResults.Add(((ResultObject)results.ChildElements[i]).Id);
                }
                else if (results.ChildElements[i].ChildElements != null && results.ChildElements[i].ChildElements.Length > 0)
                {
                    returnResults.Add(((ValueElement)((ResultObject)results.ChildElements[i]).ChildElements[0]).Value);
                }
            }
            return returnResults.ToArray();
        }
    }

    public class subattributesasarray : ExpressionFunctionBase
    {
        public subattributesasarray(IFunctionArguments args, IContextManager context, IDictionary<String, Object> contextArguments)
            : base(args, context, contextArguments, 4, new String[] { "string", "string", "string", "string" }, false)
        {

        }

        public override Object evaluate()
        {
            var objectid = (String)parameters[0];
            var attribute = (String)parameters[1];
            // Attribute names are compared lower-cased, as they are read below.
            var returnAttribute = ((String)parameters[2])?.ToLower();
            var expression = (String)parameters[3];

            // The object id is wrapped in square brackets, and the attribute goes in the fourth
            // queryObjects slot; the other slots are empty strings.
            ResultSet results = context.getWebServicesClient().queryObjects("[" + objectid + "]", "", "", attribute, "");

            List<String> returnResults = new List<String>();
            // The result is walked three levels down: the first child of the set, then its first
            // child, and each child of that element is one candidate entry. Any missing level
            // gives an empty array.
            if (results != null && results.ChildElements != null && results.ChildElements.Length > 0 && results.ChildElements[0].ChildElements != null && results.ChildElements[0].ChildElements.Length > 0 && results.ChildElements[0].ChildElements[0].ChildElements != null)
            {
                // An empty filter expression becomes true, so every entry that has the return
                // attribute is kept.
                if (String.IsNullOrEmpty(expression))
                    expression = "true";
                for (int i = 0; i < results.ChildElements[0].ChildElements[0].ChildElements.Length; i++)
                {
                    //NOTE: FirstLevel XML tags can be used as arguments

                    var queryArguments = new Dictionary<String, Object>();
                    //Add current arguments to next level arguments
                    foreach (var item in contextArguments.Keys)
                    {
                        queryArguments[item] = contextArguments[item];
                    }

                    // This is set when an attribute name matches returnAttribute, and a later
                    // match in the same entry overwrites an earlier one.
                    String foundReturnValue = null;
                    //Check attributes
                    for (int j = 0; ((Element)results.ChildElements[0].ChildElements[0].ChildElements[i]).Attributes != null && j < ((Element)results.ChildElements[0].ChildElements[0].ChildElements[i]).Attributes.Length; j++)
                    {
                        // Names and values are lower-cased, so the returned values are lower-case
                        // too. Each attribute also becomes an expression argument under its own
                        // name.
                        var attrname = ((Element)results.ChildElements[0].ChildElements[0].ChildElements[i]).Attributes[j].Name.ToLower();
                        var attrvalue = ((Element)results.ChildElements[0].ChildElements[0].ChildElements[i]).Attributes[j].Value.ToLower();

                        if (attrname == returnAttribute)
                        {
                            foundReturnValue = attrvalue;
                        }

                        queryArguments[attrname] = attrvalue;
                    }

                    //Check subStructureElements
                    if (results.ChildElements[0].ChildElements[0].ChildElements[i].ChildElements != null)
                    {
                        for (int j = 0; j < results.ChildElements[0].ChildElements[0].ChildElements[i].ChildElements.Length; j++)
                        {
                            for (int k = 0; ((Element)results.ChildElements[0].ChildElements[0].ChildElements[i].ChildElements[j]).Attributes != null && k < ((Element)results.ChildElements[0].ChildElements[0].ChildElements[i].ChildElements[j]).Attributes.Length; k++)
                            {
                                // Attributes of child elements are exposed as childname_attrname
                                // (a child named b with attribute c becomes b_c), and
                                // returnAttribute can name these too.
                                var attrname = ((Element)results.ChildElements[0].ChildElements[0].ChildElements[i].ChildElements[j]).Name.ToLower() + "_" + ((Element)results.ChildElements[0].ChildElements[0].ChildElements[i].ChildElements[j]).Attributes[k].Name.ToLower();
                                var attrvalue = ((Element)results.ChildElements[0].ChildElements[0].ChildElements[i].ChildElements[j]).Attributes[k].Value.ToLower();

                                if (attrname == returnAttribute)
                                {
                                    foundReturnValue = attrvalue;
                                }

                                queryArguments[attrname] = attrvalue;
                            }
                        }
                    }
                    // ordernumber is the entry's position. It is written last, so it overrides any
                    // attribute of that name.
                    queryArguments["ordernumber"] = i;

                    Object returnValue = null;
                    try{
                        // An ArgumentException from evaluation is rethrown with a message pointing
                        // at a missing attribute, and the original is kept as the inner exception.
                        returnValue = context.getExpressionEngine().evaluateExpressionAsObject(expression, queryArguments);
                    }
                    catch (ArgumentException e)
                    {
                        throw new Exception("The XML tag perhaps doesn't have the expected attribute", e);
                    }

                    // An entry is kept only when the expression converts to true and a non-empty
                    // return value was found. Convert.ToBoolean of null is false, so a null result
                    // drops the entry.
                    if (Convert.ToBoolean(returnValue, CultureInfo.InvariantCulture) && !String.IsNullOrEmpty(foundReturnValue))
                    {
                        returnResults.Add(foundReturnValue);
                    }
                }
            }
            return returnResults.ToArray();
        }
    }

    public class arrayexcept: ExpressionFunctionBase
    {
        /// <summary>
        /// Both arrays are captured when the object is built, and evaluate works on those captured
        /// values.
        /// </summary>
        private Object[] inputArray1;
        private Object[] inputArray2;

        public arrayexcept(IFunctionArguments args, IContextManager context, IDictionary<String, Object> contextArguments)
            : base(args, context, contextArguments, 2, new String[] { "object[]", "object[]" }, false)
        {
            inputArray1 = (Object[])parameters[0];
            inputArray2 = (Object[])parameters[1];
        }

        public override Object evaluate()
        {
            // A null first array gives an empty array, but a null second array returns the first
            // unchanged. This differs from arrayintersect, where either null returns the other
            // array.
            if (inputArray1 == null)
            {
                return new Object[0];
            }
            else if (inputArray2 == null)
            {
                return inputArray1;
            }

            var returnValuesList = new List<object>();
            // The order and duplicates of the first array are kept: [1,1,2] minus [2] gives [1,1].
            // Membership uses Equals.
            for(var i = 0; i < inputArray1.Length; i++)
            {
                if (!inputArray2.Contains(inputArray1[i]))
                    returnValuesList.Add(inputArray1[i]);
            }

            return returnValuesList.ToArray();
        }
    }

    public class sum : ExpressionFunctionBase
    {
        public sum(IFunctionArguments args, IContextManager context, IDictionary<String, Object> contextArguments)
            : base(args, context, contextArguments, 1, new String[] { "object[]" }, false)
        {
           
        }

        public override Object evaluate()
        {
            var inputArray = (Object[])parameters[0];

            if (inputArray == null)
            {
                // Null input sums to 0.0, and nulls inside the array are skipped rather than
                // counted as errors.
                return 0.0;
            }

            double sum = 0;
            for (int i = 0; i < inputArray.Length; i++)
            {
                if (inputArray[i] != null)
                {
                    double val = 0;
                    try
                    {
                        // Each item is converted with the invariant culture, so a string "1.5"
                        // counts as 1.5. A value that cannot be converted is named in the thrown
                        // message.
                        val = Convert.ToDouble(inputArray[i], CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {
                        throw new Exception("Value \"" + inputArray[i] + "\" cannot be converted to numeric");
                    }
                 
                    sum += val;
                }
            }
            return sum;

        }
    }

    public class stringtoarray : ExpressionFunctionBase
    {
        public stringtoarray(IFunctionArguments args, IContextManager context, IDictionary<String, Object> contextArguments)
            : base(args, context, contextArguments, 1, new String[] { "string", "string", "boolean" }, false)
        {

        }

        public override Object evaluate()
        {
            var str = (String)parameters[0];
            if (str == null)
            {
                return null;
            }
            var separator = ","; //The default separator is comma, and if that doesn't suit you can change it.
            if (parameters.Length > 1 && parameters[1] != null)
            {
                separator = (String)parameters[1];
            }

            var removeEmptyEntries = false;
            if (parameters.Length > 2 && parameters[2] != null)
            {
                // The third argument is unboxed directly as a Boolean, so it must arrive as one.
                removeEmptyEntries = ((Boolean)parameters[2]);
            }


            // The separator is matched as a whole string: "a,,b" gives [a, "", b], or [a, b] when
            // empty entries are removed. An empty separator makes String.Split split on white
            // space.
            return str.Split(new string[] { separator }, removeEmptyEntries ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None);
            
        }
    }

    public class transform : ExpressionFunctionBase
    {
        public transform(IFunctionArguments args, IContextManager context, IDictionary<String, Object> contextArguments)
            : base(args, context, contextArguments, 2, new String[] { "object[]", "string" }, false)
        {

        }

        public override Object evaluate()
        {
            var inputArray = (Object[])parameters[0];
            var expression = (String)parameters[1];

            if (inputArray == null)
            {
                return null;
            }
            // A null expression yields an array of nulls with the same length as the input.
            if (expression == null)
            {
                return new object[inputArray.Length];
            }

            var returnValues = new List<object>();
            for (int i = 0; i < inputArray.Length; i++)
            {
                // Caller arguments are copied for each element, then value and index are set, so
                // each evaluation sees only its own element. The results keep the input order.
                var queryArguments = new Dictionary<String, Object>();
                foreach (var item in contextArguments.Keys)
                {
                    queryArguments[item] = contextArguments[item];
                }
                queryArguments["value"] = inputArray[i];
                queryArguments["index"] = i;

                returnValues.Add(context.getExpressionEngine().evaluateExpressionAsObject(expression, queryArguments));
            }

            return returnValues.ToArray();
        }
    }

    public class arrayunique : ExpressionFunctionBase
    {
        public arrayunique(IFunctionArguments args, IContextManager context, IDictionary<String, Object> contextArguments)
            : base(args, context, contextArguments, 1, new String[] { "object[]" }, false)
        {

        }

        public override Object evaluate()
        {
            var inputArray = (Object[])parameters[0];
            if (inputArray == null)
            {
                return null;
            }

            var returnValues = new List<object>();

            for(var i = 0; i < inputArray.Length; i++)
            {
                // The first occurrence wins and order is kept: [b,a,b] gives [b,a]. Because
                // List.Contains scans the list, the cost grows quadratically with the array
                // length.
                if (!returnValues.Contains(inputArray[i]))
                    returnValues.Add(inputArray[i]);
            }

            return returnValues.ToArray();
        }
    }
    
}
