/*
 * Checks collecting and spending in the treasure world through BkCounterMgr counters. Items
 * collected from trees, bees, rocks, fishermen and gold walls land as unknowns on their model's
 * counter, which Unknown reads. The tests drive generators by tapping through Game.Touch, or by
 * calling LogicUpdate with explicit time spans so state changes happen at exact durations.
 * OnScreen filters components to those visible on screen. Crack taps a rock at a source that no
 * other collider covers.
 */
using System;
using System.Linq;
using TalreLin.BigNumbers.Core;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Market;
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Core.Models.Apples;
using TalreLin.BigNumbers.Core.Models.Bees;
using TalreLin.BigNumbers.Core.Models.Fishes;
using TalreLin.BigNumbers.Core.Models.Gold;
using TalreLin.BigNumbers.Core.Models.Stones;
using TalreLin.BigNumbers.Core.Progression;
using UnityEngine;
using Xunit;
using Choice = TalreLin.BigNumbers.Core.ScTreasure.StageChoice;
using Fisher = TalreLin.BigNumbers.Core.Models.Fishes.FishGeneratorFisherman.FisherState;
using Object = UnityEngine.Object;

namespace Tests
{
    public class G5_CollectTests
    {
        [Fact]
        public void G5_Collect_ApplesFromATree_TheStonesOfARock_AFishermansFish_AndAFlyingBeeLandAsUnknownsOnTheirCounters()
        {
            Game.Boot();
            ScTreasure world = Treasure.Enter();
            // A fixed seed keeps the picked apple and the bee flights the same on every run.
            UnityEngine.Random.InitState(5);
            Treasure.PickApple();
            Assert.Equal(1, Unknown(Model.Apple));

            world.BeeSwarmManager.logicEnabled = true;
            // Bee logic is switched on and up to 900 frames run until a bee is on screen.
            Assert.True(Host.RunUntil(() => OnScreen<BeeItem>().Any(), 900), "no bee flew by");
            Game.Touch(OnScreen<BeeItem>().First().gameObject, 10);
            Assert.Equal(1, Unknown(Model.Bees));

            Treasure.GoTo(Choice.Stone);
            // The rock with the fewest stones is chosen, so it needs the fewest taps to burst.
            StGeneratorRock rock = Object.FindObjectsOfType<StGeneratorRock>().OrderBy(r => r.m_Logic.m_MaxItem).First();
            Crack(rock, rock.LimitOfStroke());
            Host.RunFrames(60);
            // The loop runs over a copy, so it does not depend on m_LItem staying the same while
            // stones are tapped.
            foreach (StItemStone stone in rock.m_LItem.ToList())
            {
                // Each stone is tapped at most five times and only while it is still Falling, and
                // every stone should end up counted.
                for (int tap = 0; tap < 5 && stone.m_State == StItemStone.State.Falling; tap++) Game.Touch(stone.gameObject, 10);
            }
            Assert.Equal(rock.m_Logic.m_MaxItem, Unknown(Model.Stone));

            Treasure.GoTo(Choice.Fish);
            // Single requires exactly one opened fisherman on the fish stage.
            FishGeneratorFisherman fisher = Object.FindObjectsOfType<FishGeneratorFisherman>().Single(f => f.m_Logic.m_State == GeneratorBase.State.Opened);
            fisher.m_PercentGotIt = 1;
            Assert.True(Host.RunUntil(() => fisher.m_FisherState == Fisher.ICanGetIt, 120));
            Game.Touch(fisher.transform.Find("Opened").gameObject, 30);
            Assert.Equal(1, Unknown(Model.Fish));
        }

        [Fact]
        public void G5_Collect_ARockBurstsIntoItsStonesOnTheTapThatReachesRoundOfStonesTimesFactor_ThenItsBlockerSellsTheNextQuarry()
        {
            Game.Boot();
            ScTreasure world = Treasure.Enter();
            Treasure.GoTo(Choice.Stone);
            StStage quarry = world.GetStage<StStage>();
            StGeneratorRock[] rocks = quarry.GetCurrentMiniScene().m_LGenerator.ToArray();
            // The four rocks of the first mini scene hold 5, 4, 3 and 2 stones.
            Assert.Equal(new[] { 5, 4, 3, 2 }, rocks.Select(r => r.m_Logic.m_MaxItem));
            // In the same order, they need 7, 5, 4 and 3 taps to burst.
            Assert.Equal(new[] { 7, 5, 4, 3 }, rocks.Select(r => r.LimitOfStroke()));

            // The smaller rocks are burst first, smallest first, so they cannot block taps on the
            // big one.
            foreach (StGeneratorRock rock in rocks.Skip(1).Reverse()) Crack(rock, rock.LimitOfStroke());
            StGeneratorRock big = rocks[0];
            // Six taps leave the big rock whole, and the seventh bursts it into its five stones.
            Crack(big, 6);
            Assert.False(big.HasExploded());
            Crack(big, 1);
            Assert.True(big.HasExploded());
            Assert.Equal(5, big.m_LItem.OfType<StItemStone>().Count(s => s.m_State == StItemStone.State.Falling));

            StToolBlocker blocker = quarry.GetCurrentMiniScene().m_ToolBlocker;
            // Up to 400 frames run until the blocker offers the way on for sale.
            Assert.True(Host.RunUntil(() => blocker.m_Logic.m_State == GeneratorBase.State.Buyable, 400), "the blocker did not sell the way on");
            Assert.InRange(blocker.m_Logic.m_Cost, 40, 48);
            // Holding the cost plus 2 apples means exactly 2 must remain after buying. The quarry
            // then moves to mini scene 1.
            BkCounterMgr.Inst.GetCounter(Model.Apple).SetNb(blocker.m_Logic.m_Cost + 2);
            Game.Touch(blocker.transform.Find("Buyable").GetComponentInChildren<MarketBubble>().gameObject, 120);
            Assert.Equal(1, quarry.m_Logic.m_CurrentMiniScene);
            Assert.Equal(2, BkCounterMgr.Inst.GetCounter(Model.Apple).GetNb());
        }

        [Fact]
        public void G5_Collect_AFishermanBitesAsHisChanceWalksPast89Percent_CatchesOnlyThen_SleepsAfterHalfHisCatches_AndTheNextIsBoughtForTwoCoinsAndFishesAtOnce()
        {
            Game.Boot();
            Treasure.Enter();
            Treasure.GoTo(Choice.Fish);
            FishGeneratorFisherman fisher = Object.FindObjectsOfType<FishGeneratorFisherman>().Single(f => f.m_Logic.m_State == GeneratorBase.State.Opened);
            GameObject opened = fisher.transform.Find("Opened").gameObject;

            // Starting from 0.5, five draws of Range(0,10) each add 0.05 when at most 5 and
            // subtract 0.05 otherwise. For example, three low draws and two high ones give 0.5 +
            // 0.15 − 0.10 = 0.55.
            fisher.m_PercentGotIt = 0.5f;
            UnityEngine.Random.InitState(11);
            float expected = 0.5f;
            for (int step = 0; step < 5; step++) expected += UnityEngine.Random.Range(0, 10) <= 5 ? 0.05f : -0.05f;
            // Re-seeding lets the 2-second update use the same draws the expected value was
            // computed from, and the update must make exactly five such steps.
            UnityEngine.Random.InitState(11);
            fisher.LogicUpdate(TimeSpan.FromSeconds(2));
            Assert.Equal(expected, fisher.m_PercentGotIt, 4);
            Game.Touch(opened, 30);
            // Tapping at this chance must catch nothing.
            Assert.Equal(0, Unknown(Model.Fish));

            fisher.m_PercentGotIt = 1;
            // At full chance, 0.41 seconds brings the fisherman to ICanGetIt, and the tap that
            // follows catches one fish.
            fisher.LogicUpdate(TimeSpan.FromSeconds(0.41));
            Assert.Equal(Fisher.ICanGetIt, fisher.m_FisherState);
            Game.Touch(opened, 30);
            Assert.Equal(Fisher.GotIt, fisher.m_FisherState);
            Assert.Equal(1, Unknown(Model.Fish));

            // This finds the smallest seed whose first Range(0,2) draw is 0. Re-seeding with it
            // makes the next update's draw 0, the case that sends the fisherman to sleep.
            int seed = 0;
            do UnityEngine.Random.InitState(++seed);
            while (UnityEngine.Random.Range(0, 2) > 0);
            UnityEngine.Random.InitState(seed);
            fisher.LogicUpdate(TimeSpan.FromSeconds(2.1));
            Assert.Equal(Fisher.GoToSleep, fisher.m_FisherState);
            // A further 2.1 seconds and then 19.9 seconds must bring the fisherman to Sleeping,
            // and 0.2 seconds more wakes him to Waiting.
            fisher.LogicUpdate(TimeSpan.FromSeconds(2.1));
            fisher.LogicUpdate(TimeSpan.FromSeconds(19.9));
            Assert.Equal(Fisher.Sleeping, fisher.m_FisherState);
            fisher.LogicUpdate(TimeSpan.FromSeconds(0.2));
            Assert.Equal(Fisher.Waiting, fisher.m_FisherState);
            // Waking resets the chance to m_PercentGotIt_Start.
            Assert.Equal(fisher.m_PercentGotIt_Start, fisher.m_PercentGotIt, 4);

            GeneratorBase second = Object.FindObjectsOfType<FishStage>().Single().generatorManager.m_LGenerator[1];
            BkCounterMgr.Inst.GetCounter(Model.Coin).SetNb(3);
            // A few frames run before the bubble is touched.
            Host.RunFrames(10);
            Game.Touch(second.transform.Find("Buyable").GetComponentInChildren<MarketBubble>().gameObject, 120);
            // Three coins less a price of 2 leaves 1, and the bought fisherman opens at once.
            Assert.Equal((GeneratorBase.State.Opened, 1), (second.m_Logic.m_State, BkCounterMgr.Inst.GetCounter(Model.Coin).GetNb()));
        }

        [Fact]
        public void G5_Collect_ATreeIsBoughtWithItsCostBuiltForItsDelayAndOpenedFromItsBox_AsTheTableSeedsANewPlayersTrees()
        {
            Game.Boot();
            ScTreasure world = Treasure.Enter();
            AppleGeneratorManager trees = world.GetStage<AppleStage>().generatorManager;
            GeneratorBase.Logic[] seeded = trees.m_LGenerator.Select(t => t.m_Logic).ToArray();
            // A new player has the first tree opened and the next eleven closed.
            Assert.Equal(new[] { GeneratorBase.State.Opened }.Concat(Enumerable.Repeat(GeneratorBase.State.Closed, 11)), seeded.Select(t => t.m_State));
            // The table's seeded values are checked: the first tree holds 5 apples, the second
            // costs 10 apples, and the twelfth holds 10 but costs 100 stones.
            Assert.Equal((5, 10, Model.Apple, 10, 100, Model.Stone), (seeded[0].m_MaxItem, seeded[1].m_Cost, seeded[1].m_CostModelName, seeded[11].m_MaxItem, seeded[11].m_Cost, seeded[11].m_CostModelName));
            Assert.Equal(new[] { GeneratorBase.State.Opened, GeneratorBase.State.Closed },
                world.GetStage<FishStage>().generatorManager.m_LGenerator.Take(2).Select(f => f.m_Logic.m_State));

            GeneratorBase tree = trees.m_LGenerator[1];
            // This brings a tree into view so its Buyable bubble can be found a few frames later.
            trees.ApparitionOneGenerator();
            Host.RunFrames(5);
            GameObject bubble = tree.transform.Find("Buyable").GetComponentInChildren<MarketBubble>().gameObject;
            BkCounter apples = BkCounterMgr.Inst.GetCounter(Model.Apple);
            apples.SetNb(9);
            // Nine apples are one short of the cost of 10, so the tree stays Buyable.
            Game.Touch(bubble, 30);
            Assert.Equal(GeneratorBase.State.Buyable, tree.m_Logic.m_State);
            apples.SetNb(12);
            // Twelve apples buy the tree, leaving 2, and it starts Constructing.
            Game.Touch(bubble, 120);
            Assert.Equal(GeneratorBase.State.Constructing, tree.m_Logic.m_State);
            Assert.Equal(2, apples.GetNb());

            // Time already spent in the state is subtracted, so the tree stops exactly 1 second
            // short of m_DelayConstructing. The next second must tip it into InBox.
            tree.LogicUpdate(TimeSpan.FromSeconds(tree.m_Logic.m_DelayConstructing - 1) - tree.m_Logic.m_StateLength);
            Assert.Equal(GeneratorBase.State.Constructing, tree.m_Logic.m_State);
            tree.LogicUpdate(TimeSpan.FromSeconds(1));
            Assert.Equal(GeneratorBase.State.InBox, tree.m_Logic.m_State);
            Host.RunFrames(5);
            Game.Touch(tree.transform.Find("InBox").gameObject, 60);
            Assert.Equal(GeneratorBase.State.Opened, tree.m_Logic.m_State);
            // After the box is opened, the tree must grow 5 apples within 300 frames.
            Assert.True(Host.RunUntil(() => tree.m_LItem.Count == 5, 300), "the new tree grew no apples");
        }

        [Fact]
        public void G5_Collect_TheMinersDigForTheGold_PayTheDoorInStones_DigItForItsTime_AndDescendWhenTapped()
        {
            Game.Boot();
            ScTreasure world = Treasure.Enter();
            Treasure.GoTo(Choice.Gold);
            // Tapping the door starts the first digging sub-stage, and Single requires exactly one
            // to be digging.
            Game.Touch(GameObject.Find("GoldStage/GoldDoor/Door"), 120);
            GoldSubStage mine = Object.FindObjectsOfType<GoldSubStage>().Single(s => s.State == GoldSubStageState.Digging);
            Assert.Equal(3, mine.GoldItems.Count);

            foreach (GoldItem gold in mine.GoldItems.ToList())
            {
                // Each gold item is tapped up to 20 times while still on the wall.
                for (int tap = 0; tap < 20 && gold.m_State == GoldItem.State.OnWall; tap++) Game.Touch(gold.gameObject, 20);
            }
            Host.RunFrames(60);
            Assert.Equal(3, Unknown(Model.Gold));
            // With all 3 golds taken, the mine waits for its door to be bought.
            Assert.Equal(GoldSubStageState.WaitingForDiggingDoor, mine.State);

            GameObject bubble = mine.Miner.BubbleContainer.GetComponentInChildren<MarketBubble>().gameObject;
            BkCounter stones = BkCounterMgr.Inst.GetCounter(Model.Stone);
            stones.SetNb(29);
            // Twenty-nine stones are not enough for the door.
            Game.Touch(bubble, 30);
            Assert.Equal(GoldSubStageState.WaitingForDiggingDoor, mine.State);
            stones.SetNb(35);
            // Thirty-five stones buy the door and leave 5, so the door costs 30.
            Game.Touch(bubble, 120);
            Assert.Equal(GoldSubStageState.DiggingDoor, mine.State);
            Assert.Equal(5, stones.GetNb());

            // 4.1 seconds of digging finish the door, and tapping the miner starts the descent.
            mine.LogicUpdate(TimeSpan.FromSeconds(4.1));
            Host.RunFrames(5);
            Assert.Equal(GoldSubStageState.WaitingForDescend, mine.State);
            Game.Touch(mine.Miner.gameObject, 120);
            Assert.Equal(GoldSubStageState.Descending, mine.State);
            GoldSubStage next = Object.FindObjectsOfType<GoldSubStage>().Single(s => s.State == GoldSubStageState.Digging);
            // The next sub-stage holds 4 golds, one more than the first, and the saved level
            // becomes 1.
            Assert.Equal(4, next.GoldItems.Count);
            Assert.Equal(1, world.GetStage<GoldStage>().save.level);
        }

        /// <summary>
        /// Reads the number of collected but not yet identified items on a model's counter.
        /// </summary>
        static int Unknown(Model model) => BkCounterMgr.Inst.GetCounter(model).GetTotalUnknown();

        static T[] OnScreen<T>() where T : Component => Object.FindObjectsOfType<T>().Where(c =>
        {
            // Value throws if Host.ScreenPoint returns no point.
            Vector2 point = Host.ScreenPoint(c.gameObject).Value;
            // Points on the screen's rim are excluded, and only points strictly inside the screen
            // count.
            return point.x > 0 && point.x < Screen.width && point.y > 0 && point.y < Screen.height;
        }).ToArray();

        // Taps a rock where no other rock hides it.
        static void Crack(StGeneratorRock rock, int taps)
        {
            // The chosen source is the first one a ray from its own screen point hits directly, so
            // another rock in front cannot catch the taps. First throws if every source is
            // covered.
            GameObject source = rock.GetSources().Select(s => s.gameObject).First(s =>
                Physics.Raycast(Camera.main.ScreenPointToRay(Host.ScreenPoint(s).Value), out RaycastHit hit) && hit.collider.gameObject == s);
            // Each tap spans 10 frames.
            for (int tap = 0; tap < taps; tap++) Game.Touch(source, 10);
        }
    }
}
