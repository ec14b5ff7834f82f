using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using Ralvania.Profiles.Synchronization;
using Ralvania.Profiles.Synchronization.State;
using Ralvania.Synchronization;
using Start;
using TalreLin.AccountServices.Profiles;
using TalreLin.AccountServices.Profiles.Views;
using TalreLin.Views.Spinners;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

namespace Tests
{
    public class A6_CloudSyncTests
    {
        const string StatePath = "com.talrelin.bignumbers/student-ada/state";
        const string MetadataPath = "com.talrelin.bignumbers/student-ada/metadata";

        [Fact]
        public void A6_CloudSync_TheStudentsProfileAndTheGameSheSavesReachHerCloudStorage()
        {
            Account.Boot();
            Account.PlayAsAda();

            Game().UpdateState(Save("apples=3", 1));
            Host.RunFrames(10);

            IProfile ada = ProjectContext.Instance.Container.Resolve<ISyncProfileManager>().Current;
            JsonElement metadata = Cloud.Metadata(MetadataPath);
            Assert.Equal("Ada", ada.Nickname);
            Assert.NotNull(Resources.Load<ProfileAvatarBundle>("TalreLin/AccountServices/ProfileAvatarBundle").GetAvatar(ada.GetAvatar()));
            Assert.Equal(ada.GetAvatar(), metadata.GetProperty("avatar").GetString());
            Assert.Contains("class-4b", metadata.GetProperty("groups").GetString());
            Assert.Equal("apples=3", Cloud.Read(StatePath));
        }

        [Fact]
        public void A6_CloudSync_ANewDeviceRestoresTheStudentsSavedGame()
        {
            Account.Boot();
            Cloud.Create(StatePath, "apples=9", 2);

            Account.PlayAsAda();

            Assert.Equal("apples=9", Encoding.UTF8.GetString(GameHost.States["student-ada"].Data));
            Assert.Equal("apples=9", Cloud.Read(StatePath));
        }

        [Fact]
        public void A6_CloudSync_OnResumeANewerSaveFromAnotherDeviceReloadsTheGame()
        {
            Account.Boot();
            Account.PlayAsAda();
            Game().UpdateState(Save("apples=3", 1));
            Host.RunFrames(10);
            int loads = 0;
            SceneManager.sceneLoaded += (scene, mode) => loads++;

            Resume(after: 6);
            Assert.Equal(0, loads);

            Cloud.Update(StatePath, "apples=9", 2);
            Resume(after: 6);

            Assert.Equal(1, loads);
            Assert.Equal("apples=9", Encoding.UTF8.GetString(GameHost.States["student-ada"].Data));
            Assert.Equal("apples=9", Cloud.Read(StatePath));
            Assert.True(ProjectContext.Instance.Container.Resolve<IProfileSessionManager>().GetCurrent().IsPlaying());
            Assert.False(ProjectContext.Instance.Container.Resolve<SpinnerView>().Visible);
        }

        static ICommit Save(string data, int generation) =>
            new Commit(Encoding.UTF8.GetBytes(data), new Dictionary<string, string> { ["data_generation"] = generation.ToString() });

        // The state manager of the current profile, as the game has it.
        static IProfileStateManager Game()
        {
            DiContainer container = ProjectContext.Instance.Container;
            IProfile profile = container.Resolve<ISyncProfileManager>().Current;
            var synchronizer = (CompositeSynchronizer<IProfile>)container.Resolve<ISynchronizerManager<IProfile>>().Get(profile);
            return synchronizer.Synchronizers.OfType<ProfileStateCloudSynchronizer>().Single().StateManager;
        }

        // The app goes to the background for some seconds, then comes back.
        static void Resume(float after)
        {
            Host.Pause(true);
            Host.RunFrames((int)(after * 60));
            Host.Pause(false);
            Host.RunFrames(120);
        }

        // Ada's cloud storage, as another device of hers reaches it.
        static class Cloud
        {
            static HttpClient Client()
            {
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
                string md5 = JsonDocument.Parse(Client().GetStringAsync("metadata/" + path).Result).RootElement.GetProperty("md5Hash").GetString();
                Send(HttpMethod.Put, path, new { data = Encoding.UTF8.GetBytes(data), metadata = new Dictionary<string, string> { ["data_generation"] = generation.ToString() }, md5Hash = md5 });
            }

            static void Send(HttpMethod method, string path, object body)
            {
                var request = new HttpRequestMessage(method, "blobs/" + path) { Content = new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json") };
                Client().SendAsync(request).Result.EnsureSuccessStatusCode();
            }
        }
    }
}
