/*
 * Lists three ways to authenticate: password, Windows, or a passed session.
 */
namespace SELVANO.SELVANOSuite.WebServicesExtensions {
    public enum SELVANOAuthenticationMode {
        password,
        windows,
        passedsession
    }
}
