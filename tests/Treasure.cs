// The treasure world as a player reaches it from the intro menu's play bubble: its stages, the apples picked off the
// trees, the profile it saves; and the game launched again on the data it saved.
using System.IO;
using System.Linq;
using Start;
using TalreLin.BigNumbers.App;
using TalreLin.BigNumbers.Core;
using TalreLin.BigNumbers.Core.Animation;
using TalreLin.BigNumbers.Core.Models.Apples;
using TalreLin.BigNumbers.Profiles;
using UnityEngine;
using VALROVIA.Persistence;
using Xunit;

namespace Tests
{
    public static class Treasure
    {
        /// <summary>Taps the play bubble of the intro menu: the world, once it has started.</summary>
        public static ScTreasure Enter()
        {
            // Kept to tell the new world apart from an earlier instance that is still set.
            ScTreasure before = ScTreasure.Inst;
            Game.Touch("MenuBubble/BubblePuzzle");
            // Waits up to 900 frames for a different instance that has started.
            Assert.True(Host.RunUntil(() => !ReferenceEquals(ScTreasure.Inst, before) && ScTreasure.Inst.m_GameIsStarted, 900), "the world did not start");
            return ScTreasure.Inst;
        }

        /// <summary>Goes to the stage through the clouds' transition, as the map button and the map's bubbles do.</summary>
        public static void GoTo(ScTreasure.StageChoice stage)
        {
            Transition.GoTo(stage);
            // Reaching the stage is not enough: the clouds transition must have ended too.
            Assert.True(Host.RunUntil(() => ScTreasure.Inst.GetCurrentStage() == stage && !Transition.IsPlayingCloudsTransition(), 600), $"not on {stage}");
        }

        /// <summary>Taps an apple on a tree (it falls), then again (it goes to the apple counter, to be counted).</summary>
        public static void PickApple()
        {
            // Only an apple still on a tree can be picked.
            AppleItem apple = Object.FindObjectsOfType<AppleItem>().First(a => a.m_State == AppleItem.State.OnTree);
            // Two taps of 20 frames each: the first drops the apple, the second sends it to the
            // basket.
            for (int tap = 0; tap < 2; tap++) Game.Touch(apple.gameObject, 20);
            Assert.Equal(AppleItem.State.GoToBasket, apple.m_State);
            // Forty frames let the apple reach the counter.
            Host.RunFrames(40);
        }

        /// <summary>Quits the game and launches it again on the data it saved: the intro menu is up.</summary>
        public static void Relaunch()
        {
            Host.Quit();
            // The game boots on the saved data instead of starting fresh.
            Products.Boot("game");
            Host.RunFrames(200);
        }

        /// <summary>The world's clock moved on, as when the player comes back after that many seconds.</summary>
        public static void Elapse(ScTreasure world, double seconds)
        {
            // Moving the last date back makes that much time look elapsed to the logic. For
            // example, 3600 seconds moves it back one hour.
            world.m_Logic.m_LastDate -= System.TimeSpan.FromSeconds(seconds);
            Host.RunFrames(5);
        }

        /// <summary>What is being said: the sounds playing under the camera, numbers by their digits.</summary>
        public static string[] Spoken() => Camera.main.transform.Cast<Transform>().Select(sound => sound.name.Replace("Sound : ", "")).ToArray();

        /// <summary>
        /// The default profile "auto" maps to profile_auto.json in the data folder.
        /// </summary>
        public static string ProfileFile(string profile = "auto") => Path.Combine(Application.persistentDataPath, "data", $"profile_{profile}.json");

        /// <summary>The profile file as the profile's state manager reads it.</summary>
        public static DataPersistenceObjectModel SavedProfile(string profile = "auto") =>
            new ObjectFileStorer(new JsonSerializor(), ProfileFile(profile)).LoadObject<DataPersistenceObjectModel>();

        public static ProfileStatusManager.StatusInfo SavedStatus(string profile = "auto") =>
            (ProfileStatusManager.StatusInfo)SavedProfile(profile).GetData()[ProfileStatusManager.StorageKey];

        /// <summary>The status that the profile's storage holds in memory (what a save has put there so far).</summary>
        public static ProfileStatusManager.StatusInfo StoredStatus =>
            ProfileContextManager.Instance.ProfileStorage.Get<ProfileStatusManager.StatusInfo>(ProfileStatusManager.StorageKey);
    }
}
