/*
 * Declares a callback that receives the URI string of an activated deep link.
 */
using Zenject;

namespace TalreLin.AccountServices.Diagnostics
{
    public interface IDeepLinkListener
    {
        void OnDeepLinkActivated(string uri);
    }
}
