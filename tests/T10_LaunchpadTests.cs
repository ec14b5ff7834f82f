/*
 * Checks that a user without access who taps Play on the launchpad lands on the purchase menu
 * scene and that no external URL is opened.
 */
using Xunit;

namespace Tests
{
    public class T10_LaunchpadTests
    {
        [Fact]
        public void T10_Launchpad_PlayingThisAppWithoutAccess_OpensThePaywall()
        {
            Family.Boot();
            Family.Manager.GoToLaunchpadMenu();
            UnityEngine.Host.RunFrames(300);

            Account.Tap("Canvas/Launchpad/LaunchpadViewController/Screen/Play", 300);

            Assert.Equal("TellaRelPurchaseMenu", Account.ActiveScene);
            Assert.Empty(UnityEngine.Application.OpenedUrls);
        }
    }
}
