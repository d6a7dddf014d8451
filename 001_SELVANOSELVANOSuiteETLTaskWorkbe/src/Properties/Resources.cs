using System.IO;

namespace SELVANO.SELVANOSuite.ETLTaskWorkbench.Properties
{
    /// <summary>
    /// Resources embedded in the program
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The XML schema of a configuration file
        /// </summary>
        internal static string IntegrationConfigurationSchema
        {
            get
            {
                using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("IntegrationConfigurationSchema.xsd"))
                using (StreamReader reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
