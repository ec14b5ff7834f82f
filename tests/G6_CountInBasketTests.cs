/*
 * Drives the basket's addition through the running game as a player would. Each test opens the
 * basket by touching a counter (Open), drags a column's items into its chest or a transformer
 * (DragAll), and traces digits on draw areas through the "draw" command (Draw). The helpers
 * re-read the tray manager of BkLevel.Inst on every call, so each drag sees the trays as the
 * previous one left them. The asserts then check the counter's number and unknown total, the
 * tutorial state, how many draw areas are shown, or the number words spoken (Hear). Open boots the
 * game and enters the treasure world itself only when unknown items are asked for, so other tests
 * do both first.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Start;
using TalreLin.BigNumbers.Core;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Models;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Every test here starts from its own Game.Boot, through Open or directly, so no state is
    /// carried between tests.
    /// </summary>
    public class G6_CountInBasketTests
    {
        // The digits as a player traces them over a chest's draw area, in pixels from its centre (the tutor's path).
        const string Trace1 = "-60,77 0,137 0,-137";
        /// <summary>
        /// This is the path drawn wherever the test then expects a 2, as the counter asserts that
        /// follow it show.
        /// </summary>
        const string Trace2 = "-77,77 -60,120 0,137 60,120 77,68 51,9 -86,-137 86,-137";
        /// <summary>
        /// This is a path prefix: the area's index is appended to it, so Area + 0 finds
        /// ".../Draw0".
        /// </summary>
        const string Area = "MainCamera/Basket/DrawAreas/Draw";

        [Fact]
        public void G6_CountInBasket_TwoPickedApplesGoIntoTheChestAndTheTraced2BecomesTheCounter()
        {
            Game.Boot();
            Treasure.Enter();
            // The two picked apples become unknown apples on the counter, and the basket lays
            // these out for counting.
            Treasure.PickApple();
            Treasure.PickApple();
            // Open does not reboot here because unknown is 0, so the picked apples are kept.
            BkCounter apples = Open(Model.Apple);
            // Apples are shown as items (ShowElt), while the fish test further down expects cards.
            Assert.Equal(BkBasket.VisuMode.ShowElt, BkBasket.Inst.GetVisuMode());

            DragAll(0, Chest(0));
            // Both apples must reach the chest. A count below 2 means a drag missed its target.
            Assert.Equal(2, Chest(0).itemManager.CountNbItem());
            Draw(0, Trace2);

            // The digit being accepted is what closes the basket, and RunUntil returns false if it
            // is still open when its limit of 400 runs out.
            Assert.True(Host.RunUntil(() => !BkBasket.Inst.m_IsOpen, 400), "the basket stayed open");
            Assert.Equal(2, apples.GetNb());
            // The unknown apples are turned into the known 2, so none stay unknown.
            Assert.Equal(0, apples.GetTotalUnknown());
            Assert.True(TutoManager.Instance.m_TutoClicListPosition_Counting.GetUnderstood());
        }

        [Fact]
        public void G6_CountInBasket_AnIdlePlayerIsShownTheDigitByTheHand_WhichGoesOnceItIsTraced()
        {
            Game.Boot();
            Treasure.Enter();
            Treasure.PickApple();
            Treasure.PickApple();
            Open(Model.Apple);
            DragAll(0, Chest(0));
            NbrDrawMgr area = null;
            // The assignment inside the lambda keeps the found NbrDrawMgr for the later lines. The
            // area may not exist yet, which is why `?.` is used before GetComponent.
            Assert.True(Host.RunUntil(() => (area = GameObject.Find(Area + 0)?.GetComponent<NbrDrawMgr>()) != null && area.GetState() == NbrDrawMgr.State.Finger, 600), "no digit to trace");
            Animator hand = area.transform.Find("HandTuto").GetComponent<Animator>();
            // After 300 idle frames the tutorial hand must be showing the digit, with Drag on and
            // Disparition off.
            Host.RunFrames(300);
            Assert.True(hand.GetBool("Drag") && !hand.GetBool("Disparition"), "the hand did not show the digit");
            Draw(0, Trace2);
            // `!area` uses Unity's destroyed-object test, so the check passes whether the whole
            // area or only its NbrDrawTutoHand component is removed.
            Assert.True(Host.RunUntil(() => !area || !area.GetComponent<NbrDrawTutoHand>(), 300), "the tutorial hand stayed");
        }

        [Fact]
        public void G6_CountInBasket_TwelveApplesMakeATenInTheTransformerThatIsCarriedToTheTens()
        {
            // Asking for 12 unknown apples makes Open reboot and put them on the counter before
            // touching it.
            BkCounter apples = Open(Model.Apple, unknown: 12);
            BkTransfo2 transfo = BkLevel.Inst.m_TransfoMgr.GetTransfoSup(0);
            // Each pass drags a single item into the transformer above column 0 (times: 1), and
            // the loop stops once it turns off. Afterwards the tens column holds one item, meaning
            // ten units made one ten.
            for (int i = 0; i < 6 && transfo.m_IsOn; i++) DragAll(0, transfo, 1);
            Assert.Equal(1, Count(1));
            // A short three-point stroke is drawn on the first draw area before any chest is
            // filled.
            Draw(0, "0,35 0,0 0,-35");

            DragAll(0, Chest(0));
            DragAll(1, Chest(1));
            Draw(1, Trace2);
            // No frames follow this last trace, because the RunUntil calls below do the waiting.
            Draw(Area + 2, Trace1, 0);

            // Treasure.Spoken() must come to contain "12" once all digits are in.
            Assert.True(Host.RunUntil(() => Treasure.Spoken().Contains("12"), 300), "the total was not spoken");
            Assert.True(Host.RunUntil(() => apples.GetNb() == 12, 300), "the counter does not hold 12");
            Assert.Equal(0, apples.GetTotalUnknown());
        }

        [Fact]
        public void G6_CountInBasket_AWrongDigitIsAnsweredWithTheColumnSpoken_AfterThreeTheDigitIsShownToTrace()
        {
            // Two unknown fish are shown as cards (ShowCard) rather than items.
            BkCounter fish = Open(Model.Fish, unknown: 2);
            Assert.Equal(BkBasket.VisuMode.ShowCard, BkBasket.Inst.GetVisuMode());
            for (int wrong = 1; wrong <= 3; wrong++)
            {
                // The wrong digit is drawn on the chest object itself, by path, three times in a
                // row.
                Draw("MainCamera/Basket/Created/Level/TrayChest(Clone)", "-30,40 30,40 -10,-40", 0);
                // Words are gathered until the chest has counted this wrong answer and the spoken
                // column operation has ended.
                List<string> heard = Hear(() => Chest(0).m_NbFalseAnswer == wrong && BkBasketFunc.m_DoVisualForSayColumnOperation_HasSaidEnd, 400);
                Assert.Equal(wrong, Chest(0).m_NbFalseAnswer);
                // The first wrong answer is answered with "0 PLUS 2". From the second onwards, a
                // further "2" follows.
                Assert.Equal(wrong == 1 ? new[] { "0", "PLUS", "2" } : new[] { "0", "PLUS", "2", "2" }, heard);
            }
            Host.RunFrames(30);
            // After the third wrong answer the chest waits for recognition help, and the traced 2
            // is then taken.
            Assert.Equal(BkTrayBase.AnswerState.WaitForRecoHelp, Chest(0).m_AnswerState);

            Draw(0, Trace2);
            Assert.True(Host.RunUntil(() => fish.GetNb() == 2, 400), "the traced 2 was not counted");
        }

        [Fact]
        public void G6_CountInBasket_NotGuidedAFullChestWaitsForTheOthersBeforeItsDigitIsAsked()
        {
            Game.Boot();
            Treasure.Enter();
            BkCounter apples = BkCounterMgr.Inst.GetCounter(Model.Apple);
            // The counter holds 10 known apples plus 1 unknown, so column 1 gets a single item
            // once it is dragged.
            apples.SetNb(10);
            apples.AddNbUnknown(1, 0);
            BkBasket.Inst.AskToOpen();
            BkBasket.Inst.SetCurrentModel(Model.Apple);
            // In NotGuided mode, filling a chest does not by itself make a draw area appear.
            BkBasket.Inst.OpenForAddition(BkBasket.VisuMode.ShowElt, BkBasket.GuideMode.NotGuided);
            Host.RunFrames(200);

            DragAll(1, Chest(1));
            Assert.Equal(1, Chest(1).itemManager.CountNbItem());
            // No digit is asked while chest 0 is still unfilled.
            Assert.Equal(0, Shown());
            DragAll(0, Chest(0));
            // Once both chests are full, two draw areas are active at once.
            Assert.Equal(2, Shown());
        }

        /// <summary>
        /// Without unknown items, the caller must already have booted the game and entered the
        /// world.
        /// </summary>
        static BkCounter Open(Model model, int unknown = 0)
        {
            if (unknown > 0)
            {
                Game.Boot();
                Treasure.Enter();
                BkCounterMgr.Inst.GetCounter(model).AddNbUnknown(unknown, 0);
                BkCounterMgr.Inst.SetCounterVisible(model, true);
                Host.RunFrames(5);
            }
            BkCounter counter = BkCounterMgr.Inst.GetCounter(model);
            // The counter is touched for 200 frames. The basket must then be open for an addition,
            // or the test fails here.
            Game.Touch(counter.gameObject, 200);
            Assert.True(BkBasket.Inst.m_IsOpen && BkBasket.Inst.CurrentIsAddition(), "the basket is not open for the addition");
            return counter;
        }

        static BkTrayChest Chest(int column) => BkLevel.Inst.m_TrayMgr.GetChest(column);

        static BkTray[] Trays(int column) => Enumerable.Range(0, BkLevel.Inst.m_TrayMgr.m_NbLine - 1).Select(line => BkLevel.Inst.m_TrayMgr.GetTray(column, line)).ToArray();

        /// <summary>
        /// This sums the items of one column over the trays returned by Trays.
        /// </summary>
        static int Count(int column) => Trays(column).Sum(tray => tray.itemManager.CountNbItem());

        // Drags from the column's items to the chest or transformer until none is left (the hand takes those on its way).
        static void DragAll(int column, BkTrayBase to, int times = 6)
        {
            // A transformer is aimed at by its position. Any other target is cast to BkTray and
            // aimed at the middle of its global extern bounds.
            Vector3 target = to is BkTransfo2 transfo ? transfo.GetPos() : (((BkTray)to).GetGlobalExternMin() + ((BkTray)to).GetGlobalExternMax()) * 0.5f;
            // The loop ends after `times` drags or as soon as the column's trays are empty,
            // whichever comes first.
            for (int i = 0; i < times && Count(column) > 0; i++)
            {
                // Each drag starts from item 0 of the first non-empty tray, found again on each
                // pass.
                BkTray from = Trays(column).First(tray => tray.itemManager.CountNbItem() > 0);
                Host.Drag(Camera.main.WorldToScreenPoint(from.itemManager.GetItem(0).GetPos()), Camera.main.WorldToScreenPoint(target));
                // The test waits for the touch to be released, then gives the items 60 frames to
                // settle before the next drag.
                Host.RunUntil(() => !Host.Touching);
                Host.RunFrames(60);
            }
        }

        // The draw areas where a digit is asked.
        static int Shown() => GameObject.Find("MainCamera/Basket/DrawAreas").transform.Cast<Transform>().Count(area => area.gameObject.activeSelf);

        /// <summary>
        /// This gives 60 frames after the trace for the stroke to be recognised.
        /// </summary>
        static void Draw(int area, string points) => Draw(Area + area, points, 60);

        static void Draw(string path, string points, int frames)
        {
            // The target must exist within 200, and 30 frames are then given before the command
            // runs, with its output discarded to TextWriter.Null.
            Assert.True(Host.RunUntil(() => GameObject.Find(path) != null, 200), $"nothing to draw on at {path}");
            Host.RunFrames(30);
            new Commands(TextWriter.Null).Run($"draw {path} {points}");
            Host.RunFrames(frames);
        }

        // The number words spoken until the condition holds and a moment after, in order.
        static List<string> Hear(System.Func<bool> until, int frames)
        {
            // The children of the camera are recorded first, so that only sound objects created
            // later count as heard.
            var before = Camera.main.transform.Cast<Transform>().ToList();
            var sounds = new List<Transform>();
            var words = new List<string>();
            // Heard records each new child once, by its name with the "Sound : " prefix removed,
            // and then evaluates the caller's condition.
            bool Heard()
            {
                foreach (Transform sound in Camera.main.transform.Cast<Transform>().Where(sound => !before.Contains(sound) && !sounds.Contains(sound)))
                {
                    sounds.Add(sound);
                    words.Add(sound.name.Replace("Sound : ", ""));
                }
                return until();
            }
            Host.RunUntil(Heard, frames);
            // Another 30 frames catch words spoken just after the condition holds.
            for (int i = 0; i < 30; i++)
            {
                Host.RunFrame();
                Heard();
            }
            // Only "PLUS" and whole numbers are kept, so any other sound name is dropped.
            return words.Where(word => word == "PLUS" || int.TryParse(word, out _)).ToList();
        }
    }
}
