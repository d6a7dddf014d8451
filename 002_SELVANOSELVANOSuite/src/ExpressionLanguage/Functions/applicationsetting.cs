/*
 * Returns the value of a named application setting from the context. An empty name gives an empty
 * string, and a missing setting, the password setting or the web service session id setting gives
 * null.
 */
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class applicationsetting : ExpressionFunctionBase
    {
        public applicationsetting(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 1, new string[] { "string" }, false)
        {
        }
        public override object evaluate()
        {
            string settingName = (string)parameters[0];
            if (string.IsNullOrEmpty(settingName)) return "";
            if (isCredentialSetting(settingName)) return null;
            return context.getOptionalApplicationSetting(settingName);
        }

        private static bool isCredentialSetting(string settingName)
        {
            // Only this check trims and ignores case, so " Password " is refused too, while the
            // lookup in evaluate uses the name as given.
            string name = settingName.Trim();
            return string.Equals(name, SELVANOWebServicesExtensionsContext.PASSWORD_SETTING_NAME, System.StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, SELVANOWebServicesExtensionsContext.SELVANO_WEB_SERVICES_SESSION_ID_SETTING_NAME, System.StringComparison.OrdinalIgnoreCase);
        }
    }

}
