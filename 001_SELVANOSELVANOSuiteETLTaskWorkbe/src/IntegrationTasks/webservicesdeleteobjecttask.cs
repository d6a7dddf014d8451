/*
 * Deletes web-services objects named either by a source query or by a sourceobjects array of id
 * strings. Both inputs are turned into a ResultSet whose children carry only ids. Each id is
 * passed to deleteObject with the deleteobjectoptions property. The first failing delete stops the
 * loop, and earlier deletions stay done.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.SELVANOWebServices;
using SELVANO.SELVANOSuite.WebServicesExtensions;
namespace SELVANO.SELVANOSuite.ETLTaskWorkbench.IntegrationTasks
{
	public class webservicesdeleteobjecttask : IntegrationTaskBase
	{

		// ================================================================================== 
		public webservicesdeleteobjecttask(XElement configuration, IContextManager context, Dictionary<string, object> commonParameters) : base(configuration, context, commonParameters)
		{

		} // constructor

		// ==================================================================================
		public override void processTask()
		{

			ResultSet sourceObjects=null;
			string sourceQuery=getOptionalPropertyAsString("sourcequery", "");
			if (!string.IsNullOrEmpty(sourceQuery))
			{
				try
				{
					sourceObjects=context.getWebServicesClient().queryObjects(getOptionalPropertyAsString("sourcequery", ""), getOptionalPropertyAsString("sourcecriteria", ""), "", "name", getOptionalPropertyAsString("sourceoptions", ""));
				}
				catch (Exception e)
				{
					throw new Exception("Error occurred when running source query",e);
				}
			} // if
			else
			{

				// The property is cast to object[] and each element to string, so another array or
				// element type raises an InvalidCastException.
				object[] objects=(object[])getOptionalPropertyAsObject("sourceobjects", null);
				if (objects==null)
				{
					throw new System.Exception("Either \"sourcequery\" or \"sourceobjects\" must be defined");
				} // if

				// The ids are wrapped in ResultObjects so that both inputs share the loop below.
				sourceObjects=new ResultSet();
				List<ResultObject> sourceObjectList=new List<ResultObject>();
				foreach (string objectId in objects)
				{
					ResultObject source=new ResultObject();
					source.Id=objectId;
					sourceObjectList.Add(source);
				}
				sourceObjects.ChildElements=sourceObjectList.ToArray();
			} // else if

			// A null child list ends the task without any log entry. An empty sourceobjects array
			// instead gives an empty list, which still logs a count of zero and the final message.
			if (sourceObjects.ChildElements==null)
			{
				return;
			}

			context.getLogger().writeLog("Found "+sourceObjects.ChildElements.Length+" source objects to delete", LogLevel.Verbose);

			foreach (ResultObject sourceObject in sourceObjects.ChildElements)
			{
				Dictionary<string, object> variables=new Dictionary<string, object>();
				variables=evaluateRowProperties(variables);

				// The options are read again for each object.
				string deleteObjectOptions=getOptionalPropertyAsString("deleteobjectoptions", "");

				try
				{
					context.getWebServicesClient().deleteObject(sourceObject.Id, deleteObjectOptions);
				}
				catch (Exception e)
				{
					throw new Exception("Error occurred when deleting object "+sourceObject.Id,e);
				}

			} // foreach

			context.getLogger().writeLog("Objects deleted", LogLevel.Verbose);

		} // processTask

	} // class
} // namespace
