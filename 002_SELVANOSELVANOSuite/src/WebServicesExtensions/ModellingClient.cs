using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;


///<summary>
/// Extensions API
///</summary>
namespace SELVANO.SELVANOSuite.WebServicesExtensions {
	/// <summary>
	/// Same lazy connect-and-authenticate pattern as the Metrics client, for the modelling server;
	/// switching models saves the previous one first.
	/// </summary>
	public class ModellingClient : IModellingClient, IDisposable {

		//DEFAULT VALUE: type override if no port is given in settings
		public const int DEFAULT_PORT = 4251;

		//ProGuide model and client
		private proguide.PGApplication client = null; //or "instance"
		private proguide.PGModel model = null;
		private IContextManager context = null;


		//keep track of the model whose id was given as parameter on last function call, so OpenServerModel isn't called if it is still open
		private int openModelId = 0;

		public ModellingClient(IContextManager context) {
			this.context = context;//pass Context to protect from garbage collection
		}


		//checks client is instantiated and logged in, does nothing if it is
		private void checkClientOpened() {

			if(client == null) {
				// The field is set only once connecting and signing in have succeeded, so a failed
				// attempt is made again on the next call.
				proguide.PGApplication client = new proguide.PGApplication();
				string port = context.getOptionalApplicationSetting("modellingserverport", null);
				if(string.IsNullOrEmpty(port))
					port = "" + DEFAULT_PORT;
				int retVal = -1;
				try {
					retVal = client.ConnectToServer(context.getOptionalApplicationSetting("servername", ""), int.Parse(port));
				} catch(Exception e) {
					throw new Exception("Error in connecting to BizArchitecture server using following settings; servername: " + context.getOptionalApplicationSetting("servername", "") + ", port: " + port, e);
				}
				checkReturnCode(retVal, "connecting to server");

				//show window or not in metrics clients (visible for debugging)
				string show = context.getOptionalApplicationSetting("showclient", null);
				if(string.IsNullOrEmpty(show))
					show = "0";
				// A setting of 1 shows the client (UIMode.Normal); anything else hides it.
				client.SetUIMode(int.Parse(show) == 1 ? proguide.UIMode.Normal : proguide.UIMode.None);
				try {
				// Unlike the Metrics client, an unset domain is sent as an empty string, not null.
				retVal = client.Authenticate(context.getOptionalApplicationSetting("username", ""), context.getOptionalApplicationSetting("password", ""), context.getOptionalApplicationSetting("domain", ""));
				} catch(Exception e) {
					throw new Exception("Error in authenticating to BizArchitecture server using following settings; username: " + context.getOptionalApplicationSetting("username", "") + ", domain: " + context.getOptionalApplicationSetting("domain", "") + ", length of password: " + context.getOptionalApplicationSetting("password", "").Length, e);
				}
				checkReturnCode(retVal, "authenticating to server");
				this.client = client;
			}
		}

		//opens model by id
		public void openModel(int modelId) {
			// Any model still open is closed with save=1 before opening another, so pending edits
			// to it are kept. A client not yet connected is connected first.
			checkClientOpened();
			closeModel(1);
			object model;
			int retVal;
			try {
				retVal = client.OpenServerModel(modelId, out model);
			} catch(Exception e) {
				throw new Exception("Error in Modeling client OpenServerModel", e);
			}
			checkReturnCode(retVal, "opening server model");

			this.model = (proguide.PGModel)model;
			// openModel sets openModelId itself, so the assignments after it in checkModelOpened
			// repeat the same value.
			openModelId = modelId;
		}

		//closes the model
		//Note: if no model is open, nothing is done
		private void closeModel(int save) {
			if(model == null)
				return;
			int retVal;
			try {
				retVal = model.CloseModel(save);
			} catch(Exception e) {
				throw new Exception("Error in Modeling client CloseModel", e);
			}
			checkReturnCode(retVal, "closing model");

			model = null;
			// Resetting the id makes the next checkModelOpened reopen the requested model instead
			// of assuming it is still open.
			openModelId = 0;
		}

		//closes the model without saving any changes
		public void closeModelWithoutSaving() {
			// Discards unsaved edits; the next model call reopens the model from the server.
			closeModel(0);
		}

		//checks that a model is opened and is the correct one, does nothing if it is
		//also keeps track of the last modelId
		private void checkModelOpened(int modelId) {
			checkClientOpened();

			//if calling function recalculateEngine, user can give the parameter as zero and is simply current model
			if(modelId == 0 && openModelId != 0) {
				//do nothing
			} else if(openModelId == 0) {
				openModel(modelId);
				openModelId = modelId;
			} else if(openModelId != modelId) {
				closeModel(1);
				openModel(modelId);
				openModelId = modelId;
			}
		}

		//creates element in model, returns id
		public int createElement(int modelId, string typename, string elementName, string parameters) {

			checkModelOpened(modelId);

			object elementId = null;

			int retVal;
			try {
				retVal = model.CreateElement(typename, elementName, parameters, ref elementId);
			} catch(Exception e) {
				throw new Exception("Error in Modeling client CreateElement", e);
			}

			checkReturnCode(retVal, "creating element (typename=\"" + typename + "\", name=\"" + elementName + "\", parameters=\"" + parameters + "\")");

			// The unboxing cast assumes the server returns the id boxed as an int; any other type
			// throws InvalidCastException.
			return (int)elementId;
		}

		//creates instance of an element, returns the full name
		public string createInstance(int modelId, int elementId, string parameters) {

			checkModelOpened(modelId);

			int retVal;
			object fullName = null;
			try {
				retVal = model.CreateInstance(elementId, parameters, ref fullName);
			} catch(Exception e) {
				throw new Exception("Error in Modeling client CreateInstance", e);
			}
			checkReturnCode(retVal, "creating element instance for elementId=\"" + elementId + "\" with parameters \"" + parameters + "\"");

			return (string)fullName;
		}

		//set property by element id and property name
		public void setProperty(int modelId, int elementId, string propertyName, object value) {

			checkModelOpened(modelId);

			int retVal;
			try {
				retVal = model.SetProperty(elementId, propertyName, value);
			} catch(Exception e) {
				throw new Exception("Error in Modeling client SetProperty", e);
			}

			//string for task description
			string valueString = "";
			// Only strings and int[,] values get a readable form in the log; any other value type
			// is logged as an empty string.
			if(value is string) {
				valueString = (string)value;
			} else if(value is int[,]) {
				int[,] valueMatrix = (int[,])value;
				List<string> valueArray = new List<string>();
				// Length counts every cell, so dividing by 3 gives the row count for a
				// three-column matrix; for example a 2x3 matrix logs "(a,b,c),(d,e,f)".
				for(int i = 0; i < valueMatrix.Length / 3; i++) {
					valueArray.Add("(" + valueMatrix[i, 0] + "," + valueMatrix[i, 1] + "," + valueMatrix[i, 2] + ")");
				}
				valueString = string.Join(",", valueArray.ToArray());

			}

			checkReturnCode(retVal, "setting property (elementId=\"" + elementId + "\", property=\"" + propertyName + "\", value=\"" + valueString + "\")");

		}

		//get property by element id and property name
		public object getProperty(int modelId, int elementId, string propertyName) {
			checkModelOpened(modelId);

			int retVal;
			object value;
			try {
				retVal = model.GetProperty(elementId, propertyName, out value);
			} catch(Exception e) {
				throw new Exception("Error in Modeling client GetProperty", e);
			}

			checkReturnCode(retVal, "getting property (elementId=\"" + elementId + "\", property=\"" + propertyName + "\")");
			return value;
		}

		//delete element by id, returns id
		public int deleteElement(int modelId, int elementId, string parameters) {
			checkModelOpened(modelId);

			int retVal;
			try {
				retVal = model.DeleteElement(elementId, parameters);
			} catch(Exception e) {
				throw new Exception("Error in Modeling client DeleteElement", e);
			}

			checkReturnCode(retVal, "deleting element (elementId=\"" + elementId + "\", parameters=\"" + parameters + "\")");

			return elementId;
		}

		//saves model
		public void saveModel() {
			// Does nothing when no model is open; unlike the other calls, a COM exception here is
			// not wrapped.
			if(model == null)
				return;
			int retVal = model.SaveModel();
			checkReturnCode(retVal, "saving model");
		}

		//gets the Modelling modelId by model name from server open models
		public int getModelIdByName(string modelName) {
			checkClientOpened();
			object serverModels;
			int retVal;
			try {
				retVal = client.GetServerModels(out serverModels);
			} catch(Exception e) {
				throw new Exception("Error in Modeling client GetServerModels", e);
			}

			checkReturnCode(retVal, "getting server models");
			// Each row of the returned table is read as 14 columns, with the name in column 9 and
			// the id in column 1; rows/Length/14 gives the row count.
			object[,] serverModelRows = (object[,])serverModels;
			for(int i = 0; i < (serverModelRows.Length / 14); i++) {
				string currentName = (string)serverModelRows[i, 9];
				// The first exact, case-sensitive name match wins.
				if(currentName == modelName) {
					return (int)serverModelRows[i, 1];
				}
			}

			throw new Exception("model with name \"" + modelName + " \" was not found");
		}


		//checks return code and throws error if any value is given (returnValue is exportable from SELVANO BizArchitecture API)
		private void checkReturnCode(int returnCode, string task) {
            ILogger log = context.getLogger();
            log.writeLog(task.ElementAt(0).ToString().ToUpper() + task.Substring(1) + " (" + returnCode + ")", LogLevel.Verbose);
            if (returnCode != 0) {
                throw new Exception("SELVANO Modelling Client returned an error code " + returnCode + ". Error occurred when " + task + ". (http://kb.vendor.example/release2016-1/index.html?returnvalues.htm)");
            }
		}

		public void Dispose() {
			if(client != null) {
				int retVal = client.Quit(0);
				// A nonzero code from Quit throws before the fields below are cleared, so a failed
				// Dispose keeps the client referenced.
				checkReturnCode(retVal, "closing client");
			}
			model = null;
			client = null;
			openModelId = 0;
        }


        /// <summary>
        /// Returns a string representation of a parameters dictionary that can be passed to a Modeling client as such. Does not check the content of the dictionary, it must be string for string.
        /// </summary>
        /// <param name="inputDictionary">E.g. new Dictionary<string, string>(){{"language","1"},{"name","test element"}};</param>
        /// <returns>string returnValue = "language=1;name=test element"</returns>
        public static string parametersDictionaryToString(Dictionary<string, string> inputDictionary)
        {

            List<string> keyValueArray = new List<string>();
            // Keys appear in the dictionary's enumeration order. Values are not escaped, so a ';'
            // or '=' inside a key or value changes how the string splits. An empty dictionary
            // gives an empty string.
            foreach (string key in inputDictionary.Keys)
            {
                keyValueArray.Add(key + "=" + inputDictionary[key]);
            }

            return string.Join(";", keyValueArray.ToArray());

        }

    }
}
