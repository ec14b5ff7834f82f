// G7: a deal paid through the basket: the dealer's bubble tapped, the subtraction done by hand (items matched, a ten or a
// hundred broken, the digits traced), the rest left on the counter and the dealer's gain picked up.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TalreLin.BigNumbers.Core;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Market;
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Core.Models.Diamonds;
using TalreLin.BigNumbers.Core.Progression;
using UnityEngine;
using Xunit;
using Choice = TalreLin.BigNumbers.Core.ScTreasure.StageChoice;
using Dealer = TalreLin.BigNumbers.Core.Market.MarketDeal.Dealer;

namespace Tests
{
    /// <summary>
    /// Each test opens a dealer's deal and pays it through the basket, using the Pay helpers at the
    /// end of this file.
    /// </summary>
    public class G7_PayDealTests
    {
        // In the market, before the apples' shop (opened), with the apple counter holding the number given.
        static (MarketShop shop, BkCounter apples) AtTheApplesShop(int apples)
        {
            Game.Boot();
            Treasure.Enter();
            Treasure.GoTo(Choice.Market);
            MarketShop shop = Pay.OpenedShop(Dealer.Apple);
            BkCounter counter = BkCounterMgr.Inst.GetCounter(Model.Apple);
            counter.SetNb(apples);
            Host.RunFrames(30);
            return (shop, counter);
        }

        [Fact]
        public void G7_PayDeal_ATappedDealIsPaidInTheBasketWithABorrow_TheCounterKeepsTheRest_AndTheGainIsPickedUp()
        {
            (MarketShop shop, BkCounter apples) = AtTheApplesShop(120);

            // Bubble 0 of the apples' shop is its 50-apple deal.
            Pay.TapBubble(shop, 0);
            BkBasket basket = BkBasket.Inst;
            Assert.True(basket.m_IsOpen && !basket.CurrentIsAddition(), "the 50 apples' bubble did not open the basket for a subtraction");
            Assert.Equal(new[] { 0, 2, 1 }, Enumerable.Range(0, 3).Select(c => Pay.Items(Pay.Tray(c, 0)).Count(i => i.m_Value > 0)));
            Assert.Equal(5, Pay.Tray(1, 1).itemManager.CountNbNegativeItem());
            // Chest goals give the digits of 120 - 50 = 70, units first: 0, 7, 0.
            Assert.Equal(new[] { 0, 7, 0 }, Enumerable.Range(0, 3).Select(c => BkLevel.Inst.m_TrayMgr.GetChest(c).GetGoalValue()));

            // The tens have 2 positives for 5 negatives, so after two matches the hundred must be
            // broken once.
            Assert.Equal(1, Pay.Subtract());
            // The counter drops to 70 only once the basket has closed.
            Assert.True(Host.RunUntil(() => apples.GetNb() == 70 && !basket.m_IsOpen, 600), $"the basket left {apples.GetNb()} apples");

            ItemBase coin = Pay.Gain(shop, Model.Coin);
            Game.Touch(coin.gameObject, 100);
            // Touching the landed coin adds it to the coin counter as one unknown coin.
            Assert.Equal(1, BkCounterMgr.Inst.GetCounter(Model.Coin).GetTotalUnknown());
        }

        [Fact]
        public void G7_PayDeal_ABubbleTurnsOnOnlyOnceTheCounterHoldsItsCost()
        {
            (MarketShop shop, BkCounter apples) = AtTheApplesShop(49);

            // At 49 apples the 50-apple bubble cannot open the basket.
            Pay.TapBubble(shop, 0);
            Assert.False(BkBasket.Inst.IsOpenOrAskedToOpen());
            apples.SetNb(50);
            Host.RunFrames(5);
            // At 50, deal 0 is possible, while deal 1, which costs 100 in the apples' table, is
            // not.
            Assert.True(shop.IsADealPossible(0));
            Assert.False(shop.IsADealPossible(1));
        }

        [Fact]
        public void G7_PayDeal_TheCavesDealSendsThePaidApplesToTheAubergine_AndGivesNothingToPickUp()
        {
            Game.Boot();
            ScTreasure world = Treasure.Enter();
            BkCounter apples = BkCounterMgr.Inst.GetCounter(Model.Apple);
            apples.SetNb(5);
            Treasure.GoTo(Choice.Diamond);
            DiamondStage cave = world.GetStage<DiamondStage>();
            Assert.True(Host.RunUntil(() => cave.BubbleDeal != null && cave.BubbleDeal.gameObject.activeInHierarchy, 600), "the aubergine shows no deal");

            // The deal bubble is touched at its screen point, since it is a DiamondStage member
            // rather than a path.
            Host.Touch(Host.ScreenPoint(cave.BubbleDeal.gameObject).Value);
            Assert.True(Host.RunUntil(() => BkBasket.Inst.m_IsOpen, 300), "the deal did not open the basket");
            Host.RunFrames(150);
            Pay.Subtract();
            // The paid apples appear among the items under the aubergine's parent.
            Assert.True(Host.RunUntil(() => cave.Aubergine.transform.parent.GetComponentsInChildren<ItemBase>().Any(i => i.GetModelName() == Model.Apple), 600), "the paid apples do not go to the aubergine");
            // The deal counts as agreed once the basket is closed and the progression has left
            // WaitForDeal.
            Assert.True(Host.RunUntil(() => !BkBasket.Inst.m_IsOpen && world.DiamondProgressionManager.GetState() != DiamondProgressionManager.State.WaitForDeal, 900), "the deal was not agreed");

            Assert.Equal(0, apples.GetNb());
            // Including inactive children, every item in the cave is an apple, so the dealer gives
            // nothing to pick up.
            Assert.All(cave.GetComponentsInChildren<ItemBase>(true), item => Assert.Equal(Model.Apple, item.GetModelName()));
        }
    }

    /// <summary>A player at a dealer: the shop open, its bubbles tapped, the basket's subtraction done by hand.</summary>
    public static class Pay
    {
        /// <summary>The dealer's shop, opened as a bought and built shop is (a test's precondition).</summary>
        public static MarketShop OpenedShop(Dealer dealer)
        {
            MarketShop shop = MarketShopManager.Instance.GetShop(dealer);
            // StartStateOpened is followed by ShowStateVisual, which puts the opened shop's
            // visuals in place.
            shop.StartStateOpened();
            shop.ShowStateVisual();
            return shop;
        }

        public static void TapBubble(MarketShop shop, int which)
        {
            // The bubble child "Bubble" + which may only appear after some frames, so it is waited
            // for before the touch.
            Assert.True(Host.RunUntil(() => shop.transform.Find("Bubble" + which) != null, 300), "no bubble " + which);
            Game.Touch(shop.transform.Find("Bubble" + which).gameObject, 150);
        }

        /// <summary>The gain that the dealer threw on the ground once it has landed.</summary>
        public static ItemBase Gain(MarketShop shop, Model model)
        {
            ItemBase gain = null;
            // Polling keeps the first child item of the given model. The 150 frames after it let
            // it land before it is touched.
            Assert.True(Host.RunUntil(() => (gain = shop.GetComponentsInChildren<ItemBase>().FirstOrDefault(i => i.GetModelName() == model)) != null, 600), "no " + model + " was given");
            Host.RunFrames(150);
            return gain;
        }

        public static BkTray Tray(int column, int line) => BkLevel.Inst.m_TrayMgr.GetTray(column, line);

        /// <summary>
        /// Items are copied into a list, so later drags do not change what is being enumerated.
        /// </summary>
        public static IEnumerable<ItemBase> Items(BkTray tray) => Enumerable.Range(0, tray.itemManager.CountNbItem()).Select(tray.itemManager.GetItem).ToList();

        /// <summary>Matches each negative item with a positive one of its column, breaking one of the next column where it has none,
        /// traces the digits asked for, then puts what is left in the chests: the number of borrows.</summary>
        public static int Subtract()
        {
            BkTrayMgr trays = BkLevel.Inst.m_TrayMgr;
            int columns = trays.m_NbColumn, borrows = 0;
            // At most 40 rounds are run, each tracing one asked digit or making one drag, while
            // any negative item remains.
            for (int i = 0; i < 40 && trays.CountNbNegativ() > 0; i++)
            {
                // An asked digit is traced before any further drag, and `continue` then checks the
                // negatives again.
                if (TraceOne()) continue;
                int c = Enumerable.Range(0, columns).First(k => Tray(k, 1).itemManager.CountNbNegativeItem() > 0);
                ItemBase minus = Items(Tray(c, 1)).First(x => x.m_Value < 0);
                // A positive of the same column may sit in either line.
                ItemBase plus = Items(Tray(c, 0)).Concat(Items(Tray(c, 1))).FirstOrDefault(x => x.m_Value > 0);
                if (plus != null) Drag(plus.GetPos(), minus.GetPos());
                else
                {
                    int from = Enumerable.Range(c + 1, columns - c - 1).First(k => Items(Tray(k, 0)).Any(x => x.m_Value > 0));
                    // That item is dropped onto the lower transformer of the lending column, and
                    // this counts as one borrow.
                    Drag(Items(Tray(from, 0)).First(x => x.m_Value > 0).GetPos(), BkLevel.Inst.m_TransfoMgr.GetTransfoInf(from).GetPos());
                    borrows++;
                }
            }
            Assert.Equal(0, trays.CountNbNegativ());
            // These 120 frames let the matched pairs resolve before the remaining items are moved.
            Host.RunFrames(120);
            for (int c = 0; c < columns; c++)
            {
                BkTrayChest chest = trays.GetChest(c);
                // For each column, up to 12 positives go to the centre of its chest's intern
                // bounds, stopping once none is left.
                for (int i = 0; i < 12; i++)
                {
                    ItemBase plus = Items(Tray(c, 0)).Concat(Items(Tray(c, 1))).FirstOrDefault(x => x.m_Value > 0);
                    if (plus == null) break;
                    Drag(plus.GetPos(), (chest.GetGlobalInternMin() + chest.GetGlobalInternMax()) * 0.5f);
                }
            }
            // The digits asked for the filled chests are then traced, at most 10, with 30 frames
            // after each.
            for (int i = 0; i < 10 && TraceOne(); i++) Host.RunFrames(30);
            return borrows;
        }

        static Vector2 Screen(Vector3 world) => Camera.main.WorldToScreenPoint(world);

        /// <summary>
        /// This reads an instance field by name, public or not, through reflection, and casts it to
        /// T. It is how m_ADrawLetter, m_DrawArea and m_CurrentLetter are reached.
        /// </summary>
        static T Field<T>(object target, string name) => (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);

        public static void Drag(Vector3 from, Vector3 to)
        {
            Host.Drag(Screen(from), Screen(to), 30);
            // The wait for release is bounded by 200, and 60 frames then let the drop take effect.
            Host.RunUntil(() => !Host.Touching, 200);
            Host.RunFrames(60);
        }

        // Traces the first digit that the basket asks for, stroke by stroke along its shape: false if it asks for none.
        static bool TraceOne()
        {
            // The first draw letter that is neither NotVisible nor Complete is the one being asked
            // for.
            BkDrawLetter letter = Field<BkDrawLetter[]>(BkBasket.Inst, "m_ADrawLetter")
                .FirstOrDefault(l => l != null && l.m_State != BkDrawLetter.State.NotVisible && l.m_State != BkDrawLetter.State.Complete);
            if (letter == null) return false;
            var area = Field<NbrDrawMgr>(letter, "m_DrawArea");
            // Tracing waits until the area is in its Finger state.
            Assert.True(Host.RunUntil(() => area.GetState() == NbrDrawMgr.State.Finger, 900), "no digit to trace");
            var shape = Field<NbrDrawLetter>(area, "m_CurrentLetter");
            for (int stroke = 0; stroke < shape.GetNbStroke(); stroke++)
            {
                // Each stroke's spline points are local to the area. Taken at z = -1, they are
                // turned into world and then screen points, and drawn as one touch.
                Host.Stroke(Enumerable.Range(0, shape.GetNbSplinePntInStroke(stroke)).Select(i =>
                {
                    Vector2 p = shape.GetSplinePntInStroke(stroke, i);
                    return Screen(area.transform.TransformPoint(new Vector3(p.x, p.y, -1)));
                }).ToArray());
                // Each stroke waits for release before the next stroke, so strokes are not merged.
                Host.RunUntil(() => !Host.Touching, 2000);
                Host.RunFrames(5);
            }
            Host.RunFrames(60);
            return true;
        }
    }
}
