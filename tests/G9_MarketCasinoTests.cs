// G9: trading at the markets: a dealer's shop bought with stones, built, unboxed, then dealing as its table says; the
// deal managers' tables; the casino's roulette, whose first turn after a full charge always lands on the big win.
using System.Linq;
using TalreLin.BigNumbers.Core;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Market;
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Core.Progression.Deal;
using UnityEngine;
using Xunit;
using Choice = TalreLin.BigNumbers.Core.ScTreasure.StageChoice;
using Dealer = TalreLin.BigNumbers.Core.Market.MarketDeal.Dealer;
using State = TalreLin.BigNumbers.Core.Models.GeneratorBase.State;

namespace Tests
{
    /// <summary>
    /// Each test covers a market dealer or the casino, or the deal tables of the deal managers.
    /// </summary>
    public class G9_MarketCasinoTests
    {
        [Fact]
        public void G9_MarketCasino_TheApplesShopIsBoughtWithStones_BuiltInAMinute_Unboxed_AndTradesItsStonesForACoin()
        {
            Game.Boot();
            ScTreasure world = Treasure.Enter();
            BkCounter stones = BkCounterMgr.Inst.GetCounter(Model.Stone);
            // With 52 stones, the shop's price leaves 50, as checked after the purchase.
            stones.SetNb(52);
            Treasure.GoTo(Choice.Market);
            MarketShop shop = MarketShopManager.Instance.GetShop(Dealer.Apple);
            Assert.Equal(State.Buyable, shop.m_Logic.m_State);
            Assert.True(BkCounterMgr.Inst.IsCounterVisible(Model.Stone));

            // The shop is bought by touching the bubble under its "Buyable" child.
            Game.Touch(shop.transform.Find("Buyable").GetComponentInChildren<MarketBubble>().gameObject);
            Assert.True(Host.RunUntil(() => shop.m_Logic.m_State == State.Constructing, 300), "the shop was not bought");
            Assert.Equal(50, stones.GetNb());
            // This moves time to one second before construction ends: the delay, minus 1, minus
            // the time already spent in the state. With a delay of 60 and 2.5 s spent, 56.5 s are
            // elapsed.
            Treasure.Elapse(world, shop.m_Logic.m_DelayConstructing - 1 - shop.m_Logic.m_StateLength.TotalSeconds);
            Assert.Equal(State.Constructing, shop.m_Logic.m_State);
            // The last second moves the shop to InBox, and touching the box opens it.
            Treasure.Elapse(world, 1);
            Assert.Equal(State.InBox, shop.m_Logic.m_State);
            Game.Touch(shop.transform.Find("InBox").gameObject);
            Assert.Equal(State.Opened, shop.m_Logic.m_State);

            // The opened shop's three current deals are given as cost, cost model, gain and gain
            // model.
            Assert.Equal(new[] { (50, Model.Apple, 1, Model.Coin), (100, Model.Apple, 2, Model.Coin), (50, Model.Stone, 1, Model.Coin) },
                Enumerable.Range(0, 3).Select(i => shop.dealManager.GetCurrentDeal(i)).Select(d => (d.m_Cost, d.m_ModelNameCost, d.m_Gain, d.m_ModelNameGain)));
            // Bubble 2 is the 50-stone deal, so paying it takes every stone left.
            Pay.TapBubble(shop, 2);
            Assert.True(BkBasket.Inst.m_IsOpen, "the stones' deal did not open the basket");
            Pay.Subtract();
            Assert.True(Host.RunUntil(() => stones.GetNb() == 0 && !BkBasket.Inst.m_IsOpen, 600), $"the basket left {stones.GetNb()} stones");
            Game.Touch(Pay.Gain(shop, Model.Coin).gameObject);
            Assert.Equal(1, BkCounterMgr.Inst.GetCounter(Model.Coin).GetTotalUnknown());
        }

        [Fact]
        public void G9_MarketCasino_EachDealerDrawsItsDealsFromItsTable()
        {
            // Seeding Unity's random makes the drawn deals repeat from run to run.
            UnityEngine.Random.InitState(11);
            for (int draw = 0; draw < 20; draw++)
            {
                // For fixed tables the deals must be the same after any number of draws.
                Assert.Equal(new[] { (50, Model.Apple, 1, Model.Coin), (100, Model.Apple, 2, Model.Coin), (50, Model.Stone, 1, Model.Coin) }, Deals(new AppleDealManager(() => { }), draw));
                Assert.Equal(new[] { (5, Model.Fish, 1, Model.Coin), (10, Model.Fish, 3, Model.Coin), (30, Model.Bees, 1, Model.Coin) }, Deals(new FishDealManager(() => { }), draw));
                Assert.Equal(new[] { (100, Model.Apple, 1, Model.FoodA), (30, Model.Bees, 1, Model.FoodC), (5, Model.Fish, 1, Model.FoodB) }, Deals(new FoodDealManager(() => { }), draw));
                Assert.Equal(new[] { (1, Model.Gold, 4, Model.Gold) }, Deals(new CasinoDealManager(() => { }), draw));

                // The random dealer's deals share one food as cost, cost 1 or 2, and give 3 to 24
                // coins in steps of 3.
                var alea = Deals(new RandomDealManager(() => { }), draw);
                Assert.Single(alea.Select(d => d.costModel).Distinct());
                Assert.All(alea, d => Assert.True(d.cost is 1 or 2 && new[] { Model.FoodA, Model.FoodB, Model.FoodC }.Contains(d.costModel)
                    && d.gain % 3 == 0 && d.gain / 3 is >= 1 and <= 8 && d.gainModel == Model.Coin, $"alea {d}"));

                var gold = Deals(new GoldDealManager(() => { }), draw);
                // Gold deals 0 and 2 are fixed. Deals 1 and 3 pay an exact 25 to 35 coins per
                // gold.
                Assert.Equal(new[] { (10, 300), (50, 1500) }, new[] { gold[0], gold[2] }.Select(d => (d.cost, d.gain)));
                Assert.All(new[] { gold[1], gold[3] }, d => Assert.True(d.gain % d.cost == 0 && d.gain / d.cost is >= 25 and <= 35, $"gold {d}"));
                Assert.All(gold, d => Assert.True(d.costModel == Model.Gold && d.gainModel == Model.Coin));

                var bees = Deals(new BeeDealManager(() => { }), draw);
                Assert.Equal((2, Model.FoodC, 1, Model.Gold), bees[0]);
                // The bees' second deal sets a candy count of 3 to 7, paid with five times as much
                // gold. The third uses the same count with 3 to 6 gold per candy.
                int candies = bees[1].cost;
                Assert.InRange(candies, 3, 7);
                Assert.Equal((candies, Model.Candy, 5 * candies, Model.Gold), bees[1]);
                Assert.True(bees[2].cost == candies && bees[2].gain % candies == 0 && bees[2].gain / candies is >= 3 and <= 6, $"bees {bees[2]}");
            }
        }

        [Fact]
        public void G9_MarketCasino_AGoldPaysATurnOfTheRoulette_AndTheFirstTurnAfterAFullChargeIsTheBigWin()
        {
            Game.Boot();
            ScTreasure world = Treasure.Enter();
            // The casino shop is opened like any dealer and cast to MarketCasino. The random seed
            // is set just before the turns.
            var casino = (MarketCasino)Pay.OpenedShop(Dealer.Casino);
            BkCounter gold = BkCounterMgr.Inst.GetCounter(Model.Gold);
            gold.SetNb(2);
            Treasure.GoTo(Choice.Market5);
            UnityEngine.Random.InitState(3);

            // Time is moved two seconds before each tap of the roulette's bubble.
            Treasure.Elapse(world, 2);
            Pay.TapBubble(casino, 0);
            // Each turn of the roulette spends one gold.
            Assert.Equal(1, gold.GetNb());
            Host.RunFrames(600);
            int firstGains = casino.GetComponentsInChildren<ItemBase>().Length;
            Assert.True(firstGains > 0, "the first turn gave nothing");
            // Right after a turn the bubble is missing or inactive, so the roulette cannot be
            // turned again.
            Assert.False(casino.transform.Find("Bubble0")?.gameObject.activeInHierarchy ?? false, "the roulette turns again before it is charged");

            Host.RunFrames(600);
            // The "Times" text reads "10" before the second turn and "9" after it.
            Assert.Equal("10", casino.transform.Find("Times").GetComponent<TextMesh>().text);
            Treasure.Elapse(world, 2);
            Pay.TapBubble(casino, 0);
            Assert.Equal(0, gold.GetNb());
            Host.RunFrames(600);
            // Items beyond those from the first turn are the second turn's gains: all coins, from
            // 5 to 9 of them.
            ItemBase[] bigWin = casino.GetComponentsInChildren<ItemBase>().Skip(firstGains).ToArray();
            Assert.All(bigWin, item => Assert.Equal(Model.Coin, item.GetModelName()));
            Assert.InRange(bigWin.Length, 5, 9);
            Assert.Equal("9", casino.transform.Find("Times").GetComponent<TextMesh>().text);
        }

        static (int cost, Model costModel, int gain, Model gainModel)[] Deals(MarketDealManager deals, int draws)
        {
            // CreateDeals is called first, and NextDeal is called `draws` times. The deals current
            // at that point are then returned as tuples.
            deals.CreateDeals();
            for (int i = 0; i < draws; i++) deals.NextDeal();
            return Enumerable.Range(0, deals.GetNbDealSimultaneous()).Select(i => deals.GetCurrentDeal(i)).Select(d => (d.m_Cost, d.m_ModelNameCost, d.m_Gain, d.m_ModelNameGain)).ToArray();
        }
    }
}
