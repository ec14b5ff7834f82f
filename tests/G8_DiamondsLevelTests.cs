/*
 * Tests the aubergine's diamond deals in the cave: the first deal paid through the basket's
 * subtraction, the deal each level and achieved count gives, the level raised when a constellation
 * fills up, and the end of the game. Deals are either paid by hand (PayOneOfSixApples) or closed
 * straight through their deal manager (ConcludeTheDeal), and the aubergine is then touched to hand
 * over the diamond. DiamondProgressionManager.InitializeLevel places the progression at a level
 * and an achieved count before the cave is visited. Its state goes from WaitForDeal to DealAgreed
 * and back once the diamond is taken.
 */
using System.Linq;
using TalreLin.BigNumbers.Core;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Map;
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Core.Models.Diamonds;
using TalreLin.BigNumbers.Core.Progression;
using UnityEngine;
using Xunit;
using Choice = TalreLin.BigNumbers.Core.ScTreasure.StageChoice;
using State = TalreLin.BigNumbers.Core.Progression.DiamondProgressionManager.State;

namespace Tests
{
    public class G8_DiamondsLevelTests
    {
        /// <summary>
        /// These are the paths of the aubergine's deal bubble and of the aubergine, both under the
        /// diamond stage, used with Account.Shows and Game.Touch.
        /// </summary>
        const string DealBubble = "DiamondStage/Aubergine/BubbleContainer/BubbleIntIconIcon(Clone)", Aubergine = "DiamondStage/Aubergine";

        // The "1" that the tutor traces, in pixels from the draw area's centre.
        static readonly Vector2[] One = { new(-60, 77), new(-36, 101), new(-12, 125), new(0, 137), new(0, 86), new(0, 34), new(0, -17), new(0, -68), new(0, -120), new(0, -137) };

        static DiamondProgressionManager Diamonds => DiamondProgressionManager.Inst;

        [Fact]
        public void G8_DiamondsLevel_TheAuberginesFirstDealPaidThroughTheBasket_GivesTheFirstDiamondAndItsStar()
        {
            Game.Boot();
            ScTreasure world = Treasure.Enter();
            BkCounter apples = BkCounterMgr.Inst.GetCounter(Model.Apple);
            // Six apples pay the first deal of 5 and leave 1, as the asserts below check.
            apples.SetNb(6);
            Treasure.GoTo(Choice.Diamond);
            DiamondStage cave = world.GetStage<DiamondStage>();
            Assert.True(Host.RunUntil(() => Account.Shows(DealBubble), 600), "no deal bubble over the aubergine");

            Game.Touch(DealBubble, 150);
            Assert.True(BkBasket.Inst.m_IsOpen && !BkBasket.Inst.CurrentIsAddition(), "the deal does not open the basket for a subtraction");
            PayOneOfSixApples();

            // The trace ends the subtraction, and the progression must reach DealAgreed.
            Assert.True(Host.RunUntil(() => Diamonds.GetState() == State.DealAgreed, 600), "the deal is not agreed");
            Assert.Equal(1, apples.GetNb());
            Assert.True(Host.RunUntil(() => cave.Aubergine.DiamondContainer.GetComponentInChildren<Diamond>(), 300), "no diamond in the aubergine's hands");
            // Touching the aubergine takes the diamond, and the progression then returns to
            // WaitForDeal.
            Game.Touch(Aubergine);
            Assert.True(Host.RunUntil(() => Diamonds.GetState() == State.WaitForDeal, 2400), "the deal is not concluded");

            Assert.Equal(1, cave.GetConstellation().Achieved);
            // The map's diamond sub-stage is looked up with inactive children included, and it
            // must show the same achieved count as the cave.
            Assert.Equal(1, world.GetStage<MapStage>().GetComponentInChildren<MapDiamondSubStage>(true).GetConstellation().Achieved);
            Assert.Null(cave.Aubergine.DiamondContainer.GetComponentInChildren<Diamond>());
            // The next deal is the level 0 entry for one achieved diamond: 6 apples.
            Assert.Equal((6, Model.Apple), (cave.GetDeal().m_Cost, cave.GetDeal().m_ModelNameCost));
        }

        [Fact]
        public void G8_DiamondsLevel_EachLevelDealsItsTable_AndAFullConstellationRaisesTheLevel_OpeningItsMapAreas()
        {
            Game.Boot();
            ScTreasure world = Treasure.Enter();
            DiamondStage cave = world.GetStage<DiamondStage>();
            // One row is given per level, 0 to 5, with one entry per achieved count, so rows
            // shrink from six deals to one.
            var table = new (int cost, Model model)[][]
            {
                new[] { (5, Model.Apple), (6, Model.Apple), (7, Model.Apple), (8, Model.Apple), (9, Model.Apple), (15, Model.Apple) },
                new[] { (60, Model.Apple), (5, Model.Stone), (1, Model.Coin), (70, Model.Stone), (6, Model.Coin) },
                new[] { (6, Model.Fish), (8, Model.Coin), (225, Model.Apple), (10, Model.Coin) },
                new[] { (4, Model.FoodA), (30, Model.Coin), (3, Model.FoodB) },
                new[] { (30, Model.Gold), (10, Model.FoodB) },
                new[] { (54321, Model.Coin) },
            };
            for (int level = 0; level < table.Length; level++)
            {
                for (int achieved = 0; achieved < table[level].Length; achieved++)
                {
                    // After each placement one frame is run. The tuple repeats level and achieved
                    // so that a failing assert names its entry.
                    Diamonds.InitializeLevel(level, achieved, State.WaitForDeal, false);
                    Host.RunFrame();
                    Assert.Equal((level, achieved, table[level][achieved]), (level, achieved, (cave.GetDeal().m_Cost, cave.GetDeal().m_ModelNameCost)));
                }
            }

            // Level 0 with 5 achieved sets up its sixth and last deal, so concluding it fills the
            // constellation.
            Diamonds.InitializeLevel(0, 5, State.WaitForDeal, false);
            Host.RunFrames(5);
            Treasure.GoTo(Choice.Diamond);
            ConcludeTheDeal(cave);
            // The test waits up to 2400 for level 1, the map as current stage, and the end of the
            // animation.
            Assert.True(Host.RunUntil(() => Diamonds.Level == 1 && world.GetCurrentStage() == Choice.Map && !Diamonds.IsAnimating(), 2400), "the level is not raised on the map");

            MapStage map = world.GetStage<MapStage>();
            // Only the stone quarry opens, and its gate disappears. Fish, bee, gold and casino
            // stay closed, with the fish gate still up.
            Assert.Equal(MapSubStage.MapSubStageState.Open, map.GetSubStage(Choice.Stone).State);
            Assert.True(Host.RunUntil(() => !map.GetSubStage(Choice.Stone).Gate.gameObject.activeSelf, 900), "the stone quarry's gate stays");
            Assert.All(new[] { Choice.Fish, Choice.Bee, Choice.Gold, Choice.Casino }, locked => Assert.Equal(MapSubStage.MapSubStageState.Closed, map.GetSubStage(locked).State));
            Assert.True(map.GetSubStage(Choice.Fish).Gate.gameObject.activeSelf);
            Assert.Equal((60, Model.Apple), (cave.GetDeal().m_Cost, cave.GetDeal().m_ModelNameCost));
            // The saved diamond data holds the raised level.
            Assert.Equal(1, Treasure.StoredStatus.m_DataDiamondManager.level);
        }

        [Fact]
        public void G8_DiamondsLevel_TheLastDiamondFinishesTheGame_WithAParty_ThenDealsOneCoin()
        {
            Game.Boot();
            ScTreasure world = Treasure.Enter();
            DiamondStage cave = world.GetStage<DiamondStage>();
            // Level 5 has a single deal, so concluding it at 0 achieved completes the last
            // constellation.
            Diamonds.InitializeLevel(5, 0, State.WaitForDeal, false);
            Host.RunFrames(5);
            Treasure.GoTo(Choice.Diamond);
            ConcludeTheDeal(cave);
            Animator decor = cave.transform.Find("DiamondDecor").GetComponent<Animator>();
            // The party is seen through the decor animator's "launch" flag.
            Assert.True(Host.RunUntil(() => decor.GetBool("launch"), 1800), "no party");
            Assert.True(Host.RunUntil(() => !Diamonds.IsAnimating(), 600), "the party does not end");

            Assert.True(Diamonds.save.gameFinished);
            // The level stays at 5, and the next deal becomes one coin, while the cave stays the
            // current stage.
            Assert.Equal(5, Diamonds.Level);
            Assert.Equal((1, Model.Coin), (cave.GetDeal().m_Cost, cave.GetDeal().m_ModelNameCost));
            Assert.Equal(Choice.Diamond, world.GetCurrentStage());
        }

        // The deal closed as the basket closes it (its manager agrees it), the diamond taken from the aubergine's hands.
        static void ConcludeTheDeal(DiamondStage cave)
        {
            Assert.True(Host.RunUntil(() => Account.Shows(DealBubble), 600), "no deal bubble over the aubergine");
            // DealHasBeenValidatedAndClosed is called directly, the call made when the basket
            // closes, so no subtraction is played.
            cave.GetDeal().dealManager.DealHasBeenValidatedAndClosed(cave.GetDeal());
            // The test waits until the diamond is in the aubergine's hands and the cave has
            // stopped animating before touching it.
            Assert.True(Host.RunUntil(() => cave.Aubergine.DiamondContainer.GetComponentInChildren<Diamond>() && !cave.GetAnimating(), 300), "no diamond in the aubergine's hands");
            Game.Touch(Aubergine);
        }

        // 6 - 5: each apple dragged onto a missing one, the apple left into the units' chest, its "1" traced.
        static void PayOneOfSixApples()
        {
            BkTrayMgr trays = BkLevel.Inst.m_TrayMgr;
            ItemBase[] Items(System.Func<ItemBase, bool> which) => new[] { trays.GetTray(0, 0), trays.GetTray(0, 1) }
                .SelectMany(t => Enumerable.Range(0, t.itemManager.CountNbItem()).Select(t.itemManager.GetItem)).Where(which).ToArray();
            for (int drag = 0; drag < 5 && trays.CountNbNegativ() > 0; drag++)
            {
                // The first positive apple is dragged onto the last negative one, up to five
                // times, while any negative remains.
                Pay.Drag(Items(i => i.m_Value > 0)[0].GetPos(), Items(i => i.m_Value < 0).Last().GetPos());
            }
            Assert.Equal(0, trays.CountNbNegativ());
            Host.RunFrames(120);
            BkTrayChest chest = trays.GetChest(0);
            // The single apple left goes to the centre of the units chest, which must then be
            // Full.
            Pay.Drag(Items(i => i.m_Value > 0).Single().GetPos(), (chest.GetGlobalInternMin() + chest.GetGlobalInternMax()) * 0.5f);
            Assert.Equal(BkTrayChest.State.Full, chest.m_State);

            GameObject area = GameObject.Find("MainCamera/Basket/DrawAreas/Draw0");
            // The "1" is only traced once Draw0 has reached its Finger state.
            Assert.True(Host.RunUntil(() => area.GetComponent<NbrDrawMgr>().GetState() == NbrDrawMgr.State.Finger, 900), "no 1 to trace");
            Vector2 centre = Host.ScreenPoint(area).Value;
            Host.Stroke(One.Select(p => centre + p).ToArray());
            Host.RunUntil(() => !Host.Touching, 600);
            // These 200 frames let the digit be recognised and the basket close.
            Host.RunFrames(200);
        }
    }
}
