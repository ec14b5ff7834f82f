using Start;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class T1_LaunchTests
    {
        [Fact]
        public void T1_Launch_SignsInAStubUserWithoutAccess_AndOpensThePaywall()
        {
            Family.Boot();

            Assert.True(Family.Manager.LoginAccessController.LoggedIn);
            Assert.True(Family.Manager.Session.Data.IsStubUser);
            Assert.False(Family.Manager.AccessService.HasAccessToGame);
            Assert.Equal("TellaRelPurchaseMenu", SceneManager.GetActiveScene().name);
            Assert.True(Account.Shows("Canvas/PurchaseMenu/PurchaseFlowController/SellingPointsViewController/Screen/Continue"));
        }
    }
}
