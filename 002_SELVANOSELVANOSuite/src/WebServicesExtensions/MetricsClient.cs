using System;
using System.Linq;
using SCClient;

///<summary>
/// Extensions API
///</summary>
namespace SELVANO.SELVANOSuite.WebServicesExtensions {
	/// <summary>
	/// Wraps one lazily created Metrics automation client and at most one open model; every public
	/// call connects and logs in on first use, so instances are not meant to be shared across
	/// threads.
	/// </summary>
	public class MetricsClient : IMetricsClient, IDisposable {
		
		public const int DEFAULT_PORT = 20761;

		//SCClient
		private SCClient.SCApplication client = null; //"instance"
		private SCClient.SCModel model = null;
		private IContextManager context = null;

		//keep track of the model whose id was given as parameter on last function call, so OpenModel isn't called if it is still open
		private int openModelId = 0;

		public MetricsClient(IContextManager context) {
			this.context = context;//pass Context to protect from garbage collection
		}

		//checks client is instantiated and logged in, does nothing if it is
		private void checkClientOpened() {

			if(client == null) {
				// The field is set only once connecting and signing in have succeeded, so a failed
				// attempt is made again on the next call.
				SCClient.SCApplication client = new SCClient.SCApplication();
				int retVal;
				// An empty or missing port setting falls back to DEFAULT_PORT; a non-numeric value
				// makes int.Parse throw before any connection attempt.
				string port = context.getOptionalApplicationSetting("metricsserverport", null);
				if(string.IsNullOrEmpty(port))
					port = "" + DEFAULT_PORT;
				
				try {
					retVal = client.ConnectToServer(context.getOptionalApplicationSetting("servername", ""), int.Parse(port));
				} catch(Exception e) {
					throw new Exception("Error in connecting to Metrics server using following settings; servername: " + context.getOptionalApplicationSetting("servername", "") + ", port: " + port, e);
				}

				checkReturnCode(retVal, "connecting to server");

				//show window or not in metrics clients (visible for debugging)
				string show = context.getOptionalApplicationSetting("showclient", null);
				if(string.IsNullOrEmpty(show))
					show = "0";
				// The showclient setting is passed through as a number, 0 when unset.
				client.SetUIMode(int.Parse(show));

				try {
					retVal = client.Authenticate(context.getOptionalApplicationSetting("username", ""), context.getOptionalApplicationSetting("password", ""), context.getOptionalApplicationSetting("domain", null));
				} catch(Exception e) {
					// Only the password length is written into the message, never the password
					// itself.
					throw new Exception("Error in authenticating to Metrics server using following settings; username: " + context.getOptionalApplicationSetting("username", "") + ", domain: " + context.getOptionalApplicationSetting("domain", "") + ", length of password: " + context.getOptionalApplicationSetting("password", "").Length, e);
				}

				checkReturnCode(retVal, "authenticating to server");
				this.client = client;
			}
		}

		//opens a model by id
		public void openModel(int modelId) {
			checkClientOpened();

			int retVal;
			object model;
			try {
				retVal = client.OpenModel(modelId, out model);
			} catch(Exception e) {
				throw new Exception("Error in Metrics OpenModel", e);
			}

			checkReturnCode(retVal, "opening model by id");

			// The out value arrives as a plain object and must be cast to the model type before
			// model calls can be made.
			this.model = (SCClient.SCModel)model;

		}

		//closes a model
		//if no model is open nothing is done
		private void closeModel() {
			if(model == null)
				return;

			int retVal;
			try {
				retVal = model.CloseModel();
			} catch(Exception e) {
				throw new Exception("Error in Metrics CloseModel", e);
			}

			checkReturnCode(retVal, "closing model");
			// The field is cleared only after a zero return code, so a failed close leaves the old
			// model referenced.
			model = null;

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
				// The id is recorded only after openModel succeeds, so a failed open is retried on
				// the next call.
				openModelId = modelId;
			} else if(openModelId != modelId) {
				closeModel();
				openModel(modelId);
				openModelId = modelId;
			}
		}

		//target object refreshes
		public void refreshDrillDown(int modelId, int targetObjectId) {
			checkModelOpened(modelId);
			// Guards the case where the id bookkeeping says a model is open but the model
			// reference was cleared, for example after Dispose.
			if(model == null)
				throw new Exception("Model is not opened");
			int retVal;
			try {
				retVal = model.RefreshDrillDown(targetObjectId);
			} catch(Exception e) {
				throw new Exception("Error in Metrics RefreshDrillDown", e);
			}

			checkReturnCode(retVal, "RefreshDrillDown (targetObjectId=\"" + targetObjectId + "\")");

		}

		public void applyInheritanceProperties(int modelId, int scorecardId, string applyParameter, int applyWholeChain) {
			checkModelOpened(modelId);
			if(model == null)
				throw new Exception("Model is not opened");

			int retVal;
			try {
				retVal = model.ApplyInheritanceProperties(scorecardId, applyParameter, applyWholeChain);
			} catch(Exception e) {
				throw new Exception("Error in Metrics ApplyInheritanceProperties", e);
			}
			checkReturnCode(retVal, "ApplyInheritanceProperties (scorecardId=\"" + scorecardId + "\", applyParameter=\"" + applyParameter + "\", applyWholeChain=\"" + applyWholeChain + "\")");
		}

		public void recalculate(int modelId, int periodId, object date) {
			checkModelOpened(modelId);
			if(model == null)
				throw new Exception("Model is not opened");

			int retVal;
			try {
				retVal = model.Recalculate(periodId, date);
			} catch(Exception e) {
				throw new Exception("Error in Metrics Recalculate", e);
			}
			checkReturnCode(retVal, "Recalculate (periodId=\"" + periodId + "\", date=\"" + date + "\")");
		}

		//gets the Metrics modelId by model name
		public int getModelIdByName(string modelName) {
			checkClientOpened();
			object models;
			int retVal = client.GetModels(out models);
			checkReturnCode(retVal, "getting models");

			// Always returns 0 whatever the name; only the server call and its return code check
			// take effect.
			return 0;
		}

		//checks return code and throws error if any value is given (returnValue is exportable from SELVANO Metrics API
		private void checkReturnCode(int returnCode, string task) {
			ILogger log = context.getLogger();
			// Capitalises the first letter of the task for the log line, so task must be non-empty
			// or ElementAt throws.
			log.writeLog(task.ElementAt(0).ToString().ToUpper() + task.Substring(1) + " (" + returnCode + ")", LogLevel.Verbose);

			// Any nonzero code is treated as failure; the code has already been logged at Verbose
			// level before this throws.
			if (returnCode != 0) {
                throw new Exception("SELVANO Metrics Client returned an error code " + returnCode + ". Error occurred when " + task + ". (http://kb.vendor.example/release2015-1/index.html?returnvalues.htm)");
			}
		}

		//notice that while the interface object itself dies, the dll object lives on and keeps the model and client alive. closeModel method could also be used.
		public void Dispose() {
			if(client != null) {
				client.Quit();
			}
			model = null;
			client = null;
		}

	}
}
