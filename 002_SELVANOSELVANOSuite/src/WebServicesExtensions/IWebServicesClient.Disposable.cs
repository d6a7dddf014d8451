namespace SELVANO.SELVANOSuite.WebServicesExtensions {
    /// <summary>
    /// Wrapper around the suite web service. It can report its session id, and the passedsession
    /// sign-in mode reuses an existing session.
    /// </summary>
    public partial interface IWebServicesClient : System.IDisposable {
    }
}
