/*
 * Checks the main menu and nearby screens. A teacher pages through the legal text, turns
 * accessibility and its reader on, and quits with Escape. Turning navigation off switches the
 * reader off and locks its toggle. Unobserved UniTask errors are logged as exceptions, except
 * those that are, or wrap, a backend or cloud-storage network error. The user-type screen's
 * privacy and terms buttons open their pages. Mode components keep or hide an object depending on
 * whether all or any of their conditions must hold.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Ralvania.CloudStorage.Models;
using Start;
using TalreLin.Accessibility;
using TalreLin.AccountServices.ModeComponents;
using UnityEngine;
using UnityEngine.UI;
using VALROVIA.Backend;
using Xunit;
using Zenject;

namespace Tests
{
    public class A14_MainMenuTests
    {
        /// <summary>
        /// GameObject.Find returns null for a path that is missing or inactive, and GetComponent on
        /// it then throws.
        /// </summary>
        static Toggle Toggle(string path) => GameObject.Find(path).GetComponent<Toggle>();

        [Fact]
        public void A14_MainMenu_TeacherReadsTheLegalPagesTurnsAccessibilityOnAndQuitsWithEscape()
        {
            Account.Boot();
            Account.LogIn("Teacher", "teacher-lin", 120);
            Account.Tap("Canvas/User/Menu", 1);

            Account.Tap("Canvas/StatusMenu/Legal", 5);
            // The first page starts with the list of third-party components and is exactly 1500
            // characters long.
            Assert.StartsWith("This application uses the following third-party components:\n* UniTask\n* UniRx\n* Newtonsoft.Json", Account.Text("Canvas/Legal/Text"));
            Assert.Equal(1500, Account.Text("Canvas/Legal/Text").Length);
            Assert.Equal("1 / 3", Account.Text("Canvas/Legal/Pages/Pager/Index"));
            // Previous on the first page stays on 1 / 3, so paging does not wrap around.
            Account.Tap("Canvas/Legal/Pages/Pager/Previous", 1);
            Assert.Equal("1 / 3", Account.Text("Canvas/Legal/Pages/Pager/Index"));
            // Two taps on Next reach the last of three pages, which ends with the license's
            // closing line.
            Account.Tap("Canvas/Legal/Pages/Pager/Next", 1);
            Account.Tap("Canvas/Legal/Pages/Pager/Next", 1);
            Assert.Equal("3 / 3", Account.Text("Canvas/Legal/Pages/Pager/Index"));
            Assert.EndsWith("OTHER DEALINGS IN THE SOFTWARE.\n", Account.Text("Canvas/Legal/Text"));
            Account.Tap("Canvas/Legal/Close", 5);

            // Navigation is tapped before Reader because the reader toggle stays locked until
            // navigation is on.
            Account.Tap("Canvas/StatusMenu/Accessibility", 30);
            Account.Tap("Canvas/AccessibilitySettings/Navigation", 1);
            Account.Tap("Canvas/AccessibilitySettings/Reader", 1);
            var accessibility = ProjectContext.Instance.Container.Resolve<AccessibilityManager>();
            Assert.True(accessibility.IsEnabled);
            Assert.True(accessibility.IsReaderEnabled);

            bool quit = false;
            Action quitting = () => quit = true;
            Application.quitting += quitting;
            // The finally block removes the handler even if a call throws, so it cannot fire in a
            // later test.
            try
            {
                Host.PressKey(KeyCode.Escape);
                Host.RunFrames(2);
            }
            finally
            {
                Application.quitting -= quitting;
            }
            // Escape on the main menu must raise Application.quitting within two frames.
            Assert.True(quit);
        }

        [Fact]
        public void A14_MainMenu_NavigationOffTurnsTheReaderOffAndLocksIt()
        {
            Account.Boot();
            Account.LogIn("Teacher", "teacher-lin", 120);
            Account.Tap("Canvas/User/Menu", 1);
            Account.Tap("Canvas/StatusMenu/Accessibility", 30);
            // The reader toggle starts locked while navigation is off.
            Assert.False(Toggle("Canvas/AccessibilitySettings/Reader").interactable);
            Account.Tap("Canvas/AccessibilitySettings/Navigation", 1);
            Account.Tap("Canvas/AccessibilitySettings/Reader", 1);

            // A second tap turns navigation off. The reader is then switched off and locked again,
            // both in the UI and in the AccessibilityManager.
            Account.Tap("Canvas/AccessibilitySettings/Navigation", 1);
            Assert.False(Toggle("Canvas/AccessibilitySettings/Reader").isOn);
            Assert.False(Toggle("Canvas/AccessibilitySettings/Reader").interactable);
            var accessibility = ProjectContext.Instance.Container.Resolve<AccessibilityManager>();
            Assert.False(accessibility.IsEnabled);
            Assert.False(accessibility.IsReaderEnabled);
        }

        [Fact]
        public void A14_MainMenu_UnobservedTaskErrorsAreLoggedButNetworkOnes()
        {
            Account.Boot();
            var errors = new List<string>();
            // Only LogType.Exception entries are kept, so a network failure logged at another
            // level does not count.
            Application.LogCallback log = (message, _, type) =>
            {
                if (type == LogType.Exception) errors.Add(message);
            };
            Application.logMessageReceived += log;
            try
            {
                // Three faulted tasks are dropped with Forget: a backend network error, an error
                // wrapping a cloud-storage network error (so the inner exception is also checked),
                // and a plain error. Only the plain one should be logged.
                UniTask.FromException(new BackendNetworkException("offline")).Forget();
                UniTask.FromException(new InvalidOperationException("sync failed", new CloudStorageNetworkException("offline"))).Forget();
                UniTask.FromException(new InvalidOperationException("broken")).Forget();
                // Two frames are run so the unobserved errors are reported before the handler is
                // removed.
                Host.RunFrames(2);
            }
            finally
            {
                Application.logMessageReceived -= log;
            }
            Assert.Single(errors);
            // The message starts with "Unobserved exception:" followed by the exception's message.
            Assert.Contains("Unobserved exception: broken", errors[0]);
        }

        [Fact]
        public void A14_Login_ThePrivacyPolicyAndTheTermsButtonsOpenTheirPages()
        {
            Account.Boot();

            // These buttons sit on the user-type screen, so they work before any login.
            Account.Tap("Canvas/UserType/PrivacyPolicy", 1);
            Assert.Equal("https://company.example/privacy-policy", Application.OpenedUrls[^1]);
            Account.Tap("Canvas/UserType/TermsAndConditions", 1);
            Assert.Equal("https://company.example/terms-and-conditions", Application.OpenedUrls[^1]);
        }

        [Fact]
        public void A14_MainMenu_ModeComponentsShowAnObjectWhenAllOrAnyOfTheirConditionsHold()
        {
            GameObject all = null, any = null;
            Play.Scene(() =>
            {
                all = Scenes.Object("All");
                any = Scenes.Object("Any");
                foreach (GameObject target in new[] { all, any })
                {
                    // Each object gets a platform component whose disableMask holds the current
                    // platform, so that condition fails on this host, and it also gets a mobile
                    // component.
                    Scenes.Set(target.AddComponent<RuntimePlatformModeComponent>(), "disableMask", new List<RuntimePlatform> { Application.platform });
                    target.AddComponent<MobileModeComponent>();
                }
                // The flag is set on every ModeComponent of Any, not just one, so each of its
                // components accepts a single holding condition.
                foreach (ModeComponent component in any.GetComponents<ModeComponent>()) Scenes.Set(component, "shouldFulfillAllConditions", false);
            });
            Host.RunFrames(1);
            // All requires every condition to hold, and the failed platform condition deactivates
            // it, while Any is expected to stay active.
            Assert.False(all.activeSelf);
            Assert.True(any.activeSelf);
        }
    }
}
