using System;
using System.Collections.Generic;
using SELVANO.SELVANOSuite.ExpressionLanguage;

/// <summary>
/// Enum for <see cref="SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager"/>. One of these service types is returned when using <see cref="SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager.getService(ContextService)"/>.
/// </summary>
public enum ContextService
{
    /// <summary>
    /// getService takes these values. The values are implicit, starting at 0 for WebServices, so a
    /// caller passing a number depends on this order.
    /// </summary>
    WebServices,
    /// <summary>
    /// Implicit value 1. Inserting or reordering members shifts every value after it.
    /// </summary>
    MetricsClient,
    /// <summary>
    /// Implicit value 2.
    /// </summary>
    ModelingClient,
    /// <summary>
    /// Implicit value 3.
    /// </summary>
    Logger,
    /// <summary>
    /// Implicit value 4.
    /// </summary>
    ExpressionEngine,
    /// <summary>
    /// Implicit value 5. New services appended after this keep the existing values stable.
    /// </summary>
    FileStore
}

namespace SELVANO.SELVANOSuite.WebServicesExtensions
{
    /// <summary>
    /// <para>
    /// IContextManager provides context for the database related to the custom code and access to several SELVANO services.
    /// </para>
    /// 
    /// <para>
    /// What is the context related to the custom code? For example if the custom code is a measure, then this context is the database 
    /// of which scores are being solved. If the custom code is part of certain component which doesn't handle the scoring process
    /// but some other reporting related activity then the context is this targeted database. If the custom code is not part of any 
    /// architectural component such as a measure or a web service, then the context is the default database and the database
    /// of logged-in user.
    /// </para>
    /// 
    /// <para>
    /// Contextual connection is always in use because it is the context of code and needs to be bound to some certain database so that
    /// other custom components can behave as expected. 
    /// </para>
    /// 
    /// <para>
    /// For custom components which are not targeted to use any certain database but to the logged in user's database inside the SELVANO Navigator software a non-contextual web services access setting is available, see @WsNonContextual.
    /// </para>
    /// 
    /// <para>
    /// Why non-contextual access is really needed? For example the SELVANO Processes currently allows triggering custom components' code but doesn't have a way to communicate to a certain database so that default database is used, meaning that no contextual connection is available. 
    /// </para>
    /// 
    /// <para>
    /// For how to use this context manager, see the custom components developer's guide:
    /// 
    /// 1) for custom measure example see 3.5.2. 
    /// 2) for function example see 3.5.9.
    /// 
    /// For programming examples showing the use of different services, see the custom components pocket guide.
    ///
    /// For full SELVANO Web Services API, see the Web Services API documentation.
    /// </para>
    /// </summary>
    public partial interface IContextManager
    {
        /// <summary>
        /// Initialize Web Services client.
        /// Instance of <see cref="IWebServicesClient"/>
        /// </summary>
        void initWebServicesClient();

        /// <summary>
        /// Retrieve <see cref="IMetricsClient"/>.
        /// </summary>
        /// <returns><see cref="IMetricsClient"/></returns>
        IMetricsClient getMetricsClient();

        /// <summary>
        /// Retrieve <see cref="IModellingClient"/>.
        /// </summary>
        /// <returns><see cref="IModellingClient"/></returns>
        IModellingClient getModelingClient();

        /// <summary>
        /// Retrieve <see cref="ILogger"/>.
        /// </summary>
        /// <returns><see cref="ILogger"/></returns>
        ILogger getLogger();

        /// <summary>
        /// <para>
        /// Details about expression language at SELVANO S#. For examples see the user's guide:
        /// </para>
        /// <para>
        /// 5.1 Expression basics
        /// 5.2 Expression functions
        /// </para>
        /// <para>
        /// Retrieve IExpressionEngine for providing support for expressions written in SELVANO Expression Language. This can be 
        /// </para>
        /// <para>
        /// For examples of use cases related to expression engine, see chapter 3.5.8 SELVANO Expression Language section of
        /// the custom components developer's guide
        /// </para> 
        /// <para>
        /// or the slides starting from slide #63 of the custom components pocket guide.
        /// </para>
        /// </summary>
        /// <returns><see cref="IExpressionEngine"/></returns>
        IExpressionEngine getExpressionEngine();

        /// <summary>
        /// <para>
        /// SELVANO custom components which are executed from the file system have no mechanism to create new files as output to SELVANO Navigator.
        /// Therefore FileStore provides a mechanism to create files and handles only files which have previously been created by using
        /// FileStore (custom component's local files cannot be accessed through this mechanism).
        /// </para>
        /// 
        /// <para>
        /// See the custom components developer's guide, chapter 3.5.10 File store
        /// </para>
        /// </summary>
        /// <returns><see cref="IFileStore"/></returns>
        IFileStore getFileStore();	
        
        /// <summary>
        /// <para> Generic way to get any service by ordinal.</para>
        /// 
        /// <para>
        /// For right ordinal values, see <see cref="ContextService"/>
        /// </para>
        /// </summary>
        /// <param name="service">Service ordinal, which is <see cref="ContextService"/></param>
        /// <returns> Service that the ordinal points to.</returns>
        object getService(ContextService service);

        /// <summary>
        /// Retrieve user's given parameter value as integer.
        /// </summary>
        /// <param name="parameterName">Parameter name String.</param>
        /// <param name="errorIfEmpty">True to throw an exception if the value was not given.</param>
        /// <returns></returns>
        Int64 getParameterValueAsInteger(string parameterName, bool errorIfEmpty = false);

        /// <summary>
        /// Retrieve user's given parameter value as raw string.
        /// </summary>
        /// <param name="parameterName">Parameter name String.</param>
        /// <param name="errorIfEmpty">True to throw an exception if the value was not given.</param>
        /// <returns></returns>
        String getParameterValueAsMultiple(string parameterName, bool errorIfEmpty = false);
        /// <summary>
        /// <para>
        /// Retrieve user's given parameter value as string. Triple character '{}{}{}' separator is used to separate multiple selections.
        /// </para>
        /// </summary>
        /// <param name="parameterName">Parameter name String.</param>
        /// <param name="errorIfEmpty">True to throw an exception if the value was not given.</param>
        /// <returns></returns>
        String getParameterValueAsQuotedMultipleString(string parameterName, bool errorIfEmpty = false);
        /// <summary>
        /// <para>
        /// Retrieve user's given parameter value as string list.
        /// </para>
        /// </summary>
        /// <param name="parameterName">Parameter name String.</param>
        /// <param name="errorIfEmpty">True to throw an exception if the value was not given.</param>
        /// <returns></returns>
        List<string> getParameterValueAsMultipleList(string parameterName, bool errorIfEmpty = false);
        /// <summary>
        /// Retrieve user's given parameter value as string.
        /// </summary>
        /// <param name="parameterName">Parameter name String.</param>
        /// <param name="errorIfEmpty">True to throw an exception if the value was not given.</param>
        /// <returns></returns>
        string getParameterValueAsString(string parameterName, bool errorIfEmpty = false);
        /// <summary>
        /// Retrieve user's given parameter value as double.
        /// </summary>
        /// <param name="parameterName">Parameter name String.</param>
        /// <param name="errorIfEmpty">True to throw an exception if the value was not given.</param>
        /// <returns></returns>
        double? getParameterValueAsDouble(string parameterName, bool errorIfEmpty = false);
        /// <summary>
        /// Retrieve user's given parameter value as a parsed expression.
        /// </summary>
        /// <param name="parameterName">Parameter name String.</param>
        /// <param name="errorIfEmpty">True to throw an exception if the value was not given.</param>
        /// <returns></returns>
        IExpression getParameterValueAsExpression(string parameterName, bool errorIfEmpty = false);

        /// <summary>
        /// Retrieve trigger model version.
        /// </summary>
        /// <returns></returns>
        int? getTriggerModelVersion();

        /// <summary>
        /// Retrieve parameter element as string list.
        /// </summary>
        /// <param name="elementName">Setting element name</param>
        /// <returns></returns>
		List<string> getParameterSetAsMultipleList(string elementName);

        /// <summary>
        /// Retrieve setting with the given name (the same also for mandatory, non-empty settings).
        /// </summary>
        /// <param name="settingName">Settings' element name, whose value to retrieve.</param>
        /// <returns></returns>
        string getApplicationSetting(string settingName);

        /// <summary>
        /// Retrieve setting with the given name (the same also for non-empty settings).
        /// </summary>
        /// <param name="settingName">Settings' element name, whose value to retrieve.</param>
        /// <returns></returns>
        string getMandatoryApplicationSetting(string settingName);
    }
}
