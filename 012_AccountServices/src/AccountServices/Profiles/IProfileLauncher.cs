/*
 * Declares an asynchronous operation that launches the given IProfile.
 */
using Cysharp.Threading.Tasks;
using Ralvania.Profiles;

namespace TalreLin.AccountServices.Profiles
{
    public interface IProfileLauncher
    {
        UniTask LaunchProfile(IProfile profile);
    }
}
