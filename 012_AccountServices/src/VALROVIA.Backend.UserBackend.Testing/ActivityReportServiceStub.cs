namespace VALROVIA.Backend.UserBackend.Testing
{
    /// <summary>
    /// The activity reports over the backend stubs. Only the 001 AOT linker names it, with no member beyond its constructor.
    /// </summary>
    public class ActivityReportServiceStub
    {
        private readonly IBackendStub backend;
        private readonly IAuthenticatorStub authenticator;
        private readonly INetworkStub network;

        public ActivityReportServiceStub(IBackendStub backend, IAuthenticatorStub authenticator, INetworkStub network)
        {
            this.backend = backend;
            this.authenticator = authenticator;
            this.network = network;
        }
    }
}
