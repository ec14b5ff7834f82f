/*
 * Delegate calls Select on every access; the result is never cached.
 */
namespace TalreLin.AccountServices.Login
{
    public abstract class Multiplexer<T>
    {
        protected T Delegate => Select();

        protected abstract T Select();
    }
}
