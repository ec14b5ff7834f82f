using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class T6_PaywallTests
    {
        const string Flow = "Canvas/PurchaseMenu/PurchaseFlowController";

        [Fact]
        public void T6_Paywall_ShowsTheBackendsPlans_AndAPurchaseTheStoreRefusesLeavesTheUserWithoutAccess()
        {
            Family.Boot();
            Account.Tap($"{Flow}/SellingPointsViewController/Screen/Continue", 100);
            Account.Tap($"{Flow}/FeatureComparisonViewController/Screen/Continue", 200);

            string[] plans = GameObject.Find($"{Flow}/ChoosePlanViewController/Screen/PlansWithoutTrail").transform.Cast<Transform>()
                .Select(option => option.Find("TitleLabel").GetComponent<Text>().text).ToArray();
            Assert.Contains("Monthly", plans);
            Assert.Contains("Annual", plans);

            Account.Tap($"{Flow}/ChoosePlanViewController/Screen/Purchase", 300);

            Assert.Equal("Something went wrong", GameObject.Find("TellaRelManager/Dialogs/UserChoiceDialogProvider/UserDialogPrefab(Clone)/Title").GetComponent<Text>().text);
            Assert.False(Family.Manager.AccessService.HasAccessToGame);
            Assert.Empty(Start.Servers.TellaRel.Receipts);
            Assert.Equal("TellaRelPurchaseMenu", Account.ActiveScene);
        }
    }
}
