namespace VALROVIA.Backend.UserBackend.Testing
{
    public interface IAuthenticatorStub
    {
        bool Authenticated { get; set; }

        /// <summary>Throws a 401 <see cref="BackendException"/> unless authenticated.</summary>
        void Authenticate();
    }
}
