/*
 * Checks the analytics of the account services. A student's login sends events to the local
 * analytics server under the student's user id, each carrying the project's API key. When the
 * installer's debug setting is on, events are written to the Unity log and not sent. Main-menu
 * buttons are recorded as "Navigate Menu" events with their element, group and scene names. Events
 * raised while the server is down are delivered to a server started later on port 5104.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Servers.Analytics;
using TalreLin.AccountServices.Analytics;
using TalreLin.AccountServices.Installers;
using UnityEngine;
using Xunit;
using Zenject;

namespace Tests
{
    public class A12_AnalyticsTests
    {
        /// <summary>
        /// Every event must carry this key (checked by Assert.All below), and the replacement
        /// server in the last test is started with it.
        /// </summary>
        const string ApiKey = "bignumbers-account-services";

        [Fact]
        public void A12_Analytics_AStudentsLoginReachesTheAnalyticsServerUnderTheirId()
        {
            Account.Boot();

            Account.PlayAsAda();

            var events = Start.Servers.Analytics.Events;
            // Reads event_properties.user_type of the "Try Login" event. GetProperty throws if the
            // property is missing, which fails the test.
            Assert.Contains(events, e => e.EventType == "Try Login" && e.Json.GetProperty("event_properties").GetProperty("user_type").GetString() == "Student");
            // Assert.Single fails if "Add Profile" was sent zero times or more than once, so
            // adding a profile must be logged exactly once.
            var added = Assert.Single(events, e => e.EventType == "Add Profile");
            Assert.Equal("student-ada", added.UserId);
            Assert.Equal("Ada", added.Json.GetProperty("event_properties").GetProperty("profile_name").GetString());
            Assert.All(events, e => Assert.Equal(ApiKey, e.ApiKey));
        }

        [Fact]
        public void A12_Analytics_InDebugTheEventsGoToTheLogInsteadOfTheServer()
        {
            Account.Boot();
            // Loads the ProjectContext prefab from Resources and takes its single
            // AccountServicesScriptableInstaller. Single throws if there are none or several.
            var installer = Resources.Load<GameObject>("ProjectContext").GetComponent<ProjectContext>().ScriptableObjectInstallers.OfType<AccountServicesScriptableInstaller>().Single();
            // Follows two private serialized fields, installer to analyticsInstaller to
            // installerSettings, to reach the debug flag.
            var analytics = Field<AnalyticsScriptableInstaller>(installer, "analyticsInstaller");
            // The flag is set on the loaded asset before Relaunch, so the relaunched app installs
            // analytics with debug on.
            Field<AnalyticsInstaller.Settings>(analytics, "installerSettings").debug = true;
            Account.Relaunch();
            // The count is taken after the relaunch, so the last assert compares only what the
            // login might add.
            int sent = Start.Servers.Analytics.Events.Count;
            var log = new List<string>();
            Application.LogCallback keep = (message, stackTrace, type) => log.Add(message);
            // The handler is attached only around the login, so log holds only messages from that
            // stretch.
            Application.logMessageReceived += keep;

            Account.LogIn("Student", "student-ada");
            Application.logMessageReceived -= keep;

            // The debug line shows the event type followed by its properties in braces.
            Assert.Contains("[Analytics] LogEvent Try Login {user_type: Student}", log);
            // The server count is unchanged, so in debug the login sent nothing.
            Assert.Equal(sent, Start.Servers.Analytics.Events.Count);
        }

        [Fact]
        public void A12_Analytics_TheMainMenusButtonsAreLoggedAsMenuNavigation()
        {
            Account.Boot();
            Account.LogIn("Teacher", "teacher-lin", 120);
            Account.Tap("Canvas/User/Menu", 1);

            Account.Tap("Canvas/StatusMenu/Legal");
            Account.Tap("Canvas/Legal/Close", 5);
            Account.Tap("Canvas/StatusMenu/Profiles");

            // Keeps only "Navigate Menu" events and projects each to its element, group and scene
            // names.
            var navigation = Start.Servers.Analytics.Events.Where(e => e.EventType == "Navigate Menu")
                .Select(e => e.Json.GetProperty("event_properties"))
                .Select(p => (p.GetProperty("element_name").GetString(), p.GetProperty("element_group_name").GetString(), p.GetProperty("element_scene_name").GetString()));
            // Exactly two entries are expected, so closing the legal page and opening the user
            // menu are not recorded as menu navigation.
            Assert.Equal(new[] { ("Legal", "StatusMenu", "MainMenu"), ("Profiles", "StatusMenu", "MainMenu") }, navigation);
        }

        // A serialized field of the asset, as the inspector shows it.
        static T Field<T>(object asset, string name) =>
            (T)asset.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(asset);

        [Fact]
        public void A12_Analytics_EventsRaisedOfflineAreSentOnceTheServerAnswersAgain()
        {
            Account.Boot();
            // With the analytics server stopped before login, every event of the login is raised
            // while nothing is listening.
            Start.Servers.Analytics.Dispose();
            Account.LogIn("Student", "student-ada");

            // A new server on port 5104 with the same key. The events asserted below were raised
            // before it existed, so they must have been kept and sent again.
            using var server = new AnalyticsServer(5104, ApiKey);
            Account.Type("Canvas/JoinClass/Code", "NUM4B");
            Account.Tap("Canvas/JoinClass/Join");

            var events = server.Events.Select(e => e.EventType).ToList();
            Assert.Contains("Try Login", events);
            Assert.Contains("Add Profile", events);
            // This screen event comes from joining the class after the new server has started, so
            // events are still sent once delivery resumes.
            Assert.Contains(server.Events, e => e.EventType == "Display LoginAccess Screen" && e.Json.GetProperty("event_properties").GetProperty("screen_name").GetString() == "AvatarSelection");
        }
    }
}
