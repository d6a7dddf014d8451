/*
 * Creates or updates modelling elements, one per source row, from expressions set in attribute
 * child tags. The constructor turns each tag into an expression string. processTask gathers rows
 * from a web-services query or a dataset, merges each row with common parameters and header
 * properties into expression variables, and evaluates every attribute. An identifier query then
 * decides for each row: if it finds any object, the first one's properties are set through the
 * modelling client; otherwise a new element is created and its remaining properties are set. The
 * model is saved once, after every row has been handled.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.XPath;
using SELVANO.SELVANOSuite.SELVANOWebServices;
using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ETLTaskWorkbench.IntegrationTasks
{
	public class modellingclientcreateorupdatetask : IntegrationTaskBase
	{

		/// <summary>
		/// Passed to createElement as arguments, so these are removed from the properties set after
		/// creation.
		/// </summary>
		public static string[] EXCLUDED_ATTRIBUTES_IN_CREATE={ "typename", "name" };

		/// <summary>
		/// Maps each configured attribute name to the expression that yields its value. It is
		/// filled once in the constructor and reused for every source row. A repeated name makes
		/// Dictionary.Add throw, so attribute names must be unique within a task.
		/// </summary>
		private Dictionary<string, string> attributeExpressions=new Dictionary<string, string>();

		// ================================================================================== 
		public modellingclientcreateorupdatetask(XElement configuration, IntegrationContext context, Dictionary<string, object> commonParameters): base(configuration, context, commonParameters)
		{
			foreach (XElement attributeTag in configuration.XPathSelectElements("integration:attribute", IntegrationConfiguration.namespaceManager))
			{

				// Get the expression value
				if (attributeTag.Attribute("value")!=null)
				{
					// A literal value is wrapped in single quotes, with backslashes doubled and
					// quotes escaped, so the engine reads it as a string literal; for example, the
					// value it's becomes 'it\'s'.
					attributeExpressions.Add(attributeTag.Attribute("name").Value, "'"+attributeTag.Attribute("value").Value.Replace("\\", "\\\\").Replace("'", "\\'")+"'");
				}
				else if (attributeTag.Attribute("expression")!=null)
				{
					attributeExpressions.Add(attributeTag.Attribute("name").Value, attributeTag.Attribute("expression").Value);
				}
				else
				{
					// A tag with neither attribute stops construction of the task.
					throw new System.Exception("Either \"value\" or \"expression\" attribute must be defined for attribute \""+attributeTag.Attribute("name").Value+"\"");
				} // else if

			} // foreach
		} // constructor

		// ==================================================================================
		public override void processTask()
		{

			List<Dictionary<string, object>> sourceObjects=new List<Dictionary<string, object>>();
			// A non-empty sourcequery takes precedence; sourcedataset is consulted only when the
			// query is absent or empty.
			string sourceQuery=getOptionalPropertyAsString("sourcequery", "");
			if (!string.IsNullOrEmpty(sourceQuery))
			{

				ResultSet objects=null;
				try
				{
					objects=context.getWebServicesClient().queryObjects(getOptionalPropertyAsString("sourcequery", ""), getOptionalPropertyAsString("sourcecriteria", ""), getOptionalPropertyAsString("sourcesortby", ""), getOptionalPropertyAsString("sourceattributes", ""), getOptionalPropertyAsString("sourceoptions", ""));
				}
				catch (Exception e)
				{
					// The original error is kept as the inner exception.
					throw new Exception("Error occurred when running source query",e);
				}

				if (objects!=null && objects.ChildElements!=null)
				{
					// Each result becomes a row keyed by "id" plus one entry per returned value
					// element. A later element with the same name overwrites an earlier one, and
					// an element named id would replace the object id.
					foreach (ResultObject obj in objects.ChildElements)
					{
						Dictionary<string, object> resultObj=new Dictionary<string, object>();
						resultObj["id"]=obj.Id;
						if (obj.ChildElements!=null)
						{
							foreach (ValueElement val in obj.ChildElements)
							{
								resultObj[val.Name]=val.Value;
							}
						}
						sourceObjects.Add(resultObj);
					}
				}

			}
			else
			{
				object objDataSet=getOptionalPropertyAsObject("sourcedataset", null);
				if (objDataSet==null)
				{
					throw new System.Exception("Either \"sourcequery\" or \"sourcedataset\" must be defined");
				} // if

				// The property is cast directly, so a value of another type raises an
				// InvalidCastException here.
				DataSet dataSet=(DataSet)objDataSet;
				for (int i=0; i<dataSet.rowsCount(); i++)
				{
					sourceObjects.Add(dataSet.getRowAsDictionary(i));
				} // for
			} // else if

			context.getLogger().writeLog("Found "+sourceObjects.Count+" source objects", LogLevel.Verbose);

			for (int i=0; i<sourceObjects.Count; i++)
			{
				// Evaluate attributes expressions

				Dictionary<string, object> variables=new Dictionary<string, object>();
				// Variables are layered so that header properties override common parameters and
				// row values override both; a key present in all three ends up with the row value.
				foreach (string key in commonParameters.Keys)
				{
					variables.Add(key, commonParameters[key]);
				} // foreach
				foreach (string key in headerProperties.Keys)
				{
					variables[key]=headerProperties[key];
				} // foreach
				foreach (string key in sourceObjects[i].Keys)
				{
					variables[key]=sourceObjects[i][key];
				} // foreach

				// Row properties are evaluated against the merged variables and the result
				// replaces them, so the attribute expressions below see those derived values.
				variables=evaluateRowProperties(variables);

				Dictionary<string, string> attributes=new Dictionary<string, string>();
				foreach (string attributeName in attributeExpressions.Keys)
				{
					attributes.Add(attributeName, context.getExpressionEngine().evaluateExpressionAsString(attributeExpressions[attributeName], variables));
				} // foreach

				// Run identifier query
				ResultSet identifiedObjects=context.getWebServicesClient().queryObjects(getMandatoryPropertyAsString("identifierquery"), getOptionalPropertyAsString("identifiercriteria", ""), "", "name", getOptionalPropertyAsString("identifieroptions", ""));

				// Any non-empty result counts as a match; when several objects come back, only the
				// first is updated. The query asks only for the name attribute.
				if (identifiedObjects!=null && identifiedObjects.ChildElements!=null && identifiedObjects.ChildElements.Length>0)
				{
					// Update object

					string objectId=((ResultObject)identifiedObjects.ChildElements[0]).Id;
					context.getLogger().writeLog("Updating object "+objectId, LogLevel.Verbose);

					// Object ids are split on dots, and the second and third parts are parsed as
					// model and element ids. An id of the form prefix.5.42 updates element 42 in
					// model 5, and int.Parse throws if either part is not numeric.
					string[] objIdParts=objectId.Split('.');

					foreach (string property in attributes.Keys)
					{

						// The length check runs inside the loop, so it is reached only when at
						// least one attribute is configured.
						if (objIdParts.Length<3)
						{
							throw new System.Exception("Model id \""+objectId+"\" is not valid");
						}

						int modelId=int.Parse(objIdParts[1]);
						int elementId=int.Parse(objIdParts[2]);

						try
						{
							// Unlike the create path, typename and name are not removed here and
							// are set as ordinary properties. Properties are set one at a time, so
							// a failure leaves this row's earlier properties set and abandons all
							// remaining rows.
							context.getModellingClient().setProperty(modelId, elementId, property, attributes[property]);
						}
						catch (Exception e)
						{
							throw new Exception("Error occurred when setting attribute \""+property+"\" (SELVANO API)",e);
						}


					}

				}
				else
				{
					// Create new object
					context.getLogger().writeLog("Creating a new object", LogLevel.Verbose);

					// Both typename and name must come from the evaluated attributes, because
					// createElement takes them as arguments.
					if (!attributes.ContainsKey("typename"))
					{
						throw new System.Exception("\"typename\" is not defined. It's needed for creating new object.");
					} // if

					string typeName=attributes["typename"];
					if (!attributes.ContainsKey("name"))
					{
						throw new System.Exception("\"name\" is not defined. It's needed for creating new object.");
					} // if						

					string name=attributes["name"];

					// These are removed so they are not set again as properties after creation.
					foreach (string property in EXCLUDED_ATTRIBUTES_IN_CREATE)
					{
						if (attributes.ContainsKey(property))
						{
							attributes.Remove(property);
						} // if
					} // foreach

					string[][] propertiesArray=new string[attributes.Count][];
					int j=0;
					foreach (string propertyName in attributes.Keys)
					{
						propertiesArray[j]=new string[] { propertyName, attributes[propertyName] };
						j++;
					} // foreach

					int modelId=0;
					try
					{
						// The target model comes from the task's modelid property, not from the
						// row, so every element this task creates goes into that one model.
						modelId=int.Parse(getMandatoryPropertyAsString("modelid"));
					}
					catch (Exception e)
					{
						throw new Exception("Parsing model id \""+getMandatoryPropertyAsString("modelid")+"\" to integer failed.",e);
					}

					int newId=0;
					try
					{
						// createElement returns the new element's id, which the property calls
						// below need.
						newId=context.getModellingClient().createElement(modelId, typeName, name, getOptionalPropertyAsString("createparameters",""));
					}
					catch (Exception e)
					{
						throw new Exception("Error occurred when creating an object (SELVANO API)",e);
					}

					context.getLogger().writeLog("Created object "+newId, LogLevel.Verbose);

					// Set the attributes on creation
					foreach (string propertyName in attributes.Keys)
					{
						try
						{
							// A failure here leaves the element created with only some of its
							// properties.
							context.getModellingClient().setProperty(modelId, newId, propertyName, attributes[propertyName]);
						}
						catch (Exception e)
						{
							throw new Exception("Error occurred when setting attribute \""+propertyName+"\" after creating an object (SELVANO API)",e);
						}
					}

				} // else if
			} // for
			// Saving happens once, after the loop; an exception on any row leaves the method
			// before this call.
			context.getModellingClient().saveModel();
		} // processTask
	} // class

} // namespace
