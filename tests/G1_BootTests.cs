/*
 * Checks which service layer the game runs on for each host and what that layer shows. The game
 * alone gets the default layer with the parents' bubble and neither a profile menu nor a rating.
 * The account product gets its own layer with the profile session menu, and the family app gets a
 * layer that may ask for a rating. The layer is read through AppContextLayerHelper.implementation,
 * which the first test shows is the container's instance and is cleared when the game quits.
 */
using TalreLin.BigNumbers.App;
using TalreLin.BigNumbers.App.Services.TalreLinAccount;
using TalreLin.BigNumbers.App.Services.TellaRel;
using UnityEngine;
using Xunit;
using Zenject;

namespace Tests
{
    public class G1_BootTests
    {
        [Fact]
        public void G1_Boot_TheGameAloneRunsTheDefaultLayer_WithTheParentsBubble_UntilItQuits()
        {
            Game.Boot();

            IAppContextServiceLayer layer = AppContextLayerHelper.implementation;
            Assert.IsType<DefaultServiceLayer>(layer);
            // The same instance, not just the same type, as the one bound in the project
            // container.
            Assert.Same(ProjectContext.Instance.Container.Resolve<IAppContextServiceLayer>(), layer);
            Assert.Equal("ScIntroPuzzle", Account.ActiveScene);
            // With no account, the game plays on the profile id auto.
            Assert.Equal("auto", ProfileContextManager.Instance.Profile.Id);
            Assert.True(Account.Shows("MenuBubble/BubbleParents"));
            Assert.False(layer.CanShowProfileSessionMenu());
            Assert.False(layer.CanShowRateAppDialog());

            Host.Quit();
            // Quitting clears the static layer reference.
            Assert.Null(AppContextLayerHelper.implementation);
        }

        // The account product's context wakes in the login scene, which its selection gives the account services' layer:
        // the game shows the profile session's menu instead of the parents' bubble, and its parent area quits the session.
        [Fact]
        public void G1_Boot_TheAccountLayer_ShowsTheProfileMenu_WhoseParentAreaQuitsTheSession()
        {
            Account.Boot();
            Account.PlayAsAda();

            IAppContextServiceLayer layer = AppContextLayerHelper.implementation;
            Assert.IsType<TalreLinAccountServiceLayer>(layer);
            Assert.Equal("ScIntroPuzzle", Account.ActiveScene);
            Assert.Equal("student-ada", ProfileContextManager.Instance.Profile.Id);
            Assert.True(Account.Shows("ProfileSessionMenu/ParentArea"));
            Assert.False(Account.Shows("MenuBubble/BubbleParents"));
            Assert.False(layer.CanShowRateAppDialog());

            ProfileContextManager game = ProfileContextManager.Instance;
            // The parent area must destroy the game's profile context; Unity's overloaded ==
            // reports destroyed objects as null, so the reference kept before the touch is
            // checked.
            Game.Touch("ProfileSessionMenu/ParentArea", 120);
            Assert.True(game == null);
            // The session ends on the account product's main menu.
            Assert.Equal("MainMenu", Account.ActiveScene);
        }

        // The family app's context is made once its manager is there: the game runs on the family's layer.
        [Fact]
        public void G1_Boot_TheFamilyLayer_WithTheManager_ShowsTheParentsBubble_AndMayAskForARating()
        {
            Family.Boot();
            // A subscription for the session's user is granted before going to the game's intro.
            Start.Servers.TellaRel.GrantSubscription(Family.Manager.Session.Data.userId, "family_monthly");
            Family.Manager.GoToTellaRelIntro();
            Host.RunFrames(200);

            IAppContextServiceLayer layer = AppContextLayerHelper.implementation;
            Assert.IsType<TellaRelServiceLayer>(layer);
            Assert.Equal("ScIntroPuzzle", Account.ActiveScene);
            Assert.NotNull(ProfileContextManager.Instance);
            Assert.True(Account.Shows("MenuBubble/BubbleParents"));
            Assert.False(layer.CanShowProfileSessionMenu());
            // Of the three layers, only this one allows the rating dialog.
            Assert.True(layer.CanShowRateAppDialog());
        }
    }
}
