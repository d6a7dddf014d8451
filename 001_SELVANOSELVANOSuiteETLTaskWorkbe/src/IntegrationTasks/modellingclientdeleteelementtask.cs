/*
 * Deletes modelling elements whose ids come either from a web-service query or from an object
 * array in "sourceobjects". Both sources are put into one ResultSet so a single loop handles them.
 * Each id is split into model, element and optional instance numbers, and these go to the
 * modelling client's deleteElement with per-element options. The first failure stops the task, and
 * elements deleted before it stay deleted.
 */
using SELVANO.SELVANOSuite.SELVANOWebServices;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace SELVANO.SELVANOSuite.ETLTaskWorkbench.IntegrationTasks
{
    public class modellingclientdeleteelementtask : IntegrationTaskBase
    {

        /// <summary>
        /// The IntegrationContext is passed to the base class, which stores it as IContextManager.
        /// </summary>
        public modellingclientdeleteelementtask(XElement configuration, IntegrationContext context, Dictionary <string, object> commonParameters) : base(configuration, context, commonParameters)
        {

        }

        public override void processTask()
        {
            ResultSet toRemove = null;

            string sourceQuery = getOptionalPropertyAsString("sourcequery", "");
            if (!string.IsNullOrEmpty(sourceQuery))
            {
                try
                {
                    // Only "name" is requested, and the loop below uses just the object id.
                    toRemove = context.getWebServicesClient().queryObjects(
                        getOptionalPropertyAsString("sourcequery", ""),
                        getOptionalPropertyAsString("sourcecriteria", ""),
                        getOptionalPropertyAsString("sourcesortby", ""),
                        "name",
                        getOptionalPropertyAsString("sourceoptions", ""));
                }
                catch (Exception e)
                {
                    throw new Exception("Error occurred when running source query", e);
                }
            }
            else
            {
                // The property must be an object array. Each entry is cast to string, so any other
                // type throws an InvalidCastException.
                object[] list = (object[])getOptionalPropertyAsObject("sourceobjects", null);
                if (list == null)
                {
                    throw new Exception("Either \"sourcequery\" or \"sourceobjects\" must be defined");
                }
                // Wraps the ids as ResultObjects, so both sources share the deletion loop.
                toRemove = new ResultSet();
                List<ResultObject> rObjList = new List<ResultObject>();
                foreach (object id in list)
                {
                    ResultObject ro = new ResultObject();
                    ro.Id = (string)id;
                    rObjList.Add(ro);
                }
                toRemove.ChildElements = rObjList.ToArray();

            }

            // A query that returns no children ends the task silently, with nothing logged.
            if (toRemove.ChildElements == null)
            {
                return;
            }
            
            context.getLogger().writeLog("Found " + toRemove.ChildElements.Length + " source objects to delete", LogLevel.Verbose);

            foreach (ResultObject rObj in toRemove.ChildElements)
            {
                Dictionary<string, object> args = new Dictionary<string, object>();

                // The input is empty, so the row property formulas see only the header properties
                // and the row properties before them. The options string is read again for every
                // element, so an appended InstanceId never carries over to the next element.
                args = evaluateRowProperties(args);
                //InstanceId=1;NameAsPath=Processes\Department 1\Process 1
                string options = getOptionalPropertyAsString("deleteelementparameters", "");
                int modelId = int.MinValue;
                int elementId = int.MinValue;
                int instanceId = int.MinValue;

                // The id is split on dots into three or four parts. The second part is the model id,
                // the third the element id, and the optional fourth the instance id. For example,
                // x.5.42.3 gives model id 5, element id 42 and InstanceId=3. The first part is ignored, and a part that
                // is not an integer throws a FormatException.
                string[] source = rObj.Id.Split('.');
                // A dotted id with fewer than three or more than four parts throws before anything
                // is deleted.
                if (source.Length < 3 || source.Length > 4)
                {
                    throw new Exception("Following element id is not valid to delete: " + rObj.Id);
                }
                modelId = Int32.Parse(source[1]);
                elementId = Int32.Parse(source[2]);
                if (source.Length == 4)
                {
                    instanceId = Int32.Parse(source[3]);
                    // With no other parameters, the options become just "InstanceId=3". Otherwise
                    // it is appended, so "NameAsPath=X" becomes "NameAsPath=X;InstanceId=3".
                    if (options == "")
                    {
                        options = "InstanceId=" + instanceId;
                    }
                    else
                    {
                        // Case-insensitive substring test: any occurrence of "instanceid" in the
                        // parameters throws.
                        if (options.ToLower().Contains("instanceid"))
                            throw new Exception("Parameters already contains \"InstanceId\" and id to delete is instance id");
                        options = options + ";InstanceId=" + instanceId;
                    }
                }
                try
                {
                    // The exception is wrapped with the element id. Elements deleted earlier are
                    // not restored.
                    context.getModellingClient().deleteElement(modelId, elementId, options);
                }
                catch (Exception e)
                {
                    throw new Exception("Error occurred when deleting object " + rObj.Id, e);
                }
            }
            // Reached only when every element was deleted without an exception.
            context.getLogger().writeLog("Objects deleted", LogLevel.Verbose);

        }
    }
}
