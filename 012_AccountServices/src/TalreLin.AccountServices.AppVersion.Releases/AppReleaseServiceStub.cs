/*
 * Answers release queries from the settings' stubReleases without any request. It filters by exact
 * string match on bundle, then platform, then version, the same keys that make up the HTTP paths.
 */
using System.Linq;
using Cysharp.Threading.Tasks;
using System.Net;
using VALROVIA.Backend;
using Zenject;

namespace TalreLin.AccountServices.AppVersion.Releases
{
    /// <summary>
    /// The releases listed in the settings.
    /// </summary>
    public class AppReleaseServiceStub : IAppReleaseService
    {
        [Inject] private AppReleaseServiceSettings settings;

        public UniTask<AppReleaseInfo[]> GetReleases(string bundleId)
        {
            return UniTask.FromResult(settings.stubReleases.Where(r => r.bundleId == bundleId).ToArray());
        }

        public UniTask<AppReleaseInfo[]> GetReleases(string bundleId, string platform)
        {
            return UniTask.FromResult(settings.stubReleases.Where(r => r.bundleId == bundleId && r.platform == platform).ToArray());
        }

        public UniTask<AppReleaseInfo> GetRelease(string bundleId, string platform, string version)
        {
            // With duplicates the first match wins. A missing release fails the task with a
            // NotFound BackendException, as a 404 status does in the HTTP service; the array
            // queries return an empty array instead.
            var release = settings.stubReleases.FirstOrDefault(r => r.bundleId == bundleId && r.platform == platform && r.version == version);
            return release != null
                ? UniTask.FromResult(release)
                : UniTask.FromException<AppReleaseInfo>(new BackendException(HttpStatusCode.NotFound, $"No release {version} of {bundleId} for {platform}"));
        }
    }
}
