/*
 * Checks the progression summary that ProgressionCalculator builds from a stored profile and the
 * order it gives saves. The summary holds diamonds collected out of 21, current cash with every
 * counter priced in coins, and max cash plus the purchases of generators and houses. Summaries
 * rank by diamonds, then cash and purchases, then cash, then time played. Summary wraps a
 * hand-built status in a persistence model under the status manager's storage key, so each rule is
 * checked on exact inputs. Progress builds summaries directly for the ordering checks, while the
 * first test goes through real play and commit metadata.
 */
using System.Collections.Generic;
using System.Reflection;
using TalreLin.BigNumbers.App.Synchronization;
using TalreLin.BigNumbers.Core;
using TalreLin.BigNumbers.Core.House;
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Core.Progression;
using TalreLin.BigNumbers.Profiles;
using UnityEngine;
using VALROVIA.Persistence;
using Xunit;
using static TalreLin.BigNumbers.Core.Models.GeneratorBase;
using Choice = TalreLin.BigNumbers.Core.ScTreasure.StageChoice;

namespace Tests
{
    public class G18_ProgressionSummaryTests
    {
        [Fact]
        public void G18_ProgressionSummary_ASavedProfileIsWorthItsPickedApples_AndIsAheadOfItsEarlierSave()
        {
            Game.Boot();
            Treasure.Enter();
            Treasure.PickApple();
            Treasure.GoTo(Choice.Map);
            // The earlier commit is taken from the profile as saved on entering the map after one
            // apple; the later one after two more apples.
            var earlier = new ProfileStateManager.Commit(Treasure.SavedProfile());
            Treasure.GoTo(Choice.Apple);
            Treasure.PickApple();
            Treasure.PickApple();
            Treasure.GoTo(Choice.Map);
            var later = new ProfileStateManager.Commit(Treasure.SavedProfile());

            // The commit carries the summary as JSON under its progression metadata key.
            Progression progression = JsonUtility.FromJson<Progression>(later.Metadata["progression"]);
            Assert.Equal((0, 21), (progression.diamondsCollected, progression.totalDiamonds));
            // The three apples picked over both visits give 0.06 coins, and no diamond is
            // collected yet.
            Assert.Equal(0.06f, progression.currentCash, 4);
            // Comparing the later save against the earlier gives a negative result, so the more
            // advanced save sorts first.
            Assert.True(later.CompareTo(earlier) < 0, "the later save is not the newer");
        }

        [Fact]
        public void G18_ProgressionSummary_DiamondsAreThoseOfTheLevelsDone_ThoseSinceAndTheOneOfAnAgreedDeal_OrAllOnceFinished()
        {
            var status = new ProfileStatusManager.StatusInfo();
            status.m_DataDiamondManager.level = 2;
            status.m_DataDiamondManager.achieved = 1;
            status.m_DataDiamondManager.state = DiamondProgressionManager.State.WaitForDeal;
            // Level 2 with one diamond achieved while waiting for a deal: the two finished levels
            // give 6 and 5, plus the 1 achieved, 12 in all.
            Assert.Equal(6 + 5 + 1, Summary(status).diamondsCollected);

            status.m_DataDiamondManager.state = DiamondProgressionManager.State.DealAgreed;
            // In DealAgreed the agreed deal's diamond is also counted, 13.
            Assert.Equal(6 + 5 + 1 + 1, Summary(status).diamondsCollected);

            status.m_DataDiamondManager.gameFinished = true;
            // A finished game counts all 21 whatever its level; an empty model has no status and
            // reports 0 total.
            Assert.Equal(21, Summary(status).diamondsCollected);
            Assert.Equal(0, new ProgressionCalculator().Compute(new DataPersistenceObjectModel()).totalDiamonds);
        }

        [Fact]
        public void G18_ProgressionSummary_CashIsEveryCounterAtItsModelsPriceInCoins_CountedOrNot()
        {
            var status = new ProfileStatusManager.StatusInfo();
            status.m_DataBkCounterMgr.m_maxCashEverHeld = 50f;
            // Known and unknown amounts are both set, so the 10 unknown apples and 30 unknown bees
            // also feed the cash.
            foreach ((Model model, int known, int unknown) in new[]
            {
                (Model.Coin, 3, 0), (Model.Apple, 40, 10), (Model.Stone, 50, 0), (Model.Fish, 5, 0), (Model.Bees, 0, 30), (Model.FoodA, 1, 0),
                (Model.FoodB, 1, 0), (Model.FoodC, 1, 0), (Model.Gold, 1, 0), (Model.Candy, 100, 0), (Model.Diamond, 5, 0),
            })
            {
                status.m_DataBkCounterMgr.m_LItemData[model.ToString()] = new PersistantData_BkCounter { m_Nb = known, m_TotalUnknown = unknown };
            }

            Progression progression = Summary(status);

            // The expected total sums the counters' coin values; max cash and purchases stays at
            // the 50 held, as no purchase is stored.
            Assert.Equal(3 + 1 + 1 + 1 + 1 + 2 + 2 + 1 + 25, progression.currentCash, 3);
            Assert.Equal(50f, progression.maxCashAndPurchases, 3);
        }

        [Fact]
        public void G18_ProgressionSummary_PurchasesAreTheGeneratorsBoughtAndTheHousesBoughtWithTheirGiftsPaid()
        {
            var status = new ProfileStatusManager.StatusInfo();
            var market = new PersistantData_MarketStage();
            foreach ((State state, int cost, Model model) in new[]
            {
                (State.Buyable, 50, Model.Stone), (State.Constructing, 50, Model.Stone), (State.InBox, 2, Model.Coin), (State.Opened, 10, Model.Apple),
            })
            {
                market.m_DataGeneratorMgr.m_LDataGenerator.Add(new PersistantData_TsGeneratorBase { m_State = state, m_Cost = cost, m_CostModelName = model });
            }
            // The scene dictionary is a non-public instance field, so reflection is used to put
            // the market stage into it.
            var scenes = (Dictionary<string, PersistantData_Scene>)typeof(PersistantData_Treasure).GetField("m_LDataScene", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(status);
            scenes["MarketStage"] = market;
            // House5 still waits to be bought and adds nothing to the sum below.
            status.m_DataHouseManager.houseSaves.Add(new HouseProgressionManager.HouseSave("House5", HouseControllerState.WaitForBuyingHouse, 0, 0, 0));
            // House2's gifts 0 and 1 are opened, gift 2 is being built; all of House1's gifts are opened.
            status.m_DataHouseManager.houseSaves.Add(new HouseProgressionManager.HouseSave("House2", HouseControllerState.BuildingGift, 2, 0, 0));
            status.m_DataHouseManager.houseSaves.Add(new HouseProgressionManager.HouseSave("House1", HouseControllerState.Chill, 99, 0, 0));

            // Three terms for four generators: the one still buyable is not bought and adds
            // nothing.
            float generators = 1f + 2f + 0.2f;
            // House2 has four terms against two opened gifts, so the gift being built already
            // counts as paid.
            float house2 = 2f + 0.4f + 0.4f + 0.4f;
            // House1, at rest with gift index 99, counts every one of its gifts.
            float house1 = 1f + 0.4f + 0.6f + 1f + 1f + 1f + 0.4f + 1.4f;
            Assert.Equal(generators + house2 + house1, Summary(status).maxCashAndPurchases, 3);
        }

        [Fact]
        public void G18_ProgressionSummary_AProgressionIsAheadByItsDiamonds_ThenCashAndPurchases_ThenCash_ThenTimePlayed()
        {
            // In each line the earlier keys are equal and the later keys favour the other side, so
            // only the key under test decides; one more diamond outweighs far larger cash and
            // time.
            Assert.True(Progress(2, 0, 0, 0).CompareTo(Progress(1, 900, 900, 900)) > 0);
            Assert.True(Progress(1, 20, 0, 0).CompareTo(Progress(1, 10, 900, 900)) > 0);
            Assert.True(Progress(1, 20, 5, 0).CompareTo(Progress(1, 20, 4, 900)) > 0);
            Assert.True(Progress(1, 20, 5, 60).CompareTo(Progress(1, 20, 5, 30)) > 0);
            // A difference of 0.00001 in cash and purchases compares as equal.
            Assert.Equal(0, Progress(1, 20f, 5f, 60f).CompareTo(Progress(1, 20.00001f, 5f, 60f)));
        }

        static Progression Summary(ProfileStatusManager.StatusInfo status)
        {
            var profile = new DataPersistenceObjectModel();
            // Stored under the key the calculator reads the status from.
            profile.GetData()[ProfileStatusManager.StorageKey] = status;
            return new ProgressionCalculator().Compute(profile);
        }

        static Progression Progress(int diamonds, float cashAndPurchases, float cash, float time) =>
            new Progression { diamondsCollected = diamonds, totalDiamonds = 21, maxCashAndPurchases = cashAndPurchases, currentCash = cash, timeSpentInGame = time };
    }
}
