/*
 * Creates or updates web-services objects, one per source row, from configured attribute tags. For
 * each attribute name, the constructor stores an expression, raw options and a setseparately flag.
 * processTask builds rows from a source query or dataset, layers them over common parameters and
 * header properties, and evaluates every attribute. An identifier query then picks the path:
 * exactly one hit updates that object, writing setseparately attributes one by one after a bulk
 * set; no hit creates a new object with all attributes; more hits throw. Binary attributes are
 * then written to the resulting object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using SELVANO.SELVANOSuite.SELVANOWebServices;
using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;
namespace SELVANO.SELVANOSuite.ETLTaskWorkbench.IntegrationTasks
{
	public class webservicescreateorupdatetask : IntegrationTaskBase
	{

		/// <summary>
		/// These are checked in this order when creating, and the first one present gives the
		/// parent id, so parentelementid wins over parentscorecardid.
		/// </summary>
		public static string[] PARENT_ATTRIBUTES={ "parentelementid", "parentscorecardid", "parentobjects" };

		/// <summary>
		/// parentobjects is not listed here, so when present it is also passed as an ordinary
		/// attribute on create.
		/// </summary>
		public static string[] EXCLUDED_ATTRIBUTES_IN_CREATE={ "parentelementid", "parentscorecardid", "typename", "name" };

		/// <summary>
		/// Only typename is stripped on update; name is sent like any other attribute.
		/// </summary>
		public static string[] EXCLUDED_ATTRIBUTES_IN_UPDATE={ "typename" };

		private Dictionary<string, string> attributeExpressions=new Dictionary<string, string>();

		/// <summary>
		/// Options are stored as written and never evaluated; null marks an attribute without
		/// options of its own.
		/// </summary>
		private Dictionary<string, string> attributeOptionsExpressions=new Dictionary<string, string>();

		/// <summary>
		/// The flag is true only when the setseparately value is "true" in any letter case.
		/// </summary>
		private Dictionary<string, bool> setAttributeSeparatelyExpressions=new Dictionary<string, bool>();

		// ================================================================================== 
		public webservicescreateorupdatetask(XElement configuration, IContextManager context, Dictionary<string, object> commonParameters): base(configuration, context, commonParameters)
		{

			foreach (XElement attributeTag in configuration.XPathSelectElements("integration:attribute", IntegrationConfiguration.namespaceManager))
			{

				// Get the expression value
				if (attributeTag.Attribute("value")!=null)
				{
					// Literal values become quoted string expressions, with backslashes and single
					// quotes escaped.
					attributeExpressions.Add(attributeTag.Attribute("name").Value, "'"+attributeTag.Attribute("value").Value.Replace("\\", "\\\\").Replace("'", "\\'")+"'");
				}
				else if (attributeTag.Attribute("expression")!=null)
				{
					attributeExpressions.Add(attributeTag.Attribute("name").Value, attributeTag.Attribute("expression").Value);
				}
				else
				{
					throw new System.Exception("Either \"value\" or \"expression\" attribute must be defined in attribute tag name \""+attributeTag.Attribute("name").Value+"\"");
				} // else if

				// Get optional options property
				if (attributeTag.Attribute("options")==null)
				{
					// Every attribute gets an entry in each of the three maps, so lookups by
					// attribute name in processTask cannot miss.
					attributeOptionsExpressions.Add(attributeTag.Attribute("name").Value, null);
				}
				else
				{
					attributeOptionsExpressions.Add(attributeTag.Attribute("name").Value, attributeTag.Attribute("options").Value);
				}

				// Get setseparately property if exists
				setAttributeSeparatelyExpressions.Add(attributeTag.Attribute("name").Value, (attributeTag.Attribute("setseparately")!=null && attributeTag.Attribute("setseparately").Value.ToLower()=="true"));

			} // foreach

		} // constructor

		// ==================================================================================
		public override void processTask()
		{

			List<Dictionary<string, object>> sourceObjects=new List<Dictionary<string, object>>();
			string sourceQuery=getOptionalPropertyAsString("sourcequery", "");
			// A non-empty sourcequery takes precedence; sourcedataset is read only when the query
			// is absent or empty.
			if (!string.IsNullOrEmpty(sourceQuery))
			{

				ResultSet objects=null;
				try
				{
					objects=context.getWebServicesClient().queryObjects(sourceQuery, getOptionalPropertyAsString("sourcecriteria", ""), getOptionalPropertyAsString("sourcesortby", ""), getOptionalPropertyAsString("sourceattributes", ""), getOptionalPropertyAsString("sourceoptions", ""));
				}
				catch (Exception e)
				{
					throw new Exception("Error occurred when running source query",e);
				}

				if (objects!=null && objects.ChildElements!=null)
				{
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
				DataSet dataSet=getOptionalPropertyAsDataSet("sourcedataset", null);
				if (dataSet==null)
				{
					throw new System.Exception("Either \"sourcequery\" or \"sourcedataset\" must be defined");
				} // if

				for (int i=0; i<dataSet.rowsCount(); i++)
				{
					sourceObjects.Add(dataSet.getRowAsDictionary(i));
				} // for
			} // else if

			context.getLogger().writeLog("Found "+sourceObjects.Count+" source objects", LogLevel.Verbose);

			for (int i=0; i<sourceObjects.Count; i++)
			{

				// Evaluate attributes expressions
				Dictionary<string, string> attributes=new Dictionary<string, string>();
				Dictionary<string, string> setSeparatelyAttributes=new Dictionary<string, string>();
				Dictionary<string, object> variables=new Dictionary<string, object>();
				// A header property replaces a common parameter of the same name, and row values
				// override either.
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

				// Row properties are evaluated over the merged variables and replace them before
				// any attribute is evaluated.
				variables=evaluateRowProperties(variables);

				foreach (string attributeName in attributeExpressions.Keys)
				{
					try
					{
						string attributeValue=context.getExpressionEngine().evaluateExpressionAsString(attributeExpressions[attributeName], variables);

						// Each attribute lands in exactly one of the two maps, which lets the
						// create path merge them without duplicate keys.
						if (setAttributeSeparatelyExpressions[attributeName])
						{
							setSeparatelyAttributes.Add(attributeName, attributeValue);
						}
						else
						{
							attributes.Add(attributeName, attributeValue);
						}
					}
					catch (Exception e)
					{
						// Wraps the failure with the attribute name and keeps the original as the
						// inner exception.
						throw new Exception("Error occurred when processing attribute \""+attributeName+"\"",e);
					}
				} // foreach

				// Run identifier query
				ResultSet identifiedObjects=null;
				try
				{
					identifiedObjects=context.getWebServicesClient().queryObjects(getMandatoryPropertyAsString("identifierquery"), getOptionalPropertyAsString("identifiercriteria", ""), "", "name", getOptionalPropertyAsString("identifieroptions", ""));
				}
				catch (Exception e)
				{
					throw new Exception("Error occurred when running identifier query",e);
				}

				string objectId=null;
				// Exactly one match means update. A null result, a missing child list or an empty
				// list all fall through to create.
				if (identifiedObjects!=null && identifiedObjects.ChildElements!=null && identifiedObjects.ChildElements.Length==1)
				{

					objectId=((ResultObject)identifiedObjects.ChildElements[0]).Id;

					context.getLogger().writeLog("Updating object "+objectId, LogLevel.Verbose);

					foreach (string property in EXCLUDED_ATTRIBUTES_IN_UPDATE)
					{
						if (attributes.ContainsKey(property))
						{
							attributes.Remove(property);
						} // if
					} // foreach

					// Delete empty parentscorecardid
					if (attributes.ContainsKey("parentscorecardid") && attributes["parentscorecardid"]=="")
					{
						// An empty parentscorecardid is dropped on update, while any non-empty
						// value is sent with the other attributes.
						attributes.Remove("parentscorecardid");
					} // if

					string[][] attributesToSet=new string[attributes.Count][];
					int j=0;
					foreach (string attributeName in attributes.Keys)
					{
						attributesToSet[j]=new string[] { attributeName, attributes[attributeName] };
						j++;
					} // for

					string setAttributeOptions=null;
					try
					{
						// The same options serve the bulk call and, by default, each separate call
						// below.
						setAttributeOptions=getOptionalPropertyAsString("setattributeoptions","");
					}
					catch (Exception e)
					{
						throw new Exception("Error occurred when evaluating setattributeoptions",e);
					}

					try
					{
						// The bulk call runs even when the array is empty, for example when every
						// attribute is set separately.
						context.getWebServicesClient().setAttributes(objectId, attributesToSet, setAttributeOptions);
					}
					catch (Exception e)
					{
						throw new Exception("Error occurred when setting attributes",e);
					}

					// An attribute's own options replace setattributeoptions for that attribute only.
					foreach (string attributeName in setSeparatelyAttributes.Keys)
					{
						string attributeOptions=setAttributeOptions;
						if (attributeOptionsExpressions[attributeName]!=null)
						{
							attributeOptions=attributeOptionsExpressions[attributeName];
						}
						try
						{
							// Separate attributes are written after the bulk set, one call each,
							// so a failure midway leaves the earlier ones stored.
							context.getWebServicesClient().setAttribute(objectId, attributeName, setSeparatelyAttributes[attributeName], attributeOptions);
						}
						catch (Exception e)
						{
							throw new Exception("Error occurred when setting attribute "+attributeName,e);
						}
					}


				}
				else
				{

					if (identifiedObjects!=null && identifiedObjects.ChildElements!=null && identifiedObjects.ChildElements.Length>1)
					{
						// Several matches abort the whole task rather than picking one object.
						throw new System.Exception("Identifying query returned more than one object. Query: \""+getMandatoryPropertyAsString("identifierquery")+"\"");
					} // if

					context.getLogger().writeLog("Creating new object", LogLevel.Verbose);

					// On create, setseparately has no effect: both maps are merged and sent in a
					// single createObject call.
					Dictionary<string, string> allAttributes=attributes.Union(setSeparatelyAttributes).ToDictionary(pair => pair.Key, pair => pair.Value);

					if (!allAttributes.ContainsKey("typename"))
					{
						throw new System.Exception("Attribute \"typename\" is not defined. It's needed for creating new object.");
					} // if

					string typeName=allAttributes["typename"];
					if (!allAttributes.ContainsKey("name"))
					{
						throw new System.Exception("Attribute \"name\" is not defined. It's needed for creating new object.");
					} // if

					string name=allAttributes["name"];

					// Get parent obj id
					string parentObjId="";
					// If no parent attribute is present, the parent id stays an empty string.
					foreach (string parentAttributeName in PARENT_ATTRIBUTES)
					{
						if (allAttributes.ContainsKey(parentAttributeName))
						{
							parentObjId=allAttributes[parentAttributeName];
							break;
						}
					}

					foreach (string property in EXCLUDED_ATTRIBUTES_IN_CREATE)
					{
						if (allAttributes.ContainsKey(property))
						{
							allAttributes.Remove(property);
						} // if
					} // foreach

					string[][] attributesToSet=new string[allAttributes.Count][];
					int j=0;
					foreach (string attributeName in allAttributes.Keys)
					{
						attributesToSet[j]=new string[] { attributeName, allAttributes[attributeName] };
						j++;
					} // for

					try
					{
						// createObject returns the new id, which the binary attribute handling
						// below uses.
						objectId=context.getWebServicesClient().createObject(getMandatoryPropertyAsString("createnamespace"), typeName, name, parentObjId, attributesToSet, getOptionalPropertyAsString("createobjectoptions",""));
					}
					catch (Exception e)
					{
						throw new Exception("Error occurred when creating an object",e);
					}

					context.getLogger().writeLog("Created object "+objectId, LogLevel.Verbose);
				} // else if

				// Handle binaryattributes
				foreach (XElement binaryAttributeTag in configuration.XPathSelectElements("integration:binaryattribute", IntegrationConfiguration.namespaceManager))
				{

					// Binary attributes are processed for every row, whether the object was
					// updated or just created. Every tag must carry name, expression, mimetype and
					// filename.
					string attributeName=binaryAttributeTag.Attribute("name").Value;
					string attributeDataExpression=binaryAttributeTag.Attribute("expression").Value;
					string attributeMimetypeExpression=binaryAttributeTag.Attribute("mimetype").Value;
					string attributeFilenameExpression=binaryAttributeTag.Attribute("filename").Value;

					// The data is evaluated as an object, while the mime type and file name are
					// evaluated as strings, all with the same row variables.
					object binaryData=context.getExpressionEngine().evaluateExpressionAsObject(attributeDataExpression, variables);
					string mimeType=context.getExpressionEngine().evaluateExpressionAsString(attributeMimetypeExpression, variables);
					string fileName=context.getExpressionEngine().evaluateExpressionAsString(attributeFilenameExpression, variables);

					// A null data result skips the tag without error.
					if (binaryData!=null)
					{

						// Any array passes this check, but the cast below succeeds only for a byte
						// array.
						if (!binaryData.GetType().IsArray)
						{
							throw new System.Exception("Data for binaryattribute must be byte array");
						}

						string binaryOptions="";
						if (binaryAttributeTag.Attribute("options")!=null)
						{
							// Tag options are used as written, not evaluated.
							binaryOptions=binaryAttributeTag.Attribute("options").Value;
						}

						BinaryData dataToSet=new BinaryData();
						dataToSet.Content=(byte[])binaryData;
						dataToSet.MimeType=mimeType;
						dataToSet.FileName=fileName;

						try
						{
							context.getWebServicesClient().setBinaryData(objectId, attributeName, dataToSet, binaryOptions);
						}
						catch (Exception e)
						{
							throw new Exception("Error occurred when setting binary data",e);
						}
					}
				}

			} // for

		} // processTask

	} // class

} // namespace
