/*
 * Exception type that carries only a message, passed to the base.
 */
namespace com.ralvania.deeplink {
    public class DeepLinkException : System.Exception {
        public DeepLinkException(string message) : base(message) { }
    }
}
