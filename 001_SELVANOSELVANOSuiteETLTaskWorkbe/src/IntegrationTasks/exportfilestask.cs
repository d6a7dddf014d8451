/*
 * Writes the binary content of an attribute of source objects to files, one file per object. The
 * source objects come either from a web-service query, when "sourcequery" is non-empty, or from
 * the rows of the "sourcedataset" property. Each object becomes a dictionary of fields. For each
 * object, row properties are evaluated again, so the object id, attribute, path and file name can
 * all depend on that object. The binary data is then fetched and written to disk. The first
 * exception stops the whole task, and objects after it are not processed.
 */
using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.SELVANOWebServices;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace SELVANO.SELVANOSuite.ETLTaskWorkbench.IntegrationTasks
{
    public class exportfilestask : IntegrationTaskBase
    {
        public exportfilestask(XElement configuration, IContextManager context, Dictionary<string, object> commonParameters) : base(configuration, context, commonParameters)
        {

        }

        public override void processTask()
        {
            List<Dictionary<string, object>> sourceObjects = new List<Dictionary<string, object>>();

            // A non-empty query string selects the query path. An absent or empty one falls back
            // to the dataset. A value that is not a string throws in the getter.
            string sourceQuery = getOptionalPropertyAsString("sourcequery", "");
            if (!string.IsNullOrEmpty(sourceQuery))
            {
                ResultSet result = null;
                try
                {
                    // Each of the five arguments is a string property, and a missing property is
                    // passed as "".
                    result = context.getWebServicesClient().queryObjects(
                        getOptionalPropertyAsString("sourcequery", ""),
                        getOptionalPropertyAsString("sourcecriteria", ""),
                        getOptionalPropertyAsString("sourcesortby", ""),
                        getOptionalPropertyAsString("sourceattributes", ""),
                        getOptionalPropertyAsString("sourceoptions", ""));
                }
                catch (Exception e)
                {
                    throw new Exception("Error occurred when running source query", e);
                }

                // A null result or a result with no children leaves the list empty, so the loop
                // below writes nothing.
                if (result != null && result.ChildElements != null)
                {
                    foreach (ResultObject resObject in result.ChildElements)
                    {
                        Dictionary<string, object> sourceObject = new Dictionary<string, object>();
                        // The id is stored first, so a returned attribute named "id" overwrites
                        // it.
                        sourceObject["id"] = resObject.Id;
                        if (resObject.ChildElements != null)
                        {
                            foreach (ValueElement val in resObject.ChildElements)
                            {
                                sourceObject[val.Name] = val.Value;
                            }
                        }
                        sourceObjects.Add(sourceObject);
                    }
                }
            }
            else
            {
                DataSet dataSet = getOptionalPropertyAsDataSet("sourcedataset", null);
                if (dataSet == null)
                {
                    throw new Exception("Either \"sourcequery\" or \"sourcedataset\" must be defined");
                }
                for (int i = 0; i < dataSet.rowsCount(); i++)
                {
                    // Each dataset row is added as a dictionary, so both sources give the
                    // per-object loop below the same shape.
                    sourceObjects.Add(dataSet.getRowAsDictionary(i));
                }
            }

            context.getLogger().writeLog("Found " + sourceObjects.Count + " source objects", LogLevel.Verbose);

            for (int i = 0; i < sourceObjects.Count; i++)
            {
                Dictionary<string, object> args = new Dictionary<string, object>();
                // A header property replaces a common parameter of the same name, and source
                // object fields override both.
                foreach (string key in commonParameters.Keys)
                {
                    args.Add(key, commonParameters[key]);
                }
                foreach (string key in headerProperties.Keys)
                {
                    args[key] = headerProperties[key];
                }
                foreach (string key in sourceObjects[i].Keys)
                {
                    args[key] = sourceObjects[i][key];
                }
                // Clears the row properties and evaluates them against these arguments. The
                // getters below then find the row properties before the header properties.
                args = evaluateRowProperties(args);

                // Throws if the property exists in neither row nor header properties, or if it is
                // not a string.
                string objectId = getMandatoryPropertyAsString("getbinarydataobjectid");
                string attributeName = getMandatoryPropertyAsString("getbinarydataattribute");
                string options = getOptionalPropertyAsString("getbinarydataoptions", "");

                BinaryData data = context.getWebServicesClient().getBinaryData(objectId, attributeName, options);

                string filePath = getMandatoryPropertyAsString("filepath");
                // Appends a separator when one is missing. For example, "C:\out" with "a.pdf"
                // gives "C:\out/a.pdf", while "C:\out\" stays as it is.
                if (!filePath.EndsWith("/") && !filePath.EndsWith("\\"))
                {
                    filePath = filePath + "/";
                }
                string filename = getMandatoryPropertyAsString("filename");
                string filePathWithName = filePath + filename;

                // Null or zero-length content creates no file. It is only logged, and the loop
                // goes on to the next object.
                if (data.Content == null || data.Content.Length == 0)
                {
                    context.getLogger().writeLog("Embedded attachment was not written to a file because it has no content, embedded attachment object id=" + objectId, LogLevel.Information);
                }
                else
                {

                    context.getLogger().writeLog("Writing file: " + filePathWithName, LogLevel.Verbose);
                    try
                    {
                        // Creates the file or overwrites an existing one. A failure is rethrown
                        // with the path and object id, and files already written stay on disk.
                        File.WriteAllBytes(filePathWithName, data.Content);
                    }
                    catch (Exception e)
                    {
                        throw new Exception("Writing following file failed: " + filePathWithName + ", embedded attachment object id=" + objectId, e);
                    }
                    context.getLogger().writeLog("File written successfully", LogLevel.Verbose);
                }
            }
        }
    }

}
