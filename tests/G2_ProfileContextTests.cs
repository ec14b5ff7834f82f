/*
 * Checks the ProfileContextManager singleton. Its profile id and storage must match the
 * DataStorageManager resolved from the Zenject project container, and the status's total play time
 * is written to profile_auto.json under persistentDataPath and read back after a relaunch. The
 * number speech player must also work, both normally and when the speech catalog cannot be loaded
 * on an Android boot.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using TalreLin.AccountServices.Storage;
using TalreLin.BigNumbers.App;
using UnityEngine;
using Xunit;
using Zenject;

namespace Tests
{
    public class G2_ProfileContextTests
    {
        static ProfileContextManager Context => ProfileContextManager.Instance;

        // The profile's storage is the one the app's storage manager keeps under the profile's id.
        static void AssertRegistered(string id)
        {
            Assert.Equal(id, Context.Profile.Id);
            // Assert.Same requires this exact storage instance, and an equal copy would fail.
            Assert.Same(Context.ProfileStorage, ProjectContext.Instance.Container.Resolve<DataStorageManager>().Get(id));
        }

        [Fact]
        public void G2_ProfileContext_ThePlayersStatusAndPlayTime_AreKeptInHerProfileFile_AndNumbersAreSpoken()
        {
            Game.Boot();
            AssertRegistered("auto");
            float played = Context.ProfileStatusManager.Status.m_PlayerTotalTime;
            // After boot the total play time should be between 3 and 4 seconds, and PlayNumber
            // must not return −1.
            Assert.InRange(played, 3f, 4f);
            Assert.NotEqual(-1, Context.NumberSentenceToSpeechPlayer.PlayNumber(5));

            // Saving before the relaunch puts the pre-relaunch time in the file. After the
            // relaunch that time is read back and keeps growing past played.
            Context.ProfileStatusManager.Save();
            Account.Relaunch("ScIntroPuzzle");

            // The saved value is read from the file at data → Status → m_PlayerTotalTime.
            JToken saved = JObject.Parse(File.ReadAllText(Path.Combine(Application.persistentDataPath, "data", "profile_auto.json")))["data"]["Status"];
            Assert.Equal(played, (float)saved["m_PlayerTotalTime"]);
            AssertRegistered("auto");
            Assert.True(Context.ProfileStatusManager.Status.m_PlayerTotalTime > played);
        }

        [Fact]
        public void G2_ProfileContext_InTheAccountServices_IsTheLoggedInStudents()
        {
            Account.Boot();
            Account.PlayAsAda();
            AssertRegistered("student-ada");
        }

        [Fact]
        public void G2_ProfileContext_WithoutASpeechCatalog_LogsAnError_AndStillSpeaks()
        {
            Game.Boot();
            // Quitting first makes the next Boot start fresh, and the callback sets Android as the
            // platform during that boot.
            Host.Quit();
            var errors = new List<string>();
            Application.LogCallback listen = (message, _, type) => { if (type == LogType.Error) errors.Add(message); };
            Application.logMessageReceived += listen;
            try
            {
                // Only the desktop build ships a speech catalog.
                Host.Boot("ScIntroPuzzle", () => Host.SetPlatform(RuntimePlatform.Android));
                Host.RunFrames(30);
            }
            finally
            {
                // The finally removes the listener even if booting throws, so later tests do not
                // collect errors into this list.
                Application.logMessageReceived -= listen;
            }
            Assert.Contains(errors, e => e.StartsWith("error loading external catalog"));
            Assert.NotEqual(-1, Context.NumberSentenceToSpeechPlayer.PlayNumber(5));
        }
    }
}
