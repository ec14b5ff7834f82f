using Ralvania.Profiles;
using UnityEngine;

namespace TalreLin.AccountServices.Profiles.Synchronization
{
    /// <summary>
    /// Keeps each app's resources of a profile apart in the cloud storage: "bundle identifier/profile id/resource".
    /// </summary>
    public class ApplicationBundleIdentifierCloudResourcePathProvider : IProfileCloudResourcePathProvider
    {
        public string GetRemoteResourcePath(IProfile profile, string resource)
        {
            return $"{Application.identifier}/{profile.Id}/{resource}";
        }
    }
}
