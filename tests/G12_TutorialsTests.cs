/*
 * Tests the tutorial hand in the treasure world: when it comes, what it points at, how a tap makes
 * a hint understood, and that an understood hint stays saved across a relaunch. Time is counted in
 * frames, with Second standing for 60 of them. The hand's phase (Down, Apparition, Disparition) is
 * read from the state of its animator's first layer. Positions are compared through
 * Host.ScreenPoint, within one unit.
 */
using TalreLin.BigNumbers.Core;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Core.Models.Diamonds;
using UnityEngine;
using Xunit;
using Choice = TalreLin.BigNumbers.Core.ScTreasure.StageChoice;

namespace Tests
{
    public class G12_TutorialsTests
    {
        /// <summary>
        /// Frames counted as one second of play in the waits below.
        /// </summary>
        const int Second = 60;

        static GameObject Hand => TutoManager.Instance.m_Hand;

        static TutoClicPosition AppleOnTree => TutoManager.Instance.m_TutoClicPosition_AppleOnTree;

        /// <summary>
        /// True only while the hand is active and its animator's first layer is in the named state.
        /// </summary>
        static bool HandIs(string state) => Hand.activeSelf && Hand.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);

        [Fact]
        public void G12_Tutorials_AnIdlePlayerIsShownTheRipeApple_TappedTheHintIsUnderstood_SavedAndNotShownAfterARelaunch()
        {
            Game.Boot();
            Treasure.Enter();
            // With no input after entering, the hand must be pointing within 10 seconds, over the
            // apple it targets.
            Assert.True(Host.RunUntil(() => HandIs("Down"), 10 * Second), "no hand after the player stood idle");
            GameObject apple = AppleOnTree.m_TargetToClic.gameObject;
            Assert.True(Vector2.Distance(Host.ScreenPoint(apple).Value, Host.ScreenPoint(Hand).Value) < 1, "the hand is not over the apple");

            // Tapping the apple marks the hint understood and hides the hand; after the move to
            // the map, the saved status holds the flag.
            Game.Touch(apple, 20);
            Assert.True(AppleOnTree.GetUnderstood());
            Assert.False(Hand.activeSelf);
            Treasure.GoTo(Choice.Map);
            Assert.True(Treasure.SavedStatus().m_DataTutoMgr.GetItemData(typeof(TutoClicPosition_AppleOnTree)).m_IsUnderstood);

            // After a relaunch the apple place is watched for 12 seconds, longer than the hand's
            // wait, and no hand may appear.
            Treasure.Relaunch();
            Treasure.Enter();
            Treasure.GoTo(Choice.Apple);
            Host.RunFrames(12 * Second);
            Assert.True(AppleOnTree.GetUnderstood());
            Assert.False(Hand.activeSelf);
        }

        [Fact]
        public void G12_Tutorials_TheHandWaitsWhileItsAppleIsOutOfSight_ComesEightSecondsAfterItIsInSight_AndAgainAfterEachShowing()
        {
            Game.Boot();
            Treasure.Enter();
            Treasure.GoTo(Choice.Map);
            // Nine seconds on the map give no hand, because the apple is out of sight.
            Host.RunFrames(9 * Second);
            Assert.False(Hand.activeSelf);

            Treasure.GoTo(Choice.Apple);
            // Seven seconds in sight give no hand, and it must appear within two more, so it comes
            // between 7 and 9 seconds after the apple is in sight.
            Host.RunFrames(7 * Second);
            Assert.False(Hand.activeSelf);
            Assert.True(Host.RunUntil(() => HandIs("Apparition"), 2 * Second), "no hand eight seconds after the apple came in sight");

            // After its showing ends the hand comes again within 9 seconds. The hint stays not
            // understood, because the apple was never tapped.
            Assert.True(Host.RunUntil(() => HandIs("Disparition"), 3 * Second), "the hand's showing did not end");
            Assert.True(Host.RunUntil(() => HandIs("Apparition"), 9 * Second), "the hand did not come again");
            Assert.False(AppleOnTree.GetUnderstood());
        }

        /// <summary>
        /// The hand is pointing and lies within one unit of the object at the path on screen.
        /// </summary>
        static bool HandOver(string path) => HandIs("Down") && Vector2.Distance(Host.ScreenPoint(GameObject.Find(path)).Value, Host.ScreenPoint(Hand).Value) < 1;

        [Fact]
        public void G12_Tutorials_AtDiamondLevel0_APlayerWithTwiceADealsCostInTheForestIsShownTheWayToTheMap_WithItOnTheMapTheCave()
        {
            Game.Boot();
            ScTreasure world = Treasure.Enter();
            // A new player (diamond level 0) who has understood the apple's and the map button's hints: only the cave's hints are left.
            foreach (TutoBase understood in new TutoBase[] { AppleOnTree, TutoManager.Instance.m_TutoClicPosition_Back }) understood.SetUnderstood(true);
            BkCounter apples = BkCounterMgr.Inst.GetCounter(Model.Apple);
            // The cave's current deal cost: with exactly that many apples, 12 seconds pass without
            // the hand pointing at the map button; with twice as many it does point there.
            int cost = world.GetStage<DiamondStage>().GetDeal().m_Cost;
            apples.SetNb(cost);
            Assert.False(Host.RunUntil(() => HandOver("MainCamera/MapButton"), 12 * Second), "the hand shows the way with the cost once in the forest");

            apples.SetNb(2 * cost);
            Assert.True(Host.RunUntil(() => HandOver("MainCamera/MapButton"), 12 * Second), "the hand does not show the way to the map");
            Assert.True(Host.RunUntil(() => HandIs("Disparition"), 3 * Second), "the hand's showing did not end");
            // Once the showing ends, moving to the map makes the hand point at the cave's place
            // within 12 seconds.
            Treasure.GoTo(Choice.Map);
            Assert.True(Host.RunUntil(() => HandOver("MapStage/Container/Diamond"), 12 * Second), "the hand does not show the cave");
        }
    }
}
