using Cysharp.Threading.Tasks;

namespace TalreLin.AccountServices.AppVersion.Releases
{
    /// <summary>
    /// Release lookups are keyed by bundle id and narrowed step by step: all platforms, then one
    /// platform, then one exact version. Every lookup is asynchronous. The two list calls return
    /// arrays and the last returns a single entry.
    /// </summary>
    public interface IAppReleaseService
    {
        /// <summary>
        /// Gets releases for all platforms for an app.
        /// </summary>
        /// <param name="bundleId">Bundle Id of the app.</param>
        /// <returns>All release entries for all platforms.</returns>
        UniTask<AppReleaseInfo[]> GetReleases(string bundleId);

        /// <summary>
        /// Gets releases for a specific platform for an app.
        /// </summary>
        /// <param name="bundleId">Bundle Id of the app.</param>
        /// <param name="platform">Platform to check releases for.</param>
        /// <returns>All release entries for the given platforms.</returns>
        UniTask<AppReleaseInfo[]> GetReleases(string bundleId, string platform);

        /// <summary>
        /// Gets the release details for the given argument.
        /// </summary>
        /// <param name="bundleId">Bundle Id of the app.</param>
        /// <param name="platform">Platform for which to get the version release.</param>
        /// <param name="version">Version number of the release.</param>
        UniTask<AppReleaseInfo> GetRelease(string bundleId, string platform, string version);
    }
}
