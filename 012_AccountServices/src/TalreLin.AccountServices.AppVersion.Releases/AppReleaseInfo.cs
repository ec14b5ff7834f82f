/*
 * One release as the release service's JSON gives it; JsonUtility fills these public fields by
 * name, all as strings.
 */
using System;

namespace TalreLin.AccountServices.AppVersion.Releases
{
    [Serializable]
    public class AppReleaseInfo
    {
        public string bundleId;
        public string platform;
        public string version;
        public string releaseDate;
        public string releaseNotes;
    }
}
