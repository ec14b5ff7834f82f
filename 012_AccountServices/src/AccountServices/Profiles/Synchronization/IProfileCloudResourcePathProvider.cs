/*
 * Maps a profile and a resource name to a remote resource path string.
 */
using Ralvania.Profiles;

namespace TalreLin.AccountServices.Profiles.Synchronization
{
    public interface IProfileCloudResourcePathProvider
    {
        string GetRemoteResourcePath(IProfile profile, string resource);
    }
}
