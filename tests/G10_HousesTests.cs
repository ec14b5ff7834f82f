// G10: the nooms' houses: a house teases until the diamond level it asks for, is bought with stones through the basket,
// built in its delay and opened; its mole sells gifts that it builds and opens into candies; a knock on the closed door
// fast enough brings the noom out.
using System.Linq;
using TalreLin.BigNumbers.Core;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.House;
using TalreLin.BigNumbers.Core.Market;
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Core.Models.Candies;
using TalreLin.BigNumbers.Core.Progression;
using TalreLin.BigNumbers.Utilities;
using UnityEngine;
using Xunit;
using Choice = TalreLin.BigNumbers.Core.ScTreasure.StageChoice;
using State = TalreLin.BigNumbers.Core.House.HouseControllerState;

namespace Tests
{
    /// <summary>
    /// Drives the treasure world's houses through their states by setting counters, diamond levels
    /// and states directly, touching sellers, paying through the basket and moving world time
    /// forward with Treasure.Elapse. Each test boots the game, enters the treasure world and only
    /// then reads its house controllers from the progression manager's instance. Timed states are
    /// checked just before and just after their end: time is brought up to about a second short of
    /// the end, then two more seconds are added. Unity's random is seeded before steps that depend
    /// on chance. The Bubble helper waits for a seller's market bubble before it is touched.
    /// </summary>
    public class G10_HousesTests
    {
        [Fact]
        public void G10_Houses_AtLevelOneTheForestHouseIsBoughtForFiftyStones_BuiltInTwoMinutes_Opened_AndItsNoomAnswersTheDoor()
        {
            Game.Boot();
            ScTreasure world = Treasure.Enter();
            HouseController house = HouseProgressionManager.Inst.GetHouseController(HouseName.House1);
            BkCounter stones = BkCounterMgr.Inst.GetCounter(Model.Stone);
            // Exactly 50 stones: after the purchase the counter must read 0, so the house takes
            // the whole stock.
            stones.SetNb(50);
            // Level 1 with its second argument false; the 30 frames after it let the forest house
            // leave teasing and wait to be bought.
            DiamondProgressionManager.Inst.UpdateLevel(1, false);
            Host.RunFrames(30);
            Assert.Equal(State.WaitForBuyingHouse, house.State);

            // Seeds Unity's random so the bubble and basket steps play the same way on each run.
            UnityEngine.Random.InitState(1);
            Game.Touch(Bubble(house.House.Generator.transform), 150);
            Assert.Equal(BkBasket.VisuMode.ShowElt, BkBasket.Inst.GetVisuMode());
            // Pays in the open basket; the purchase then has up to 900 frames to reach the
            // building state.
            Pay.Subtract();
            Assert.True(Host.RunUntil(() => house.State == State.BuildingHouse, 900), $"the house was not bought: {house.State}");
            Assert.Equal(0, stones.GetNb());
            Host.RunFrames(5);
            // Adds whatever time is left to reach 119 seconds in the building state: if 3 seconds
            // have already passed, it adds 116. The house must still be building at 119 and
            // waiting to be opened two seconds later, at 121.
            Treasure.Elapse(world, 119 - house.StateTimeSpan.TotalSeconds);
            Assert.Equal(State.BuildingHouse, house.State);
            Treasure.Elapse(world, 2);
            Assert.Equal(State.WaitForOpeningHouse, house.State);

            // Touching the built house's gift opens it, which leaves the controller in Chill with
            // the door closed.
            Game.Touch(house.House.Generator.Gift.gameObject, 150);
            Assert.Equal(State.Chill, house.State);
            Assert.Equal(HouseState.Closed, house.House.HouseState);
            // Three knocks five frames apart come fast enough to open the door; the last test
            // shows that slower knocks do not.
            for (int knock = 0; knock < 3; knock++) Game.Touch(house.House.Wall.gameObject, 5);
            Assert.Equal(HouseState.Open, house.House.HouseState);
            // 120 frames for the noom to come out and reach its happy state.
            Host.RunFrames(120);
            Assert.Equal(HouseNoomState.Happy, house.House.NoomState);
        }

        [Fact]
        public void G10_Houses_EachHouseTeasesBelowItsDiamondLevel_AndItsBubbleOpensTheBasketOnlyForItsPrice()
        {
            Game.Boot();
            Treasure.Enter();
            HouseController forest = HouseProgressionManager.Inst.GetHouseController(HouseName.House1), lake = HouseProgressionManager.Inst.GetHouseController(HouseName.House2);
            Host.RunFrames(30);
            // Before any level is set both houses tease, and the forest house's generator has no
            // market bubble to touch.
            Assert.Equal((State.Teasing, State.Teasing), (forest.State, lake.State));
            Assert.Null(forest.House.Generator.GetComponentInChildren<MarketBubble>());

            DiamondProgressionManager.Inst.UpdateLevel(1, false);
            // One stone short of the forest house's 50, so its bubble must leave the basket shut
            // even though the house is for sale.
            BkCounterMgr.Inst.GetCounter(Model.Stone).SetNb(49);
            Host.RunFrames(30);
            Assert.Equal((State.WaitForBuyingHouse, State.Teasing), (forest.State, lake.State));
            Game.Touch(Bubble(forest.House.Generator.transform), 150);
            Assert.False(BkBasket.Inst.IsOpenOrAskedToOpen(), "49 stones opened the basket for a house of 50");

            // Only level 2 lifts the lake house out of teasing; at level 1 it was still teasing.
            DiamondProgressionManager.Inst.UpdateLevel(2, false);
            Host.RunFrames(30);
            Assert.Equal(State.WaitForBuyingHouse, lake.State);
        }

        [Fact]
        public void G10_Houses_TheMoleBuildsTheLakeHousesLadderInTwentySeconds_AndItsGiftThrowsThreeOrFourCandies()
        {
            Game.Boot();
            ScTreasure world = Treasure.Enter();
            HouseController house = HouseProgressionManager.Inst.GetHouseController(HouseName.House2);
            // The lake house is set straight to Chill with 20 stones; after 20 seconds at the fish
            // place its mole must be offering a gift.
            house.State = State.Chill;
            BkCounterMgr.Inst.GetCounter(Model.Stone).SetNb(20);
            Treasure.GoTo(Choice.Fish);
            Treasure.Elapse(world, 20);
            Assert.Equal(State.WaitForBuyingGift, house.State);

            // The mole's gift is bought the same way as the house: basket payment, then up to 900
            // frames to start building it.
            Game.Touch(Bubble(house.House.Mole.transform), 150);
            Pay.Subtract();
            Assert.True(Host.RunUntil(() => house.State == State.BuildingGift, 900), $"the gift was not bought: {house.State}");
            Host.RunFrames(5);
            // Same bracketing as the house build: at 19 seconds in the state the gift is still
            // building, at 21 it waits to be opened.
            Treasure.Elapse(world, 19 - house.StateTimeSpan.TotalSeconds);
            Assert.Equal(State.BuildingGift, house.State);
            Treasure.Elapse(world, 2);
            Assert.Equal(State.WaitForOpeningGift, house.State);

            // One more second before the mole is touched; the gift must open within 600 frames,
            // open the ladder element and move the deal index to 1.
            Treasure.Elapse(world, 1);
            Game.Touch(house.House.Mole.gameObject, 150);
            Assert.True(Host.RunUntil(() => house.State == State.OpeningGift, 600), "the mole's gift did not open");
            Assert.Equal(HouseElementState.Open, house.House.GetElement(HouseElementName.House2_Ladder).State);
            Assert.Equal(1, house.ElementDealIndex);
            Host.RunFrames(5);
            // Seed 7 fixes the candy throw; three seconds later the house holds 3 or 4 candies,
            // and the scene holds as many CandyItem objects.
            UnityEngine.Random.InitState(7);
            Treasure.Elapse(world, 3);
            Assert.InRange(house.candies.Count, 3, 4);
            Assert.Equal(house.candies.Count, UnityEngine.Object.FindObjectsOfType<CandyItem>().Length);
        }

        [Fact]
        public void G10_Houses_TheLakeHousesBedGiftThrowsItsOwnThreeOrFourCandies_NotTheBanjosTen()
        {
            Game.Boot();
            ScTreasure world = Treasure.Enter();
            HouseController house = HouseProgressionManager.Inst.GetHouseController(HouseName.House2);
            // Deal index 4 is set directly with the gift waiting to be opened, so buying and
            // building are skipped; the candy count must still be 3 or 4.
            house.ElementDealIndex = 4;
            house.State = State.WaitForOpeningGift;
            Treasure.GoTo(Choice.Fish);
            Treasure.Elapse(world, 1);
            Game.Touch(house.House.Mole.gameObject, 150);
            Assert.True(Host.RunUntil(() => house.State == State.OpeningGift, 600), "the mole's gift did not open");
            Host.RunFrames(5);
            Treasure.Elapse(world, 3);
            Assert.InRange(house.candies.Count, 3, 4);
        }

        [Fact]
        public void G10_Houses_TheDoorOpensOnlyToThreeKnocksWithinTwoSeconds_NumberedInTheNoomsColours()
        {
            Game.Boot();
            Treasure.Enter();
            House house = HouseProgressionManager.Inst.GetHouseController(HouseName.House1).House;
            HouseProgressionManager.Inst.GetHouseController(HouseName.House1).State = State.Chill;
            // Chill with the door closed is the state that the knocks act on.
            Host.RunFrames(10);
            Assert.Equal(HouseState.Closed, house.HouseState);

            Game.Touch(house.Wall.gameObject, 5);
            Game.Touch(house.Wall.gameObject, 5);
            // After two knocks the wall carries one knock text per knock, numbered 1 and 2 and
            // coloured in noom colours 1 and 2.
            HouseKnockText[] texts = house.Wall.GetComponentsInChildren<HouseKnockText>();
            Assert.Equal(new[] { "1", "2" }, texts.Select(t => t.GetComponent<TextMesh>().text));
            Assert.Equal(new[] { NoomMgr.GetNoomColor(1), NoomMgr.GetNoomColor(2) }, texts.Select(t => t.GetComponent<TextMesh>().color));
            // 120 frames clear the texts and the count, so the next knock counts as the first
            // again and the door stays closed.
            Host.RunFrames(120);
            Assert.Empty(house.Wall.GetComponentsInChildren<HouseKnockText>());
            Game.Touch(house.Wall.gameObject, 5);
            Assert.Equal(HouseState.Closed, house.HouseState);

            // With the knock just before, these two make three in quick succession, which opens
            // the door.
            Game.Touch(house.Wall.gameObject, 5);
            Game.Touch(house.Wall.gameObject, 5);
            Assert.Equal(HouseState.Open, house.HouseState);
        }

        /// <summary>
        /// Waits up to 300 frames for a MarketBubble under the seller and returns its object, or
        /// fails with the seller's name.
        /// </summary>
        static GameObject Bubble(Transform seller)
        {
            MarketBubble bubble = null;
            Assert.True(Host.RunUntil(() => (bubble = seller.GetComponentInChildren<MarketBubble>()) != null, 300), "no bubble at " + seller.name);
            return bubble.gameObject;
        }
    }
}
