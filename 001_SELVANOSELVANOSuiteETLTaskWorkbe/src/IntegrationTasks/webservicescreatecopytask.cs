/*
 * Declares a task type for createcopy whose constructor always throws after the base constructor
 * has run. Building a task from such a configuration therefore fails, and its empty processTask is
 * never reached.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;
namespace SELVANO.SELVANOSuite.ETLTaskWorkbench.IntegrationTasks
{
	public class webservicescreatecopytask : IntegrationTaskBase
	{

	    // ==================================================================================
		public webservicescreatecopytask(XElement configuration, IContextManager context, Dictionary<string, object> commonParameters) : base(configuration, context, commonParameters)
		{
		    throw new Exception("createcopy is not implemented");
		} // constructor

		// ==================================================================================
		public override void processTask()
		{

		} // processTask

	} // class

} // namespace
