/*
 * Drives the game under each host layer and checks what the layer changes. Under the family app,
 * the parents' bubble opens the family's profile menu behind a parents' gate. The first diamond of
 * a constellation raises a rating dialog whose later or rate choice both let the diamond animation
 * finish, while the game alone and the account layer raise none. Each test enters the treasure
 * world and moves to the diamond stage, then calls AchieveTheFirstDiamond. That method resets the
 * diamond progression to its first level, so one world can be driven through it twice, and
 * Concluded is the shared end check polled after each diamond.
 */
using TalreLin.BigNumbers.Core;
using TalreLin.BigNumbers.Core.Models.Diamonds;
using TalreLin.BigNumbers.Core.Progression;
using UnityEngine;
using Xunit;
using Choice = TalreLin.BigNumbers.Core.ScTreasure.StageChoice;
using State = TalreLin.BigNumbers.Core.Progression.DiamondProgressionManager.State;

namespace Tests
{
    public class G15_ServiceLayersTests
    {
        /// <summary>
        /// DealBubble is the scene path of the cloned bubble shown over the aubergine, polled
        /// before the deal is closed; RateDialog is the provider name FamilyDialog looks up.
        /// </summary>
        const string DealBubble = "DiamondStage/Aubergine/BubbleContainer/BubbleIntIconIcon(Clone)", RateDialog = "RateAppDialogProvider";

        /// <summary>
        /// Expression-bodied, so Inst is read on each access and follows whichever game is
        /// currently booted.
        /// </summary>
        static DiamondProgressionManager Diamonds => DiamondProgressionManager.Inst;

        // The family app's parent has access: the game opens under the family's layer.
        static void PlayInTheFamilyApp()
        {
            Family.Boot();
            Start.Servers.TellaRel.GrantSubscription(Family.Manager.Session.Data.userId, "family_monthly");
            Family.Manager.GoToTellaRelIntro();
            Host.RunFrames(200);
            Assert.Equal("ScIntroPuzzle", Account.ActiveScene);
        }

        [Fact]
        public void G15_ServiceLayers_TheFamilysParentsBubble_GoesToTheFamilysProfileMenu()
        {
            PlayInTheFamilyApp();

            Game.Touch("MenuBubble/BubbleParents", 200);

            Assert.Equal("TellaRelGameMenu", Account.ActiveScene);
            Assert.NotNull(FamilyDialog.Shown("ParentsGateDialogProvider"));
        }

        // The family's layer asks for a rating after the first diamond of a constellation: later (Escape) goes on, rate opens
        // the app's store page; the constellation's animation ends either way.
        [Fact]
        public void G15_ServiceLayers_TheFamilysFirstDiamond_AsksForARating_WhoseRateOpensTheStorePage()
        {
            PlayInTheFamilyApp();
            ScTreasure world = Treasure.Enter();
            Treasure.GoTo(Choice.Diamond);

            AchieveTheFirstDiamond(world);
            // The dialog may take up to 1200 frames to appear, and while it is up the diamond
            // animation must still be running, so the dialog holds it.
            Assert.True(Host.RunUntil(() => FamilyDialog.Shown(RateDialog) != null, 1200), "no rating asked for");
            Assert.True(Diamonds.IsAnimating());
            // Escape is the later choice: it must close the dialog without opening any URL, and
            // the animation must then reach Concluded within 600 frames.
            Host.PressKey(KeyCode.Escape);
            Assert.True(Host.RunUntil(Concluded, 600), "the animation waits on after later");
            Assert.Null(FamilyDialog.Shown(RateDialog));
            Assert.Empty(Application.OpenedUrls);

            // AchieveTheFirstDiamond resets progression to level 0, so the same first diamond asks
            // for a rating a second time, now answered by rate.
            AchieveTheFirstDiamond(world);
            Assert.True(Host.RunUntil(() => FamilyDialog.Shown(RateDialog) != null, 1200), "no rating asked for");
            FamilyDialog.Tap("RateButton", RateDialog);
            // Assert.Single checks that exactly one URL was opened, since the later choice opened
            // none, and returns it for comparison with the store page built from the app
            // identifier.
            Assert.Equal($"https://play.google.com/store/apps/details?id={Application.identifier}", Assert.Single(Application.OpenedUrls));
            Assert.True(Host.RunUntil(Concluded, 600), "the animation waits on after rate");
        }

        // The game alone and the account services' layer ask for no rating: the constellation's animation ends by itself.
        [Fact]
        public void G15_ServiceLayers_TheGameAloneAndTheAccountLayer_AskNoRatingAfterTheFirstDiamond()
        {
            Game.Boot();
            ScTreasure world = Treasure.Enter();
            Treasure.GoTo(Choice.Diamond);
            AchieveTheFirstDiamond(world);
            Assert.True(Host.RunUntil(Concluded, 1200), "the game alone's animation does not end");
            // The game-alone run is quit before the account host boots in the same test.
            Host.Quit();

            Account.Boot();
            Account.PlayAsAda();
            world = Treasure.Enter();
            Treasure.GoTo(Choice.Diamond);
            AchieveTheFirstDiamond(world);
            Assert.True(Host.RunUntil(Concluded, 1200), "the account layer's animation does not end");
        }

        /// <summary>
        /// Both must hold: progression back to waiting for the next deal, and no animation left
        /// running.
        /// </summary>
        static bool Concluded() => Diamonds.GetState() == State.WaitForDeal && !Diamonds.IsAnimating();

        // The constellation's first diamond: the aubergine's first deal closed as the basket closes it, the diamond taken.
        static void AchieveTheFirstDiamond(ScTreasure world)
        {
            DiamondStage cave = world.GetStage<DiamondStage>();
            // Sets level 0, nothing achieved, waiting for a deal, so each call starts from the
            // constellation's first diamond.
            Diamonds.InitializeLevel(0, 0, State.WaitForDeal, false);
            Assert.True(Host.RunUntil(() => Account.Shows(DealBubble), 600), "no deal bubble over the aubergine");
            // Closes the deal straight through its manager instead of playing it in the basket.
            cave.GetDeal().dealManager.DealHasBeenValidatedAndClosed(cave.GetDeal());
            // Waits until a Diamond component is under the aubergine's container and the stage has
            // stopped animating; Unity's bool conversion of the found component is false when none
            // exists.
            Assert.True(Host.RunUntil(() => cave.Aubergine.DiamondContainer.GetComponentInChildren<Diamond>() && !cave.GetAnimating(), 300), "no diamond in the aubergine's hands");
            // Touching the aubergine takes the diamond; callers then expect an animation that ends
            // in Concluded.
            Game.Touch("DiamondStage/Aubergine");
        }
    }
}
