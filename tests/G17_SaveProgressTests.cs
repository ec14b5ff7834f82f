/*
 * Checks when the world's progress reaches the profile file. Picking apples writes nothing;
 * entering the map, pausing or losing focus writes it, and a relaunch reloads it. The tests also
 * cover the move of slots kept in PlayerPrefs by the old version into profile files, and the reset
 * command, which writes a blank status of a newer generation and reopens the game.
 * Treasure.SavedStatus reads the written file, while ApplesSaved reads the stored status and gives
 * 0 when nothing is there.
 */
using System.IO;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.Commands;
using TalreLin.BigNumbers.App;
using TalreLin.BigNumbers.Core;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Profiles;
using TalreLin.BigNumbers.Storage;
using UnityEngine;
using VALROVIA.Persistence;
using Xunit;
using Zenject;
using Choice = TalreLin.BigNumbers.Core.ScTreasure.StageChoice;

namespace Tests
{
    public class G17_SaveProgressTests
    {
        [Fact]
        public void G17_SaveProgress_ThePickedApplesAndTheMapAreWrittenOnEnteringTheMap_AndFoundAgainAtTheNextLaunch()
        {
            Game.Boot();
            Treasure.Enter();
            Treasure.PickApple();
            Treasure.PickApple();
            // Picking alone writes nothing: the profile file does not exist until the map stage is
            // entered.
            Assert.False(File.Exists(Treasure.ProfileFile()));

            Treasure.GoTo(Choice.Map);
            // Picked apples are kept as unknown amounts, so the saved total unknown is 2.
            Assert.Equal(2, Treasure.SavedStatus().m_DataBkCounterMgr.GetData("Apple").m_TotalUnknown);

            Treasure.Relaunch();
            ScTreasure world = Treasure.Enter();
            // After the relaunch the world opens on the saved stage, with the two apples still
            // unknown.
            Assert.Equal(Choice.Map, world.GetCurrentStage());
            Assert.Equal(2, BkCounterMgr.Inst.GetCounter(Model.Apple).GetTotalUnknown());
        }

        [Fact]
        public void G17_SaveProgress_TheWorldSavesWhenTheAppIsPausedOrLosesFocus_NotWhenItComesBack()
        {
            Game.Boot();
            Treasure.Enter();

            Treasure.PickApple();
            Host.Pause(true);
            // Pausing saves at once, storing the first apple.
            Assert.Equal(1, ApplesSaved());

            Treasure.PickApple();
            // Resuming and regaining focus do not save, so the second apple is not stored yet;
            // losing focus then writes 2.
            Host.Pause(false);
            Host.Focus(true);
            Assert.Equal(1, ApplesSaved());

            Host.Focus(false);
            Assert.Equal(2, ApplesSaved());
        }

        [Fact]
        public void G17_SaveProgress_TheOldVersionsOpenSlotsBecomeProfileFiles_TheDefaultUsersAsAuto_AndEverySlotIsCleared()
        {
            Game.Boot();
            var playerPrefs = new DataPersistence(PlayerPrefToFileMigrator.DATA_STORE_PREFIX);
            // Three slots: the default user's open slot with 40 apples and 3 coins, an open named
            // slot with 5 apples, and a closed slot in position 5.
            playerPrefs.SetString("Slot_Infos0", Slot(PlayerPrefToFileMigrator.DEFAULT_TELLAREL_USER_NAME, true, apples: 40, coins: 3));
            playerPrefs.SetString("Slot_Infos1", Slot("Lea", true, apples: 5, coins: 0));
            playerPrefs.SetString("Slot_Infos5", Slot("Tom", false, apples: 7, coins: 0));

            Treasure.Relaunch();

            // After the relaunch every slot key is gone, the closed slot's included.
            Assert.False(playerPrefs.HasKey("Slot_Infos0") || playerPrefs.HasKey("Slot_Infos1") || playerPrefs.HasKey("Slot_Infos5"));
            Assert.Equal(5, Treasure.SavedStatus("Lea").m_DataBkCounterMgr.GetData("Apple").m_Nb);
            // The closed slot gets no profile file.
            Assert.False(File.Exists(Treasure.ProfileFile("Tom")));
            // The default user's slot becomes the profile that SavedStatus reads with no name; its
            // max cash ever held is 3.8 for 3 coins and 40 apples.
            Assert.Equal(3.8f, Treasure.SavedStatus().m_DataBkCounterMgr.m_maxCashEverHeld, 3);
            Treasure.Enter();
            // Entering the world on that profile finds the slot's 40 apples as a known count.
            Assert.Equal(40, BkCounterMgr.Inst.GetCounter(Model.Apple).GetNb());
        }

        [Fact]
        public void G17_SaveProgress_ResettingTheProgressionStartsThePlayerOverInANewerGeneration()
        {
            Account.Boot();
            Account.PlayAsAda();
            Treasure.Enter();
            Treasure.PickApple();
            Treasure.GoTo(Choice.Map);
            string profile = ProfileContextManager.Instance.Profile.Id;
            Assert.Equal(1, Treasure.SavedStatus(profile).m_DataBkCounterMgr.GetData("Apple").m_TotalUnknown);

            // Resolved from the project container; the returned task is polled because it
            // completes only across frames, while the game reloads to the intro puzzle.
            UniTask reset = ProjectContext.Instance.Container.Resolve<IResetProgressionCommand>().Execute();
            Assert.True(Host.RunUntil(() => reset.Status != UniTaskStatus.Pending && Account.ActiveScene == "ScIntroPuzzle"));

            ProfileStatusManager.StatusInfo saved = Treasure.SavedStatus(profile);
            // The same profile id's file now holds version 1 with no apple data.
            Assert.Equal(1, saved.version);
            Assert.Null(saved.m_DataBkCounterMgr.GetData("Apple"));
            ScTreasure world = Treasure.Enter();
            // The blank status starts back on the apple stage with nothing unknown.
            Assert.Equal(Choice.Apple, world.GetCurrentStage());
            Assert.Equal(0, BkCounterMgr.Inst.GetCounter(Model.Apple).GetTotalUnknown());
        }

        /// <summary>
        /// Each ?. yields null when no status is stored or it has no Apple data, and ?? turns that
        /// into 0.
        /// </summary>
        static int ApplesSaved() => Treasure.StoredStatus?.m_DataBkCounterMgr.GetData("Apple")?.m_TotalUnknown ?? 0;

        // A slot as the old version kept it in PlayerPrefs: the player's status in JSON.
        static string Slot(string player, bool open, int apples, int coins)
        {
            var status = new ProfileStatusManager.StatusInfo { m_PlayerName = player, m_SlotIsOpen = open };
            status.m_DataBkCounterMgr.m_LItemData["Apple"] = new PersistantData_BkCounter { m_Nb = apples };
            status.m_DataBkCounterMgr.m_LItemData["Coin"] = new PersistantData_BkCounter { m_Nb = coins };
            // Serialised with the persistence library's serializer, as the migrator reads it back
            // from PlayerPrefs on the next launch.
            return new JsonSerializor().Serialize(status);
        }
    }
}
