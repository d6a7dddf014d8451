using System;
using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.SELVANOWebServices;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
  public class getattribute : ExpressionFunctionBase
  {
    /// <summary>
    /// Separator used when joining ids for the web service query.
    /// </summary>
    public static string[] WEB_SERVICE_SEPARATOR = new string[] { "," }; // because there are 2 methods for sending multiple ids to web services, first using both bracket ids and comma separated list and some of the ids without brackets
    public static char[] INPUT_SEPARATOR = new char[] { ',' }; // this needs to be separated because it is used in Split() and also as a join character in string.Join()

    /// <summary>
    /// Arguments are id(s), attribute, then optional language, relation chain, result separator and
    /// model id.
    /// </summary>
    public getattribute(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, new string[] { "string", "string", "string", "string", "string", "string"}) {}

    public override object evaluate()
    {
      string inputId = (string)parameters[0];
      // An empty id gives an empty string instead of an error.
      if (string.IsNullOrEmpty(inputId))
        return "";

      string requestedAttribute = (string)parameters[1];
      if (string.IsNullOrEmpty(requestedAttribute))
        throw new Exception("Attribute is empty in GetAttribute");

      string language = "";
      if (parameters.Length > 2)
        language = (string)parameters[2];
      if (language == null)
        language = "";

      string relationsString = "";
      if (parameters.Length > 3)
        relationsString = (string)parameters[3];

      string separator = "";
      if (parameters.Length > 4)
        separator = (string)parameters[4];
      if (separator == null)
        separator = "";
      
      string modelId = "";
      if (parameters.Length > 5)
        modelId = (string)parameters[5];
      if (modelId == null)
        modelId = "";
      


      string result = "";

      // if single relation, the old way of doing it is used, link and second call for related things is not used;
      // a given model id goes with the query below, as it does for several ids
      if ((relationsString == null || relationsString == "") && !inputId.Contains(",") && modelId == "")
      {
        result = context.getWebServicesClient().getAttributeAsString(inputId, requestedAttribute, language);
      }
      else
      {
        string[] inputIdsArray = null;
        if (!string.IsNullOrEmpty(relationsString))
        {
          // split relation Ids and handle them one by one so that results on step 1 are input in step 2
          var relationIds = relationsString.Split(INPUT_SEPARATOR, StringSplitOptions.RemoveEmptyEntries);
          HashSet<string> prevIds = new HashSet<string>();
          // Starts the walk from the input ids, empty entries removed. The set removes duplicates,
          // and order is not kept.
          var resultIds = prevIds = new HashSet<string>(inputId.Split(INPUT_SEPARATOR, StringSplitOptions.RemoveEmptyEntries));

          // Each relation is followed from the ids found by the previous step. Example: relations
          // "r1,r2" go from the input ids over r1, then over r2.
          foreach (var relationId in relationIds)
          {
            // If a step found no related objects, the chain stops with an empty result.
            if (prevIds.Count == 0)
              return "";

            resultIds = new HashSet<string>();

            var prevIdsStr = new string[prevIds.Count];
            prevIds.CopyTo(prevIdsStr);
            // The ids are sent as a bracketed, comma-joined list: [id1,id2].
            var linkedResultSet = context.getWebServicesClient().queryObjects("[" + string.Join(WEB_SERVICE_SEPARATOR[0], prevIdsStr) + "]", "", modelId, "related(relation=\"" + relationId + "\")", language);

            for (int resIndex = 0; linkedResultSet != null && linkedResultSet.ChildElements != null && resIndex < linkedResultSet.ChildElements.Length; resIndex++)
            {
              // Only the first value element of each result is read. It may itself hold a
              // comma-separated list of related ids.
              if (linkedResultSet.ChildElements[resIndex].ChildElements != null &&
                  linkedResultSet.ChildElements[resIndex].ChildElements.Length > 0 &&
                  !string.IsNullOrEmpty(((ValueElement)((ResultObject)linkedResultSet.ChildElements[resIndex]).ChildElements[0]).Value))
              {
                // added the ID we found to the list of ones from which we try to query next attribute
                foreach (var newIds in ((ValueElement)((ResultObject)linkedResultSet.ChildElements[resIndex]).ChildElements[0]).Value.Split(WEB_SERVICE_SEPARATOR, StringSplitOptions.RemoveEmptyEntries))
                {
                  resultIds.Add(newIds);
                }
              }
            }
            prevIds = resultIds;
          }
          
          // convert ids in final list to a web service query id format ([id1,id2,id3,...])
          inputIdsArray = new string[resultIds.Count];
          resultIds.CopyTo(inputIdsArray);
        }
        else
        {
          // Without relations the comma-separated input ids are queried together, with empty
          // entries removed.
          inputIdsArray = inputId.Split(INPUT_SEPARATOR, StringSplitOptions.RemoveEmptyEntries);
        }
        
        var resultSet = context.getWebServicesClient().queryObjects("[" + string.Join(WEB_SERVICE_SEPARATOR[0], inputIdsArray) + "]", "", modelId, requestedAttribute, language);

        // if result IDs from previous step were multiple, their attributes need to be combined with the same separator as if they were in one comma separated list. e.g. combine windows -> gwpipe_lines -> pipe_code; first we search pipe_codes from string of Ids "window1, window2, window3". After that all pipe_codes are combined to same string in the GetAttribute function before this one.
        List<String> combinedAttributes = new List<string>();
        // Empty attribute values are left out, so the separator never appears doubled in the
        // result.
        for (int resIndex = 0; resultSet != null && resultSet.ChildElements != null && resIndex < resultSet.ChildElements.Length; resIndex++)
        {
          if (resultSet.ChildElements[resIndex].ChildElements != null && 
              resultSet.ChildElements[resIndex].ChildElements.Length > 0 &&
              ((ValueElement)((ResultObject)resultSet.ChildElements[resIndex]).ChildElements[0]).Value != "")
          {
            string attr = ((ValueElement)((ResultObject)resultSet.ChildElements[resIndex]).ChildElements[0]).Value;
            if (attr != null && attr != "")
              combinedAttributes.Add(attr);
          }
        }
        // With an empty separator the values are concatenated with nothing between them.
        result = string.Join(separator, combinedAttributes);
      }

      // The function always returns a string, never null.
      if (result == null)
        result = "";
      
      return result;
    }
  }
}
