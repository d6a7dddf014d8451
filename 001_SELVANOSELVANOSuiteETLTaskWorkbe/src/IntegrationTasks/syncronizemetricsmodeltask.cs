/*
 * Runs maintenance steps on each model listed in the comma-separated models property: applying
 * inheritance from base scorecards, refreshing drilldown, and recalculating. The steps are
 * switched by applyinteritance and refreshdrilldown, both on by default, and recalculate, off by
 * default. For each model they run in that order.
 */
using System.Xml.Linq;
using SELVANO.SELVANOSuite.ETLTaskWorkbench;
using SELVANO.SELVANOSuite.ETLTaskWorkbench.IntegrationTasks;
using SELVANO.SELVANOSuite.SELVANOWebServices;
using SELVANO.SELVANOSuite.WebServicesExtensions;
namespace SELVANO.SELVANOSuite.ETLTaskWorkbench.IntegrationTasks
{
	public class syncronizemetricsmodeltask : IntegrationTaskBase
	{

		// ================================================================================== 
		public syncronizemetricsmodeltask(XElement configuration, IContextManager context, System.Collections.Generic.Dictionary<string, object> commonParameters) : base(configuration, context, commonParameters)
		{

		} // constructor


		// ================================================================================== 
		public override void processTask()
		{
			// Empty entries are dropped, so "1,,2" yields two ids; spaces around an id are kept.
			string[] modelIds=getMandatoryPropertyAsString("models").Split(new string[] { ",", }, System.StringSplitOptions.RemoveEmptyEntries);
			context.getLogger().writeLog("Found "+modelIds.Length+" models", LogLevel.Information);
			// Each entry is reduced to a number for the metrics client, so SC.12.0 becomes 12,
			// while the unmodified entry is still used inside the inheritance query.
			foreach (string modelIdStr in modelIds)
			{

				// Cut possible prefix "SC." and suffix ".0" since SELVANO API doesn't use those
				int modelId=int.Parse(modelIdStr.Replace("SC.","").Replace(".0",""));

				if (getOptionalPropertyAsBoolean("applyinteritance", true))
				{
					context.getLogger().writeLog("Start processing inheritance for model id "+modelId, LogLevel.Verbose);

					// Base scorecards of the model are fetched sorted by their order attribute,
					// with the entry as written placed inside brackets.
					ResultSet basescorecards=context.getWebServicesClient().queryObjects("["+modelIdStr+"].scorecard.basescorecard", "", "order", "name", "");
					if (basescorecards.ChildElements!=null)
					{
						foreach (ResultObject basescorecard in basescorecards.ChildElements)
						{
							string id=basescorecard.Id;
							// Only the text after the last dot is kept as the scorecard id, so
							// SC.12.34 yields 34.
							id=id.Substring(id.LastIndexOf(".")+1);
							context.getLogger().writeLog("Processing inheritance for scorecard id "+id, LogLevel.Verbose);
							context.getMetricsClient().applyInheritanceProperties(modelId, int.Parse(id), "APPLY_TO_ATTACHEDSCORECARDS", 1);
						}
					}
				}

				if (getOptionalPropertyAsBoolean("refreshdrilldown", true))
				{
					context.getLogger().writeLog("Processing drilldown for model id "+modelId, LogLevel.Verbose);
					context.getMetricsClient().refreshDrillDown(modelId, 0);
				}

				if (getOptionalPropertyAsBoolean("recalculate", false))
				{
					context.getLogger().writeLog("Processing recalculate for model id "+modelId, LogLevel.Verbose);
					context.getMetricsClient().recalculate(modelId, 0, null);
				}
			}
		} // processTask

	} // class

} // namespace
