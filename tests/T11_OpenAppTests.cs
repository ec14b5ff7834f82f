/*
 * Checks OpenApp on Android. Opening another app must produce one URL: its deep link with this
 * app's identifier as referrerApp, plus the extra parameters as query. Opening an AppItem that
 * carries this app's own identifiers must open no URL. The callback is expected to have run, and
 * the platform is reset to LinuxPlayer in finally.
 */
using System.Collections.Generic;
using com.ralvania.familyapp.productdiscovery;
using TellaRel.StudentPass;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class T11_OpenAppTests
    {
        [Fact]
        public void T11_OpenApp_SwitchesToTheOtherAppWithTheReferrer_AndThisAppCallsBack()
        {
            Family.Boot();
            Host.SetPlatform(RuntimePlatform.Android);
            try
            {
                var read = new AppItem { IOSBundleId = "com.ralvania.read", AndroidPackageName = "com.ralvania.read", DeepLink = "ralvaniaread://", FeatureName = "read" };
                var self = new AppItem { IOSBundleId = Application.identifier, AndroidPackageName = Application.identifier, DeepLink = "bignumbers://" };
                bool calledBack = false;

                Family.Manager.OpenApp(read, () => calledBack = true, false, new Dictionary<string, string> { ["userId"] = "u1" });
                // self's bundle id and package name equal Application.identifier, so Assert.Single
                // requires this call to open no second URL.
                Family.Manager.OpenApp(self, () => calledBack = true, false);

                Assert.Equal($"ralvaniaread://?referrerApp={Application.identifier}&userId=u1", Assert.Single(Application.OpenedUrls));
                Assert.True(calledBack);
            }
            finally
            {
                Host.SetPlatform(RuntimePlatform.LinuxPlayer);
            }
        }
    }
}
