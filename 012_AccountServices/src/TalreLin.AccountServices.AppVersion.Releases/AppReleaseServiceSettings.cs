/*
 * Chooses the release source; url is read only when the stub is off.
 */
using System;

namespace TalreLin.AccountServices.AppVersion.Releases
{
    [Serializable]
    public class AppReleaseServiceSettings
    {
        public bool useStub;
        public string url;
        public AppReleaseInfo[] stubReleases = new AppReleaseInfo[0];
    }
}
