/*
 * Loads an XML integration configuration from the path given as the first argument, builds an
 * IntegrationContext from it, and then runs each top-level element as a task in document order.
 * Each element name is mapped by reflection to a task class, constructed with the element, the
 * context manager and the common parameters, and then its processTask is called. Setup failures
 * print to the console and wait for Enter before exiting with -1. Task failures are logged with
 * their whole inner-exception chain, the context is disposed, and the process exits with -1.
 */
using System;
using System.IO;
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System.Xml.Linq;

namespace SELVANO.SELVANOSuite.ETLTaskWorkbench
{
    /// <summary>
    /// Command line application for running integration tasks defined in the ETL task workbench platform.
    /// Tasks (such as reading and saving data) needed for the integration are defined in a configuration file.
    /// Tasks are executed in the order they are given in XML
    /// Some of the task definitions originate from WebServices API definitions (see WebServicesExtensions). 
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {            
            #region Load the configuration file
            // Without a path nothing can run. ReadLine keeps the console open so the message is
            // seen before the process exits with code -1.
            if (args == null || args.Length < 1 || string.IsNullOrEmpty(args[0]))
            { 
                Console.WriteLine("Configuration file location was not provided as a parameter.");
                Console.ReadLine();
                Environment.Exit(-1);
            }            
            string configurationFileContents = null;
            try
            {
                configurationFileContents = File.ReadAllText(args[0]);
            }
            catch(Exception ex)
            {
                Console.WriteLine("Configuration file could not be read from disk: " + ex.Message);
                Console.ReadLine();
                Environment.Exit(-1);
            }            
            #endregion

            #region Initiate integration settings
            // The null initialisation is needed because the compiler does not treat
            // Environment.Exit as ending the flow, so later uses must see a definitely assigned
            // variable.
            IntegrationConfiguration integrationTasks = null;
            try
            {
                integrationTasks = new IntegrationConfiguration(configurationFileContents);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in reading configuration file xml contents: " + ex.Message);
                Console.ReadLine();
                Environment.Exit(-1);
            }

            // These settings are added after parsing but before the context is built, so the
            // context constructor receives them along with the file's own settings.
            integrationTasks.getSettings().Add(SELVANOWebServicesExtensionsContext.APPLICATION_VERSION_SETTING_NAME, IntegrationContext.APPLICATION_VERSION);
            integrationTasks.getSettings().Add("solutionspecificcustomfunctionsnamespace", IntegrationContext.SOLUTION_SPECIFIC_CUSTOM_FUNCTIONS_NAMESPACE);           
            
            IContextManager integrationContextManager = null;
            try
            {
                integrationContextManager = new IntegrationContext(integrationTasks, integrationTasks.getSettings());
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error initiating interface manager: " + ex.Message);
                Console.ReadLine();
                Environment.Exit(-1);
            }            
            #endregion

            #region Run the configured tasks
            // The logger exists only after the context has been built, so all earlier errors can
            // go only to the console.
            integrationContextManager.getLogger().writeLog("Configuration file \"" + args[0] + "\" read, integration run starting", LogLevel.Information);

            try
            {
                //Read common parameters
                integrationTasks.readCommonParameters(integrationContextManager);

                //Iterate all other than common parameters tasks
                int taskOrder = 1;
                foreach(XElement task in integrationTasks)
                {                    
                    string taskName = task.Name.LocalName;

                    // The commonparameters element was already consumed by readCommonParameters
                    // above, so it is skipped here.
                    if (taskName == "commonparameters") continue; //Skip common parameters since it is not a task

                    // The lookup is case-sensitive and is built from the element name plus "task".
                    // For example, an element named read resolves to IntegrationTasks.readtask.
                    Type taskType = Type.GetType("SELVANO.SELVANOSuite.ETLTaskWorkbench.IntegrationTasks." + taskName + "task");
                    if(taskType == null) throw new Exception("Task \"" + taskName + "\" implementation was not found.");

                    // The argument order must match a constructor of the task class, or
                    // Activator.CreateInstance throws.
                    object[] parameters = { task, integrationContextManager, integrationTasks.getCommonParameters() };

                    integrationContextManager.getLogger().writeLog("Starting task " + taskName + " (task " + taskOrder + ")", LogLevel.Information);

                    IntegrationTaskBase taskInstance;
                    try
                    {
                        // The cast fails for a type that does not derive from IntegrationTaskBase,
                        // and that failure is wrapped below like any processing error.
                        taskInstance = (IntegrationTaskBase)Activator.CreateInstance(taskType, parameters);
                        taskInstance.processTask();                        
                    }
                    catch (Exception ex)
                    {
                        // The original exception is kept as InnerException, so the outer handler
                        // can still log its message and stack trace.
                        throw new Exception("Error occurred when processing task \"" + taskName + "\" (task " + taskOrder + ")", ex);
                    }

                    integrationContextManager.getLogger().writeLog("Task " + taskName + " completed", LogLevel.Information);

                    // The commonparameters element is skipped, so it is never counted: the first
                    // real task is task 1.
                    taskOrder++;
                }
                
                
            }
            catch (Exception ex)
            {
                string errorMessage = "";
                string stackTrace = "";
                // Each message is prepended, so the innermost cause comes first. A wrapped "File
                // not found" therefore logs as "File not found" followed by "Error occurred when
                // processing task ...".
                for(Exception currentEx = ex; currentEx != null; currentEx = currentEx.InnerException)
                {
                    errorMessage = currentEx.Message + "\r\n" + errorMessage;
                    stackTrace = "Stack trace:\r\n" + currentEx.StackTrace + "\r\n\r\n" + stackTrace;
                }
                integrationContextManager.getLogger().writeLog(errorMessage + "\r\n" + stackTrace, LogLevel.Error);
                integrationContextManager.getLogger().writeLog("Integration ending with errors", LogLevel.Information);
                ((IDisposable)integrationContextManager).Dispose();
                // The exit code -1 signals failure to the caller, while the success path returns
                // normally with code 0.
                Environment.Exit(-1);
            }
            #endregion

            //Done without errors
            integrationContextManager.getLogger().writeLog("Integration ended successfully",LogLevel.Information);
            ((IDisposable)integrationContextManager).Dispose();
        }
    }
}
