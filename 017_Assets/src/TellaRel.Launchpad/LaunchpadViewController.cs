/*
 * Launches the launchpad screen. It rotates the configured app list so the running app comes
 * first, hands that list to the view, and sets the unlock-all button from the user's family
 * subscription. It also caps the frame rate at 60 until destroyed. View events go to the manager:
 * play and download both open the matching app, while unlock actions open the purchase menu with a
 * label naming the button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Serialization;
using VALROVIA.AppsInstalled;
using TellaRel;
using TellaRel.Service;
using TellaRel.StudentPass;

namespace TellaRel.Launchpad
{
    public class LaunchpadViewController : ScreenController<LaunchpadView>
    {
        [SerializeField] private List<LaunchpadAppItem> appItems;
        [SerializeField] private GameObject unlockAllAppsButton;

        private int targetFrameRate;

        protected override void Launch(ScreenLaunchData screenLaunchData)
        {
            // Unsubscribing first keeps each handler attached once if Launch runs again.
            Unsubscribe();
            Subscribe();
            List<LaunchpadAppItem> sortedApps = new List<LaunchpadAppItem>(appItems);
            // Example: [A, B, C, D] with the running app at index 2 becomes [C, D, A, B]. If the
            // running app isn't listed, FindIndex gives -1 and the order stays unchanged.
            int currentIndex = appItems.FindIndex(x => x.CurrentPlatformUri == Application.identifier);

            for (int i = 0; i < currentIndex; i++)
            {
                sortedApps.Add(sortedApps[0]);
                sortedApps.RemoveAt(0);
            }

            Screen.Initalize(sortedApps);
            SetUnlockAllAppsButtonState();
            
            // The previous frame rate is kept so OnDestroy can restore it.
            targetFrameRate = Application.targetFrameRate;
            Application.targetFrameRate = 60;
        }

        /// <summary>
        /// Matches either platform id; First throws if no configured app has it.
        /// </summary>
        private void Play(string bundleId)
        {
            TellaRelManager.Instance.OpenApp(appItems.First(x => x.IOSBundleId == bundleId || x.AndroidPackageName == bundleId), OnThisAppButtonClicked, false, null);
        }

        private void OnThisAppButtonClicked()
        {
            // Passed to OpenApp as a callback: with game access it goes to the game, otherwise to
            // the purchase menu.
            if (TellaRelManager.Instance.AccessService.HasAccessToGame)
            {
                TellaRelManager.Instance.GoToGame().Forget();
            }
            else
            {
                TellaRelManager.Instance.GoToPurchaseMenu("Launchpad Play current app button");
            }
        }

        private void Download(string bundleId)
        {
            // Download follows the same OpenApp path as Play.
            Play(bundleId);
        }

        private void UnlockApp(string bundleId)
        {
            // StartsWith also matches ids that extend the running app's identifier.
            if (bundleId.StartsWith(Application.identifier))
            {
                TellaRelManager.Instance.GoToPurchaseMenu("Launchpad Unlock current app button");
            }
            else
            {
                TellaRelManager.Instance.GoToPurchaseMenu("Launchpad Unlock other app button");
            }
        }

        private void UnlockAllApps()
        {
            TellaRelManager.Instance.GoToPurchaseMenu("Launchpad Unlock all apps button");
        }

        private void SetUnlockAllAppsButtonState()
        {
            // Finds the family plan by name. With no such subscription the button keeps its
            // current state; otherwise it shows only while that subscription is not valid.
            UserSubscription ralvaniaSubscription = Session.Data.userData.subscriptions.FirstOrDefault( sub => sub.planName == "Ralvania!+ Family");
            
            if(ralvaniaSubscription != null)
            { 
                unlockAllAppsButton.SetActive(!ralvaniaSubscription.valid);
            }
        }

        private void Subscribe()
        {
            Screen.OnPlay += Play;
            Screen.OnDownload += Download;
            Screen.OnUnlockApp += UnlockApp;
            Screen.OnUnlockAllApps += UnlockAllApps;
            Screen.OnProfileSelected += Manager.GoToProfileMenu;
        }

        private void Unsubscribe()
        {
            Screen.OnPlay -= Play;
            Screen.OnDownload -= Download;
            Screen.OnUnlockApp -= UnlockApp;
            Screen.OnUnlockAllApps -= UnlockAllApps;
            Screen.OnProfileSelected -= Manager.GoToProfileMenu;
        }

        private void OnDestroy()
        {
            Application.targetFrameRate = targetFrameRate;
        }
    }
}
