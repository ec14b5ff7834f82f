/*
 * UI-level tests of profile management. Each test logs in as the teacher and, in most cases, opens
 * the management screen through the status menu. It drives the screen by tapping and typing at
 * scene object paths, then checks the listed names, the status indicator and the synchronized
 * profile manager resolved from the Zenject project container. Helpers find list items by their
 * visible name and answer the newest choice dialog. The offline test disposes the backend so
 * service calls fail, and the capacity test fills the manager directly rather than through the
 * screen.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using Ralvania.Profiles.Synchronization;
using TalreLin.AccountServices.Profiles;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace Tests
{
    public class A5_ProfilesTests
    {
        /// <summary>
        /// Path prefix shared by every object of the management screen.
        /// </summary>
        const string Management = "Canvas/ProfileManagement";

        // The teacher's menu, then its profiles' management, through the status menu.
        static void Manage()
        {
            Account.Boot();
            Account.LogIn("Teacher", "teacher-lin", 120);
            Account.Tap("Canvas/User/Menu", 1);
            Account.Tap("Canvas/StatusMenu/Profiles", 5);
        }

        static void Create(string name)
        {
            Account.Tap($"{Management}/Create", 30);
            Account.Type($"{Management}/Creator/Name", name);
            Account.Tap($"{Management}/Creator/Validate", 60);
        }

        /// <summary>
        /// Names in child order of the list; the assertions show each name listed with a " (Local)"
        /// suffix.
        /// </summary>
        static string[] Listed() => Names(GameObject.Find($"{Management}/List/Content").transform);

        static string[] Names(Transform list) => list.Cast<Transform>().Select(item => item.Find("Name").GetComponent<Text>().text).ToArray();

        static void Act(string name, string action)
        {
            // Matches on the name plus a space, so "Tom" finds "Tom (Local)" but not "Tomas
            // (Local)". First throws if nothing matches.
            Transform item = GameObject.Find($"{Management}/List/Content").transform.Cast<Transform>()
                .First(i => i.Find("Name").GetComponent<Text>().text.StartsWith(name + " "));
            Account.Tap($"{Management}/List/Content/{item.name}/Actions/{action}", 30);
        }

        static void Answer(string button) =>
            Account.Tap($"ProjectContext/Dialogs/Choice/{GameObject.Find("ProjectContext/Dialogs/Choice").transform.Cast<Transform>().Last().name}/{button}", 120);

        // Frames at a player's pace, for what waits on the wall clock (the delete keeps its spinner half a second by a Stopwatch).
        static bool RealTimeUntil(Func<bool> condition)
        {
            // Waits at most 5 seconds, a frame every 15 ms. The condition is checked once more at
            // the end, so a success on the last frame counts.
            var clock = Stopwatch.StartNew();
            while (!condition() && clock.Elapsed.TotalSeconds < 5)
            {
                Thread.Sleep(15);
                Host.RunFrame();
            }
            return condition();
        }

        /// <summary>
        /// Resolved on each use from the current project container.
        /// </summary>
        static ISyncProfileManager Profiles => ProjectContext.Instance.Container.Resolve<ISyncProfileManager>();

        [Fact]
        public void A5_Profiles_TeacherCreatesRenamesDeletesSelectsAndLaunchesProfilesInTheMainMenu()
        {
            Manage();
            Create("Ann");
            // Later found as "Tom Sawyer", so the test relies on the creator trimming the name and
            // collapsing its inner spaces.
            Create("  Tom   Sawyer ");
            Create("Huck");
            Act("Tom Sawyer", "Edit");
            Account.Type($"{Management}/Editor/Name", "Thomas");
            Account.Tap($"{Management}/Editor/Validate", 120);
            Act("Ann", "Delete");
            Answer("Ok");
            // Sorted so the check does not depend on the list order.
            Assert.Equal(new[] { "Huck (Local)", "Thomas (Local)" }, Listed().OrderBy(n => n));
            // The Ok status object exists only while the status reports all profiles synchronized.
            Assert.True(GameObject.Find("Canvas/User/Status/Ok") != null, "the profiles are not synchronized");

            Account.Tap($"{Management}/Back", 60);
            Transform selector = GameObject.Find("Canvas/ProfileSelector").transform;
            Assert.Equal(new[] { "Huck", "Thomas" }, Names(selector));
            // Exactly one of the two selector items is unselected. The first tap selects it and
            // stays in the main menu, and the second tap launches the game.
            Transform other = selector.Cast<Transform>().Single(item => !item.Find("Selected").gameObject.activeSelf);
            string name = other.Find("Name").GetComponent<Text>().text;
            Account.Tap($"Canvas/ProfileSelector/{other.name}", 5);
            Assert.Equal("MainMenu", Account.ActiveScene);
            Assert.True(other.Find("Selected").gameObject.activeSelf);
            Account.Tap($"Canvas/ProfileSelector/{other.name}", 120);
            Assert.Equal("ScIntroPuzzle", Account.ActiveScene);
            // The session opened for the profile that was tapped.
            Assert.Equal(name, ProjectContext.Instance.Container.Resolve<IProfileSessionManager>().GetCurrent().Profile.Nickname);
        }

        [Fact]
        public void A5_Profiles_OfflineARenameIsUndoneAndADeleteAsksToDeleteAnyway()
        {
            Manage();
            Create("Tom");
            Create("Huck");
            // From here on, service calls fail.
            Start.Servers.Backend.Dispose();

            Act("Tom", "Edit");
            Account.Type($"{Management}/Editor/Name", "Thomas");
            Account.Tap($"{Management}/Editor/Validate", 120);
            Assert.Equal("No internet connection. Check your connection and try again.", Account.Dialog()?.message);
            Answer("Ok");
            // The failed rename is undone both on screen and in the manager.
            Assert.Contains("Tom (Local)", Listed());
            Assert.Equal("Tom", Profiles.Single(p => p.Nickname.StartsWith("T")).Nickname);

            Act("Huck", "Delete");
            Answer("Ok");
            // The offline delete first fails and then asks to delete anyway; answering Ok removes
            // the profile locally.
            Assert.Contains("not saved online", Account.Dialog()?.message);
            Answer("Ok");
            Assert.Equal(new[] { "Tom (Local)" }, Listed());
            // Relies on the removal dropping the profile's synchronizer, so its failed state no
            // longer counts in the summary.
            Assert.True(GameObject.Find("Canvas/User/Status/Ok") != null, "the deleted profile's failed synchronization still counts");
        }

        [Fact]
        public void A5_Profiles_NoProfileIsCreatedBeyondTheCapacity()
        {
            Account.Boot();
            Account.LogIn("Teacher", "teacher-lin", 120);
            // Fills up to Capacity - 1 directly: with Capacity 10 it adds "Pupil 01" to "Pupil
            // 09", leaving room for one profile created through the screen.
            for (int i = 1; i < Profiles.Capacity; i++)
            {
                var profile = new Profile { Id = Guid.NewGuid().ToString(), Nickname = $"Pupil {i:00}" };
                profile.AddLocalGroup();
                Profiles.Add(profile);
            }
            Account.Tap("Canvas/User/Menu", 1);
            Account.Tap("Canvas/StatusMenu/Profiles", 5);
            Assert.True(GameObject.Find($"{Management}/Create").GetComponent<Button>().interactable);

            Create("Zoe");
            Assert.Equal(Profiles.Capacity, Profiles.Count);
            // At capacity, both creating and importing are disabled.
            Assert.False(GameObject.Find($"{Management}/Create").GetComponent<Button>().interactable);
            Assert.False(GameObject.Find($"{Management}/ImportProfiles").GetComponent<Button>().interactable);

            Act("Zoe", "Delete");
            Answer("Ok");
            // Create is enabled again only after the delete's wall-clock spinner ends, hence the
            // real-time wait.
            Assert.True(RealTimeUntil(() => GameObject.Find($"{Management}/Create").GetComponent<Button>().interactable));
        }

        [Fact]
        public void A5_Profiles_AnImportThatCannotListTheProfilesClosesAndAddsNothing()
        {
            Manage();
            Create("Tom");
            string error = null;
            // Keeps the message of the last exception logged, leaving earlier values untouched for
            // other log types.
            Application.LogCallback log = (message, _, type) => error = type == LogType.Exception ? message : error;
            Application.logMessageReceived += log;
            try
            {
                Account.Tap($"{Management}/ImportProfiles", 30);
            }
            finally
            {
                // Unhooked in finally, so a failing tap does not leave the handler attached for
                // later tests.
                Application.logMessageReceived -= log;
            }
            Assert.Contains("could not be loaded", error);
            Assert.False(GameObject.Find($"{Management}/Import").GetComponent<Canvas>().enabled);
            Assert.Equal(new[] { "Tom (Local)" }, Listed());
        }
    }
}
