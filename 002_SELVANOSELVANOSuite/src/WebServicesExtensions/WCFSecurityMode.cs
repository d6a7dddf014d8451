/*
 * Lists WCF security modes, with notconfigured as an extra member.
 */
namespace SELVANO.SELVANOSuite.WebServicesExtensions {
    public enum WCFSecurityMode {
        none,
        message,
        transport,
        transportwithmessagecredential,
        notconfigured
    }
}
