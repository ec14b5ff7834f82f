/*
 * Tests the intro menu's two bubbles and the loading screen's orientations. The play bubble leads
 * through loading to the treasure world. The parents bubble shows in the game's own boot but not
 * once a student plays in the account product. ScenesUntil records the scene changes it sees frame
 * by frame.
 */
using System.Collections.Generic;
using System.Linq;
using TalreLin.BigNumbers.Menus.Loading;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class G14_IntroMenuTests
    {
        const string Play = "MenuBubble/BubblePuzzle", Parents = "MenuBubble/BubbleParents";

        // The scenes that are active, one after the other, until the scene named is (or the frames run out).
        static List<string> ScenesUntil(string scene, int frames = 1200)
        {
            // Polls once per frame, so a scene that is active for less than a frame between polls
            // would not be listed.
            var seen = new List<string> { Account.ActiveScene };
            Host.RunUntil(() =>
            {
                if (seen.Last() != Account.ActiveScene) seen.Add(Account.ActiveScene);
                return Account.ActiveScene == scene;
            }, frames);
            return seen;
        }

        [Fact]
        public void G14_IntroMenu_ThePlayBubble_GoesThroughTheLoadingScreenToTheTreasure()
        {
            Game.Boot();
            Assert.True(Account.Shows(Play));

            // Zero frames after the touch, so the intro scene is still active when the recording
            // starts.
            Game.Touch(Play, 0);
            Assert.Equal(new[] { "ScIntroPuzzle", "ScLoading", "ScTreasure" }, ScenesUntil("ScTreasure"));
        }

        [Fact]
        public void G14_IntroMenu_TheParentsBubble_ShowsOnlyWhereTheServiceLayerShowsTheParentArea_BehindTheAgeGate()
        {
            Game.Boot();
            Game.Touch(Parents);
            Assert.True(Account.Shows("AgeGate/Root"));
            Assert.Null(GameObject.Find("ParentsZone"));

            // The account product is booted after the game: once a student logs in and plays, the
            // intro shows the play bubble but not the parents one.
            Account.Boot();
            Account.PlayAsAda();
            Host.RunFrames(100);
            Assert.Equal("ScIntroPuzzle", Account.ActiveScene);
            Assert.True(Account.Shows(Play));
            Assert.False(Account.Shows(Parents));
        }

        [Fact]
        public void G14_Loading_TheWorldAndTheMenusAreLandscape_TheRestPortrait()
        {
            // The world and the two intro menus allow both landscape orientations; the loading
            // scene allows both portrait ones.
            foreach (string scene in new[] { "ScIntroPuzzle", "ScIntroMarket", "ScTreasure" })
            {
                Assert.Equal(new[] { ScreenOrientation.LandscapeRight, ScreenOrientation.LandscapeLeft }, ScLoading.GetAllowedOrientations(scene));
            }
            Assert.Equal(new[] { ScreenOrientation.Portrait, ScreenOrientation.PortraitUpsideDown }, ScLoading.GetAllowedOrientations("ScLoading"));
        }
    }
}
