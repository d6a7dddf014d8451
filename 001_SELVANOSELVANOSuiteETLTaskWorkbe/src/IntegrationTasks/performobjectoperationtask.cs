/*
 * Runs a named web-services object operation on one or many objects. With a dataset property, each
 * row supplies its own objectid, operation and options columns; otherwise single task properties
 * supply them. In both paths objectid may be a string or an array of ids, and each id gets a
 * separate performObjectOperation call with the same operation and options.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using SELVANO.SELVANOSuite.ETLTaskWorkbench.IntegrationTasks;
using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;
namespace SELVANO.SELVANOSuite.ETLTaskWorkbench.IntegrationTasks
{
	public class performobjectoperationtask : IntegrationTaskBase
	{

		// ================================================================================== 
		public performobjectoperationtask(XElement configuration, IContextManager context, Dictionary<string, object> commonParameters) : base(configuration, context, commonParameters)
		{

		} // constructor

		// ==================================================================================
		public override void processTask()
		{

			DataSet dataSet=getOptionalPropertyAsDataSet("dataset", null);
			if (dataSet!=null)
			{
				// Column positions are looked up once by name and reused for every row.
				int objectIdColumnNumber=dataSet.getColumnNumber("objectid");
				int operationColumnNumber=dataSet.getColumnNumber("operation");
				int optionsColumnNumber=dataSet.getColumnNumber("options");

				for (int i=0; i<dataSet.rowsCount(); i++)
				{
					object objectId=dataSet.getCell(objectIdColumnNumber, i);
					// The operation and options cells are cast to string, so they must hold
					// strings or null.
					string operation=(string)dataSet.getCell(operationColumnNumber, i);
					string options=(string)dataSet.getCell(optionsColumnNumber, i);
					if (objectId is string)
					{

						context.getWebServicesClient().performObjectOperation((string)objectId, operation, options);
						context.getLogger().writeLog("PerformObjectOperation executed", LogLevel.Verbose);

					}
					else if (objectId.GetType().IsArray)
					{
						// An array is cast to object[] and each element to string, so an array of
						// another element type, such as int[], raises an InvalidCastException.
						foreach (string id in (object[])objectId)
						{
							context.getWebServicesClient().performObjectOperation(id, operation, options);
							context.getLogger().writeLog("PerformObjectOperation executed", LogLevel.Verbose);
						}
					}
					else
					{
						// Any other type stops processing, and operations already run on earlier
						// rows stay done.
						throw new System.Exception("Object id data type is not valid");
					}
				}
			}
			else
			{

				object objectId=getOptionalPropertyAsObject("objectid", null);
				// A missing operation or options value defaults to an empty string.
				string operation=getOptionalPropertyAsString("operation", "");
				string options=getOptionalPropertyAsString("options", "");
				if (objectId is string)
				{
					context.getWebServicesClient().performObjectOperation((string)objectId, operation, options);
					context.getLogger().writeLog("PerformObjectOperation executed", LogLevel.Verbose);
				}
				else if (objectId.GetType().IsArray)
				{
					foreach (string id in (object[])objectId)
					{
						context.getWebServicesClient().performObjectOperation(id, operation, options);
						context.getLogger().writeLog("PerformObjectOperation executed", LogLevel.Verbose);
					}
				}
				else
				{
					throw new System.Exception("Object id data type is not valid");
				}
			} // else if

			// Reached only when every call succeeded, since any exception above leaves the method.
			context.getLogger().writeLog("PerformObjectOperation executed successfully", LogLevel.Verbose);

		} // processTask

	} // class
} // namespace
