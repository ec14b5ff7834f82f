/*
 * Checks that "already purchased" with nothing to restore sends the player to the login menu
 * behind the parent gate, with no access and no receipt.
 */
using Xunit;

namespace Tests
{
    public class T7_RestorePurchasesTests
    {
        [Fact]
        public void T7_RestorePurchases_FindingNone_OpensTheLoginWithoutGrantingAccess()
        {
            Family.Boot();

            Account.Tap("Canvas/PurchaseMenu/PurchaseFlowController/SellingPointsViewController/Screen/AlreadyPurchased", 200);

            Assert.Equal("TellaRelLoginMenu", Account.ActiveScene);
            // Before the login can go on, the parent gate's input field is up.
            Assert.True(Account.Shows("TellaRelManager/Dialogs/ParentsGateDialogProvider/UserDialogPrefab(Clone)/InputField"));
            Assert.False(Family.Manager.AccessService.HasAccessToGame);
            Assert.Empty(Start.Servers.TellaRel.Receipts);
        }
    }
}
