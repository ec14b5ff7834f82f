/*
 * Checks app versions against a seed of its own. The seed sets a minimal version of 2.0.0 and
 * lists releases for two platforms. At login the app is shown the outdated notice together with
 * the user-type screen, and no page is opened. IAppReleaseService returns this app's releases for
 * the current platform, one release by platform and version, and a BackendException with status
 * 404 for a release the seed lacks.
 */
using System.IO;
using System.Linq;
using TalreLin.AccountServices.AppVersion.Releases;
using UnityEngine;
using valrovia.ViewSystem;
using VALROVIA.Backend;
using Xunit;
using Zenject;

namespace Tests
{
    public class A13_AppUpdateTests
    {
        // The seed's users, and the releases of the app: 2.0.0 is the oldest that the backend still serves.
        const string Seed = @"{
  ""users"": [ { ""id"": ""student-ada"", ""userName"": ""Ada"", ""type"": ""student"" } ],
  ""apps"": [ { ""bundleId"": ""com.talrelin.bignumbers"", ""minimalVersion"": ""2.0.0"" } ],
  ""releases"": [
    { ""bundleId"": ""com.talrelin.bignumbers"", ""platform"": ""LinuxPlayer"", ""version"": ""1.0.0"", ""releaseDate"": ""2023-09-01"", ""releaseNotes"": ""First release"" },
    { ""bundleId"": ""com.talrelin.bignumbers"", ""platform"": ""LinuxPlayer"", ""version"": ""2.0.0"", ""releaseDate"": ""2024-09-01"", ""releaseNotes"": ""New sync"" },
    { ""bundleId"": ""com.talrelin.bignumbers"", ""platform"": ""Android"", ""version"": ""2.0.0"", ""releaseDate"": ""2024-09-02"", ""releaseNotes"": ""New sync"" }
  ]
}";

        static string SeedFile()
        {
            // CreateTempSubdirectory gives every call its own folder, so the fixed name seed.json
            // never collides between tests.
            string path = Path.Combine(Directory.CreateTempSubdirectory("bignumbers-seed").FullName, "seed.json");
            File.WriteAllText(path, Seed);
            return path;
        }

        [Fact]
        public void A13_AppUpdate_AnOutdatedAppOnlyShowsTheUpdateNoticeOnTheUserTypeScreen()
        {
            Account.Boot(SeedFile());

            Account.LogIn("Student", "student-ada");

            // The update notice and the user-type screen are both visible, and nothing has been
            // opened, so the notice neither replaces the screen nor opens a store page by itself.
            Assert.True(GameObject.Find("Canvas/OutdatedApp").GetComponent<View>().Visible);
            Assert.Empty(Application.OpenedUrls);
            Assert.True(GameObject.Find("Canvas/UserType").GetComponent<View>().Visible);
        }

        [Fact]
        public void A13_AppUpdate_TheReleasesOfThisAppAndPlatformComeFromTheBackend()
        {
            Account.Boot(SeedFile());
            var releases = ProjectContext.Instance.Container.Resolve<IAppReleaseService>();

            // The query uses the running app's identifier and platform, so the two results
            // expected below are the seed's LinuxPlayer rows.
            AppReleaseInfo[] found = Play.Await(releases.GetReleases(Application.identifier, Application.platform.ToString()));
            AppReleaseInfo release = Play.Await(releases.GetRelease(Application.identifier, "Android", "2.0.0"));
            // The Android rows contain only 2.0.0, so asking for Android 1.0.0 throws.
            var missing = Assert.Throws<BackendException>(() => Play.Await(releases.GetRelease(Application.identifier, "Android", "1.0.0")));

            // The order 1.0.0 then 2.0.0 is required, and found[0] must be the first-release row.
            Assert.Equal(new[] { "1.0.0", "2.0.0" }, found.Select(r => r.version));
            Assert.Equal("First release", found[0].releaseNotes);
            // The release date tells the Android 2.0.0 row apart from the LinuxPlayer row of the
            // same version.
            Assert.Equal("2024-09-02", release.releaseDate);
            // StatusCode is cast to int to compare it with the plain 404.
            Assert.Equal(404, (int)missing.StatusCode);
        }
    }
}
