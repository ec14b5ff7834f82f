/*
 * Tests the treasure world's map stage: a place's bubble leads to that place's stage, the diamond
 * level decides which places are open, drags keep the map within its limits, and the menu button
 * saves the world and leaves. Two tests start from OnTheMapAtLevel1, which sets the level and the
 * visit count before moving to the map. The menu test moves to the map without setting a level.
 */
using System;
using TalreLin.BigNumbers.Core;
using TalreLin.BigNumbers.Core.Animation;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Map;
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Core.Progression;
using UnityEngine;
using Xunit;
using Choice = TalreLin.BigNumbers.Core.ScTreasure.StageChoice;
using State = TalreLin.BigNumbers.Core.Progression.DiamondProgressionManager.State;

namespace Tests
{
    public class G11_MapNavigationTests
    {
        /// <summary>
        /// Path prefix of the map's container, under which each place has a child of its own.
        /// </summary>
        const string Places = "MapStage/Container/";

        // A player back on the map at level 1 (the fourth visit: the tutorial no longer holds the bubbles back).
        static (ScTreasure world, MapStage map) OnTheMapAtLevel1()
        {
            Game.Boot();
            ScTreasure world = Treasure.Enter();
            // Level 1 waiting for a deal; the 60 frames after the move let the map settle before
            // its stage is read.
            DiamondProgressionManager.Inst.InitializeLevel(1, 0, State.WaitForDeal, false);
            TutoGlobal.Inst.m_MapVisitCounter = 3;
            Treasure.GoTo(Choice.Map);
            Host.RunFrames(60);
            return (world, world.GetStage<MapStage>());
        }

        [Fact]
        public void G11_MapNavigation_APlacesBubbleTakesThePlayerToItsStage_WithTheBasketOnItsModel()
        {
            (ScTreasure world, _) = OnTheMapAtLevel1();
            // Checked first, so that the basket's model after the trip shows that the bubble
            // changed it.
            Assert.NotEqual(Model.Stone, BkBasket.Inst.GetCurrentModel().m_ModelName);

            Game.Touch(Places + "Stone/BubbleContainer/BubbleMap(Clone)");

            // Reaching the stage is not enough: the clouds transition must also have ended.
            Assert.True(Host.RunUntil(() => world.GetCurrentStage() == Choice.Stone && !Transition.IsPlayingCloudsTransition(), 600), "the bubble does not lead to the quarry");
            Assert.Equal(Model.Stone, BkBasket.Inst.GetCurrentModel().m_ModelName);
        }

        [Fact]
        public void G11_MapNavigation_ALevelOpensItsPlacesOnly_AndTheMapIsHeldWithinItsEdges()
        {
            (ScTreasure world, MapStage map) = OnTheMapAtLevel1();

            // At level 1 only the cave, forest and quarry places (Diamond, Apple, Stone) are open,
            // and a closed place shows its gate. Each tuple carries the place so that a failure
            // names it.
            foreach ((Choice place, bool open) in new[] { (Choice.Diamond, true), (Choice.Apple, true), (Choice.Stone, true), (Choice.Fish, false), (Choice.Bee, false), (Choice.Gold, false), (Choice.Casino, false) })
            {
                MapSubStage sub = map.GetSubStage(place);
                Assert.Equal((place, open ? MapSubStage.MapSubStageState.Open : MapSubStage.MapSubStageState.Closed), (place, sub.State));
                Assert.Equal((place, !open), (place, sub.Gate.gameObject.activeSelf));
            }
            // A closed place shows no bubble, and touching its gate door leaves the player on the
            // map.
            Assert.False(Account.Shows(Places + "Fish/BubbleContainer"));
            Game.Touch(Places + "Fish/Gate/Door");
            Assert.Equal(Choice.Map, world.GetCurrentStage());

            Transform container = map.transform.Find("Container");
            foreach (float dx in new[] { -1800f, 1800f })
            {
                // Each drag is centred on the screen: for dx 1800 it runs from half the width
                // minus 900 to half the width plus 900.
                Vector2 from = new Vector2(Screen.width / 2f - dx / 2, Screen.height / 2f);
                Host.Drag(from, from + new Vector2(dx, 0), 40);
                // Waits for the touch to end, then 120 frames for the map to settle; it must rest
                // within its limits, with 0.01 of slack, on the side the drag went.
                Host.RunUntil(() => !Host.Touching);
                Host.RunFrames(120);
                Assert.InRange(container.position.x, map.GetMinX() - 0.01f, map.GetMaxX() + 0.01f);
                Assert.Equal(Math.Sign(dx), Math.Sign(container.position.x));
            }
        }

        [Fact]
        public void G11_MapNavigation_TheMenuButtonSavesTheWorld_AndGoesBackToTheIntroMenu()
        {
            Game.Boot();
            ScTreasure world = Treasure.Enter();
            Treasure.GoTo(Choice.Map);
            BkCounterMgr.Inst.GetCounter(Model.Apple).SetNb(7);
            // The menu button is touched only once the loading animation is gone.
            Assert.True(Host.RunUntil(() => !GameObject.Find("LoadAnimRod(Clone)"), 600), "the loading animation stays");

            Game.Touch("MainCamera/MenuButton/ButGoToMenu", 10);

            // Read only 10 frames after the touch: the stored world status must already hold the 7
            // apples. The intro menu must then follow within 900 frames.
            Assert.Equal(7, Treasure.StoredStatus.m_DataBkCounterMgr.GetData("Apple").m_Nb);
            Assert.True(Host.RunUntil(() => Account.ActiveScene == "ScIntroPuzzle", 900), "the intro menu is not loaded");
        }
    }
}
