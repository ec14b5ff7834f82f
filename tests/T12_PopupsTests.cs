/*
 * Tests the two purchase popups shown over the intro puzzle scene. The locked-for-trial popup
 * emits whether the user chose to buy. Buying sets the purchase flow entry point to "Locked
 * Feature Paywall" and loads the purchase menu. On the free-play popup, Cancel runs
 * actionPlayForFree and stays in the scene, while OK opens the purchase menu with the "Freemium
 * Upsale Prompt" entry point.
 */
using TellaRel.PurchaseMenu;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class T12_PopupsTests
    {
        [Fact]
        public void T12_Popups_LockedForTrial_BuyOpensTheLockedFeaturePaywall()
        {
            Family.Boot();
            SceneManager.LoadScene("ScIntroPuzzle");
            Host.RunFrames(10);
            // The nullable starts as null so the assertions can tell "not reported" apart from a
            // reported false.
            bool? bought = null;

            Family.Manager.ShowLockedForTrialPopup().Subscribe(b => bought = b);
            Host.RunFrames(30);
            Assert.Equal("This part is locked during the free play.", FamilyDialog.Message());
            FamilyDialog.Tap("OkButton", frames: 200);

            Assert.True(bought);
            Assert.Equal("Locked Feature Paywall", TellaRelPurchaseController.PurchaseFlowEntryPoint);
            Assert.Equal("TellaRelPurchaseMenu", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void T12_Popups_DismissedOrPlayingFree_StayInTheGame()
        {
            Family.Boot();
            SceneManager.LoadScene("ScIntroPuzzle");
            Host.RunFrames(10);
            bool? bought = null;
            Family.Manager.ShowLockedForTrialPopup().Subscribe(b => bought = b);
            Host.RunFrames(30);
            FamilyDialog.Tap("CloseButton");
            // Closing the popup must emit false, not leave the answer unreported.
            Assert.False(bought);

            bool playedFree = false;
            Family.Manager.ShowFreeplayInfoPopup(actionPlayForFree: () => playedFree = true);
            Host.RunFrames(30);
            FamilyDialog.Tap("CancelButton");
            Assert.True(playedFree);
            Assert.Equal("ScIntroPuzzle", SceneManager.GetActiveScene().name);

            // The popup is shown again without a callback to check the OK path on its own.
            Family.Manager.ShowFreeplayInfoPopup();
            Host.RunFrames(30);
            FamilyDialog.Tap("OkButton", frames: 200);
            Assert.Equal("Freemium Upsale Prompt", TellaRelPurchaseController.PurchaseFlowEntryPoint);
            Assert.Equal("TellaRelPurchaseMenu", SceneManager.GetActiveScene().name);
        }
    }
}
