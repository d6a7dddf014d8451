/*
 * Reads one attribute from the most recent value of a series of an object. It queries the values
 * of the named series for the object and returns the first attribute of the last value element
 * that has at least two attributes, or an empty string when none qualifies.
 */
using System;
using System.Collections.Generic;

using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.SELVANOWebServices;


namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
  public class latestvalueperiod: ExpressionFunctionBase
  {
    public latestvalueperiod(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, new string[] { "string", "string" }) {}

    public override object evaluate()
    {
      string id = (string)parameters[0];
      if (string.IsNullOrEmpty(id))
        throw new Exception("Object id is empty in LatestValuePeriod function");
      
      string series = (string)parameters[1];
      if (string.IsNullOrEmpty(series))
        throw new Exception("Object id is empty in LatestValuePeriod function");

      // The id is wrapped in brackets as a one-object query list, and the series name is placed
      // inside the quoted option as given.
      var resultSet = context.getWebServicesClient().queryObjects("[" + id + "]", "", "", "values(series=\"" + series + "\")", "");

      // Guards the whole path from the result set through the first object, its first child and
      // that child's first child down to the list of value elements.
      if (resultSet != null && 
          resultSet.ChildElements != null &&
          resultSet.ChildElements.Length > 0 && 
          resultSet.ChildElements[0].ChildElements != null &&
          resultSet.ChildElements[0].ChildElements.Length > 0 &&
          resultSet.ChildElements[0].ChildElements[0].ChildElements != null &&
          resultSet.ChildElements[0].ChildElements[0].ChildElements.Length > 0 && 
          resultSet.ChildElements[0].ChildElements[0].ChildElements[0].ChildElements != null)
      {
        // Scans from the end of the list, so the last qualifying element wins.
        for (int valInd = resultSet.ChildElements[0].ChildElements[0].ChildElements[0].ChildElements.Length - 1; valInd > -1; valInd--)
        {
          // Elements with fewer than two attributes are skipped.
          if (((Element)resultSet.ChildElements[0].ChildElements[0].ChildElements[0].ChildElements[valInd]).Attributes != null && 
              ((Element)resultSet.ChildElements[0].ChildElements[0].ChildElements[0].ChildElements[valInd]).Attributes.Length > 1)
          {
            return ((Element)resultSet.ChildElements[0].ChildElements[0].ChildElements[0].ChildElements[valInd]).Attributes[0].Value;
          }
        }
      }
      
      // An empty or differently shaped result gives an empty string, not null.
      return "";
    }
  }
}
