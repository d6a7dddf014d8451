/*
 * Declares the members of the context manager contract that report the expression language and
 * application versions, hand out the web services and modelling clients, and read, write and list
 * named application settings; implementers must also be disposable.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using SELVANO.SELVANOSuite.ExpressionLanguage;

namespace SELVANO.SELVANOSuite.WebServicesExtensions {
    public partial interface IContextManager : IDisposable {
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames")]
        String getExpressionLanguageVersion();
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames")]
        String getApplicationVersion();
        IWebServicesClient getWebServicesClient();
        IModellingClient getModellingClient();
        String getMandatoryNotEmptyApplicationSetting(String settingName);
        /// <summary>
        /// A caller that omits defaultValue passes null.
        /// </summary>
        String getOptionalApplicationSetting(String settingName, String defaultValue=null);
        void setApplicationSetting(String name, String value);
        [SuppressMessage("Microsoft.Design","CA1024:UsePropertiesWhereAppropriate")]
        Dictionary<String,String> getApplicationSettings();
    }
}
