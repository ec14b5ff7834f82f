/*
 * Checks that a student's profile metadata and saved game go to cloud storage and come back from
 * it. After a save, the stored blob and metadata match the profile and the game. A blob created
 * before login is restored on the new device. A newer blob uploaded while the app is away makes
 * the resume reload the game once. GameSaves writes the status the way the game does. State and
 * Apples build and parse the same serialized model. The nested Cloud class plays a second device
 * talking HTTP to the storage server directly.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using Ralvania.Profiles.Synchronization;
using Start;
using TalreLin.AccountServices.Profiles;
using TalreLin.AccountServices.Profiles.Views;
using TalreLin.AccountServices.Storage;
using TalreLin.BigNumbers.App;
using TalreLin.BigNumbers.Profiles;
using TalreLin.Views.Spinners;
using UnityEngine;
using UnityEngine.SceneManagement;
using VALROVIA.Persistence;
using Xunit;
using Zenject;

namespace Tests
{
    public class A6_CloudSyncTests
    {
        /// <summary>
        /// Cloud reads this under "blobs/" for the saved state. Update reads the same path under
        /// "metadata/" for its hash.
        /// </summary>
        const string StatePath = "com.talrelin.bignumbers/student-ada/state";
        const string MetadataPath = "com.talrelin.bignumbers/student-ada/metadata";

        [Fact]
        public void A6_CloudSync_TheStudentsProfileAndTheGameSheSavesReachHerCloudStorage()
        {
            Account.Boot();
            Account.PlayAsAda();

            // This save is what the assertions below read back from the cloud.
            GameSaves(apples: 3, generation: 1);

            IProfile ada = ProjectContext.Instance.Container.Resolve<ISyncProfileManager>().Current;
            JsonElement metadata = Cloud.Metadata(MetadataPath);
            Assert.Equal("Ada", ada.Nickname);
            // The avatar stored on the profile must resolve in the shipped avatar bundle.
            Assert.NotNull(Resources.Load<ProfileAvatarBundle>("TalreLin/AccountServices/ProfileAvatarBundle").GetAvatar(ada.GetAvatar()));
            Assert.Equal(ada.GetAvatar(), metadata.GetProperty("avatar").GetString());
            // The groups arrive as one metadata string, and the student's class appears within it.
            Assert.Contains("class-4b", metadata.GetProperty("groups").GetString());
            Assert.Equal(3, Apples(Cloud.Read(StatePath)));
        }

        [Fact]
        public void A6_CloudSync_ANewDeviceRestoresTheStudentsSavedGame()
        {
            Account.Boot();
            // The blob exists before the student logs in, so her first sync finds the saved game,
            // as on a new device.
            Cloud.Create(StatePath, State(apples: 9, generation: 2), 2);

            Account.PlayAsAda();

            Assert.Equal(9, GameApples());
            // Restoring does not overwrite the cloud copy; it still holds 9 apples.
            Assert.Equal(9, Apples(Cloud.Read(StatePath)));
        }

        [Fact]
        public void A6_CloudSync_OnResumeANewerSaveFromAnotherDeviceReloadsTheGame()
        {
            Account.Boot();
            Account.PlayAsAda();
            GameSaves(apples: 3, generation: 1);
            int loads = 0;
            // Every scene load is counted, so the next asserts tell a reload apart from a plain
            // resume.
            SceneManager.sceneLoaded += (scene, mode) => loads++;

            Resume(after: 6);
            // A resume with nothing newer in the cloud reloads no scene and leaves no spinner
            // showing.
            Assert.Equal(0, loads);
            Assert.False(ProjectContext.Instance.Container.Resolve<SpinnerView>().Visible);

            // The uploaded blob declares generation 2, while the local save declared 1.
            Cloud.Update(StatePath, State(apples: 9, generation: 2), 2);
            Resume(after: 6);

            // Exactly one scene load happens, and the game then holds the cloud's 9 apples.
            Assert.Equal(1, loads);
            Assert.Equal(9, GameApples());
            Assert.Equal(9, Apples(Cloud.Read(StatePath)));
            // The reload keeps the profile session in the playing state.
            Assert.True(ProjectContext.Instance.Container.Resolve<IProfileSessionManager>().GetCurrent().IsPlaying());
        }

        // The game saves the student's status (her apples and its generation) as it does while she plays: into her
        // profile's storage, then the app's storages are written.
        static void GameSaves(int apples, int generation)
        {
            ProfileStatusManager status = ProfileContextManager.Instance.ProfileStatusManager;
            // The status version carries the save's generation.
            status.Status.version = generation;
            status.Status.m_DataBkCounterMgr.m_LItemData["Apple"] = new PersistantData_BkCounter { m_Nb = apples };
            status.Save();
            // Save writes the status into the profile's storage, and PersistChanges then writes
            // the app's storages. The cloud reads in the tests run right after the following
            // frames.
            ProjectContext.Instance.Container.Resolve<DataStorageManager>().PersistChanges();
            Host.RunFrames(10);
        }

        /// <summary>
        /// The value is read from the in-memory status, not from disk or the cloud.
        /// </summary>
        static int GameApples() => ProfileContextManager.Instance.ProfileStatusManager.Status.m_DataBkCounterMgr.GetData("Apple").m_Nb;

        // A saved game as the game writes it (its profile's storage: the status under its key).
        static string State(int apples, int generation)
        {
            var status = new ProfileStatusManager.StatusInfo { version = generation };
            status.m_DataBkCounterMgr.m_LItemData["Apple"] = new PersistantData_BkCounter { m_Nb = apples };
            var model = new DataPersistenceObjectModel();
            // The status sits under ProfileStatusManager.StorageKey, the same key Apples reads it
            // back from.
            model.GetData()[ProfileStatusManager.StorageKey] = status;
            return new JsonSerializor().Serialize(model);
        }

        static int Apples(string state)
        {
            // This is the inverse of State. The cast throws if that key holds anything but a
            // StatusInfo.
            var status = (ProfileStatusManager.StatusInfo)new JsonSerializor().Deserialize<DataPersistenceObjectModel>(state).GetData()[ProfileStatusManager.StorageKey];
            return status.m_DataBkCounterMgr.GetData("Apple").m_Nb;
        }

        // The app goes to the background for some seconds, then comes back.
        static void Resume(float after)
        {
            Host.Pause(true);
            // The absence is counted at 60 frames per second, so Resume(after: 6) runs 360 paused
            // frames.
            Host.RunFrames((int)(after * 60));
            Host.Pause(false);
            Host.RunFrames(120);
        }

        // Ada's cloud storage, as another device of hers reaches it.
        static class Cloud
        {
            static HttpClient Client()
            {
                // Every call first authorizes the "other-device" bearer token for the student's
                // account on the storage server, then builds a new client that uses it.
                Start.Servers.CloudStorage.Accept("other-device", "student-ada");
                var client = new HttpClient { BaseAddress = new System.Uri(Start.Servers.CloudStorage.Url) };
                client.DefaultRequestHeaders.Add("Authorization", "Bearer other-device");
                return client;
            }

            public static string Read(string path) =>
                Encoding.UTF8.GetString(JsonDocument.Parse(Client().GetStringAsync("blobs/" + path).Result).RootElement.GetProperty("data").GetBytesFromBase64());

            public static JsonElement Metadata(string path) =>
                JsonDocument.Parse(Client().GetStringAsync("metadata/" + path).Result).RootElement.GetProperty("metadata");

            public static void Create(string path, string data, int generation) =>
                Send(HttpMethod.Post, path, new { data = Encoding.UTF8.GetBytes(data), metadata = new Dictionary<string, string> { ["data_generation"] = generation.ToString() } });

            public static void Update(string path, string data, int generation)
            {
                // The md5Hash the server reports for the current blob is read just before the PUT
                // and sent back with it.
                string md5 = JsonDocument.Parse(Client().GetStringAsync("metadata/" + path).Result).RootElement.GetProperty("md5Hash").GetString();
                Send(HttpMethod.Put, path, new { data = Encoding.UTF8.GetBytes(data), metadata = new Dictionary<string, string> { ["data_generation"] = generation.ToString() }, md5Hash = md5 });
            }

            static void Send(HttpMethod method, string path, object body)
            {
                var request = new HttpRequestMessage(method, "blobs/" + path) { Content = new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json") };
                // Result blocks, and EnsureSuccessStatusCode makes a rejected upload fail the
                // test.
                Client().SendAsync(request).Result.EnsureSuccessStatusCode();
            }
        }
    }
}
