/*
 * Builds the application context for the ETL workbench. Before the base context is constructed,
 * the version and the custom-function namespace are written into the caller's parameter
 * dictionary, and four context services are requested. The constructor body then creates a file
 * logger from the mandatory logfile and loglevel settings, which the base constructor has already
 * received.
 */
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ETLTaskWorkbench
{
	public class IntegrationContext : SELVANOWebServicesExtensionsContext
	{

		public static string APPLICATION_VERSION="1.1.0";
		public static string SOLUTION_SPECIFIC_CUSTOM_FUNCTIONS_NAMESPACE="SELVANO.SELVANOSuite.ETLTaskWorkbench.CustomFunctions";

		public IntegrationContext(IntegrationConfiguration configuration, Dictionary<string, string> applicationParameters): base(appendApplicationSettings(applicationParameters), getEnabledContextServices())
		{
			logger=new FileLogger(getMandatoryApplicationSetting("logfile"), getMandatoryApplicationSetting("loglevel"));
		} // constructor

		/// <summary>
		/// Changes and returns the same dictionary it receives, overwriting any values the caller
		/// put under these two setting names.
		/// </summary>
		private static Dictionary<string,string> appendApplicationSettings(Dictionary<string,string> applicationSettings)
		{
			applicationSettings[APPLICATION_VERSION_SETTING_NAME]=APPLICATION_VERSION;
			applicationSettings[APPLICATION_EXPRESSION_FUNCTIONS_NAMESPACE_SETTING_NAME]=SOLUTION_SPECIFIC_CUSTOM_FUNCTIONS_NAMESPACE;
			return applicationSettings;
		}

		private static ContextService[] getEnabledContextServices()
		{
			List<ContextService> services=new List<ContextService>();
			services.Add(ContextService.ExpressionEngine);
			services.Add(ContextService.WebServices);
			services.Add(ContextService.MetricsClient);
			services.Add(ContextService.ModelingClient);
			return services.ToArray();
		}

	} // class

} // namespace
