/*
 * Checks that the installed-app check reports the game's own package as installed.
 */
using VALROVIA.AppsInstalled;
using Xunit;

namespace Tests
{
    public class P12_InstalledAppsTests
    {
        [Fact]
        public void P12_InstalledApps_StandaloneBuildCountsTheAppInstalled()
        {
            Assert.True(AppInstalledChecker.IsAppInstalled("com.ralvania.bignumbers"));
        }
    }
}
