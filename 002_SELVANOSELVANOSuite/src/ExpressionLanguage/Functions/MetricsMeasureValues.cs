/*
 * Builds a period-by-measure table. Each measure id is queried with its series symbol, and every
 * period child of the first returned element contributes a value keyed by list object id, element
 * id and period id. All periods seen are then fetched in one query for name, start and end date.
 * The result has one row per period in first-seen order, with four fixed columns followed by one
 * value column per measure.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.SELVANOWebServices;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
	public class metricsmeasurevalues : ExpressionFunctionBase 
	{
		public metricsmeasurevalues(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : 
            base(args, context, contextArguments, 4, new string[]{"string[]", "string[]", "string[]", "string"}, false)
        {
		}

        public override object evaluate()
        {
            // The three arrays must be non-null and of equal length, index i of each describing
            // the same measure.
            string[] objectIds = (string[])parameters[0];
			if (objectIds == null)
				throw new Exception("Element id's array is null in MetricsMeasureValues function");
			string[] symbols = (string[])parameters[1];
			if (symbols == null)
				throw new Exception("Element symbols array is null in MetricsMeasureData function");
			if (objectIds.Length != symbols.Length)
				throw new Exception("There is a different number of items in id's and symbols arrays MetricsMeasureValues function");
			string[] valueColumnNames = (string[])parameters[2];
			if (valueColumnNames == null)
				throw new Exception("Value column names array is null in MetricsMeasureValues function");
			if (objectIds.Length != valueColumnNames.Length)
				throw new Exception("There is a different number of items in id's and value column names arrays MetricsMeasureValues function");
			string valueAttributeName = (string)parameters[3];
			if (string.IsNullOrEmpty(valueAttributeName))
				throw new Exception("Value attribute name expression is null in MetricsMeasureValues function");
			
			List<string> dataColumnNames = new List<string>();
			dataColumnNames.Add("periodid");
			dataColumnNames.Add("periodname");
			dataColumnNames.Add("startdate");
			dataColumnNames.Add("enddate");
			// Value column names must be unique and must not reuse periodid, periodname, startdate
			// or enddate.
			foreach (string valcol in valueColumnNames) {
				if (dataColumnNames.Contains(valcol))
    				throw new Exception("Result dataset already contains column name \"" + valcol + "\" in MetricsMeasureValues function");
				dataColumnNames.Add(valcol);
			}
			
			DataSet resultData = new DataSet(dataColumnNames.ToArray());
			
			Dictionary<string, string> values = new Dictionary<string, string>();
			List<string> periodids = new List<string>();
			List<string> elementids = new List<string>();

			for (int i = 0; i < objectIds.Length; i++) {
				// The query asks the measure for values(series="symbol"); the element is read from
				// result object, to first value, to its first child.
				ResultSet set = context.getWebServicesClient().queryObjects("[" + objectIds[i] + "]", "", "", "values(series=\"" + symbols[i] + "\")", "");
				// Any missing level along that path throws for this measure.
				if (set == null || set.ChildElements == null || set.ChildElements.Length == 0 || ((ResultObject)set.ChildElements[0]).ChildElements == null ||
					((ResultObject)set.ChildElements[0]).ChildElements.Length == 0 || ((ResultObject)set.ChildElements[0]).ChildElements[0].ChildElements == null ||
					((ResultObject)set.ChildElements[0]).ChildElements[0].ChildElements.Length == 0)
					throw new Exception("Measure " + objectIds[i] + " is not valid in MetricsMeasureValues function");
				Element elem = (Element)((ValueElement)((ResultObject)set.ChildElements[0]).ChildElements[0]).ChildElements[0];
				string elementId = getElementAttribute(elem, "id");
				elementids.Add(elementId);
				for (int j = 0; elem.ChildElements != null && j < elem.ChildElements.Length; j++) {
					Element childElem = (Element)elem.ChildElements[j];
					string periodId = getElementAttribute(childElem, "periodid");
					// The value is read from the attribute named by the fourth argument,
					// case-insensitively; a missing attribute stores null.
					string value = getElementAttribute(childElem, valueAttributeName);
					string listElemId = ((ResultObject)set.ChildElements[0]).Id;
					if (!periodids.Contains(periodId)) periodids.Add(periodId);
					// Keys look like "list|element|period"; Dictionary.Add throws if the same
					// triple appears twice.
					values.Add(listElemId + "|" + elementId + "|" + periodId, value);
				}
			}
			
			Dictionary<string, string> periodNames = new Dictionary<string, string>();
			Dictionary<string, string> startDates = new Dictionary<string, string>();
			Dictionary<string, string> endDates = new Dictionary<string, string>();

			// All period ids go in one bracketed list; name, startdate and enddate are read from
			// the first three children by position.
			ResultSet perSet = context.getWebServicesClient().queryObjects("[" + string.Join(",", periodids) + "]", "", "", "name,startdate,enddate", "");

			if (perSet != null && perSet.ChildElements != null && perSet.ChildElements.Length > 0)
			{
				foreach (ResultObject perObj in perSet.ChildElements) {
					string periodid = perObj.Id;
					// Periods whose result has fewer than three children are skipped here, which
					// then makes the lookups below throw.
					if (perObj == null || perObj.ChildElements == null || perObj.ChildElements.Length < 3) {
						continue;
					}
					periodNames.Add(periodid, ((ValueElement)perObj.ChildElements[0]).Value);
					startDates.Add(periodid, ((ValueElement)perObj.ChildElements[1]).Value);
					endDates.Add(periodid, ((ValueElement)perObj.ChildElements[2]).Value);
				}
			}
			
			for (int i = 0; i < periodids.Count; i++)
			{
				// Row width is four fixed columns plus one per measure.
				object[] rowData = new object[resultData.columnsCount()];
				rowData[0] = periodids[i];
				if (!periodNames.ContainsKey(periodids[i]))
    				throw new Exception("Period name was not found for period " + periodids[i] + " in MetricsMeasureValues function");
				rowData[1] =  periodNames[periodids[i]];
				if (!startDates.ContainsKey(periodids[i]))
    				throw new Exception("Period name was not found for period " + periodids[i] + " in MetricsMeasureValues function");
				// Date strings are escaped and passed to StringToDate as single-quoted literals.
				rowData[2] =  context.getExpressionEngine().evaluateExpressionAsDate("StringToDate('" + escapeString(startDates[periodids[i]]) + "')", null);

				if (!endDates.ContainsKey(periodids[i]))
    				throw new Exception("Period name was not found for period " + periodids[i] + " in MetricsMeasureValues function");
				rowData[3] =  context.getExpressionEngine().evaluateExpressionAsDate("StringToDate('" + escapeString(endDates[periodids[i]]) + "')", null);
				
				for (int j = 0; j < objectIds.Length; j++) {
					// The cell is looked up by measure id, element id and period id; periods with
					// no value for a measure leave the cell null.
					string key = objectIds[j] + "|" + elementids[j] + "|" + periodids[i];
					if (values.ContainsKey(key))
						rowData[4 + j] = values[key];
					else
						rowData[4 + j] = null;
				}
				
				resultData.addRow(rowData);
			}
			return resultData;
        }

        /// <summary>
        /// Escapes backslash before single quote so the quote's added backslash is not doubled;
        /// null passes through.
        /// </summary>
        private string escapeString(string value)
        {
        	if (value == null)
        		return null;
        	return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }
        
        /// <summary>
        /// Returns the value of the first attribute whose name matches case-insensitively, or null
        /// when the element, its attributes or the name are missing.
        /// </summary>
        private string getElementAttribute(Element element, string attributeName)
        {
        	if (element == null || element.Attributes == null || attributeName == null)
        		return null;
        	foreach (ValueElement attr in element.Attributes) {
        		if (attr == null || attr.Name == null)
        			continue;
        		if (attr.Name.ToLower() == attributeName.ToLower())
        			return attr.Value;
        	}
        	return null;
        }
	}
}
