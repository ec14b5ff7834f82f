/*
 * Launch tests. Booting must sign in a stub user without game access and land on the purchase menu
 * with its Continue button shown. Offline, GoToTellaRelIntro must go to the intro puzzle only when
 * hadAccessToGameLastTimeOnline is true, and to the purchase menu otherwise.
 */
using Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class T1_LaunchTests
    {
        [Fact]
        public void T1_Launch_SignsInAStubUserWithoutAccess_AndOpensThePaywall()
        {
            Family.Boot();

            Assert.True(Family.Manager.LoginAccessController.LoggedIn);
            Assert.True(Family.Manager.Session.Data.IsStubUser);
            Assert.False(Family.Manager.AccessService.HasAccessToGame);
            Assert.Equal("TellaRelPurchaseMenu", SceneManager.GetActiveScene().name);
            Assert.True(Account.Shows("Canvas/PurchaseMenu/PurchaseFlowController/SellingPointsViewController/Screen/Continue"));
        }

        [Fact]
        public void T1_Launch_Offline_ContinuesToTheGameOnlyIfTheUserHadAccessLastTimeOnline()
        {
            Family.Boot();
            // Going offline leaves only the saved flag to decide where GoToTellaRelIntro leads.
            Host.SetOnline(false);

            // The flag is set directly on the session data before each call, so one booted app is
            // checked with both values.
            Family.Manager.Session.Data.hadAccessToGameLastTimeOnline = true;
            Family.Manager.GoToTellaRelIntro();
            Host.RunFrames(200);
            Assert.Equal("ScIntroPuzzle", SceneManager.GetActiveScene().name);

            Family.Manager.Session.Data.hadAccessToGameLastTimeOnline = false;
            Family.Manager.GoToTellaRelIntro();
            Host.RunFrames(200);
            Assert.Equal("TellaRelPurchaseMenu", SceneManager.GetActiveScene().name);
        }
    }
}
