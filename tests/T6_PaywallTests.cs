/*
 * Walks the paywall from the selling points through the feature comparison and the plan choice to
 * a purchase the store declines. It checks each screen against the settings and the backend plans,
 * and checks that nothing is granted. The two helpers at the bottom read a text or the visibility
 * at a path under a given transform.
 */
using System.Collections.Generic;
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
        public void T6_Paywall_ListsTheFeatures_ShowsTheBackendsPlans_AndAPurchaseOfTheChosenPlanTheStoreRefusesLeavesTheUserWithoutAccess()
        {
            Family.Boot();
            Account.Tap($"{Flow}/SellingPointsViewController/Screen/Continue", 100);

            Transform[] rows = GameObject.Find($"{Flow}/FeatureComparisonViewController/Screen/FeatureList").transform.Cast<Transform>().ToArray();
            // Only active rows are counted, so the list may hold more rows than there are
            // features, but no more active ones.
            Assert.Equal(Family.Manager.Settings.Features.Count, rows.Count(row => row.gameObject.activeInHierarchy));
            // The first feature row compares profile counts, 1 on the free side and 6 on the paid
            // side, the same caps the profile tests see.
            Assert.Equal(("Child profiles", "1", "6"), (Text(rows[0], "Line1"), Text(rows[0], "LeftNumber/LeftLabel"), Text(rows[0], "RightNumber/RightLabel")));
            Assert.Equal("Learn to read", Text(rows[4], "Line1"));
            // The fifth row is a paid-only feature: the left side is empty, and the right side
            // shows a checkmark instead of a number.
            Assert.Equal((true, true, false), (Shown(rows[4], "LeftEmpty"), Shown(rows[4], "RightCheckmark"), Shown(rows[4], "RightNumber")));
            Account.Tap($"{Flow}/FeatureComparisonViewController/Screen/Continue", 200);

            Account.Tap($"{Flow}/ChoosePlanViewController/Screen/OpenPopup");
            Transform[] plans = GameObject.Find($"{Flow}/ChoosePlanViewController/Screen/PlansWithoutTrail").transform.Cast<Transform>().ToArray();
            Assert.Contains("Annual", plans.Select(option => Text(option, "TitleLabel")));
            Transform monthly = plans.Single(option => Text(option, "TitleLabel") == "Monthly");
            // The handler is invoked directly on the plan's button.
            monthly.Find("Button").GetComponent<Button>().onClick.Invoke();
            Host.RunFrames(30);
            Assert.True(Account.Shows($"{Flow}/ChoosePlanViewController/Screen/Purchase"));
            // Among both the regular and the featured plans, only the monthly plan shows a
            // selection indicator.
            Assert.Equal(new[] { monthly }, plans.Concat(GameObject.Find($"{Flow}/ChoosePlanViewController/Screen/FeaturedPlans").transform.Cast<Transform>()).Where(option => Shown(option, "SelectedIndicator")));

            var log = new List<string>();
            // The handler is added just around the purchase tap and removed right after, so the
            // log holds only what the purchase writes.
            Application.LogCallback keep = (message, stackTrace, type) => log.Add(message);
            Application.logMessageReceived += keep;
            Account.Tap($"{Flow}/ChoosePlanViewController/Screen/Purchase", 300);
            Application.logMessageReceived -= keep;

            // The store's product id is the application identifier with the plan name appended,
            // and the decline reason is logged by name.
            Assert.Contains($"Failed purchase for product {Application.identifier}.family_monthly because PaymentDeclined", log);
            Assert.Equal("Something went wrong", GameObject.Find("TellaRelManager/Dialogs/UserChoiceDialogProvider/UserDialogPrefab(Clone)/Title").GetComponent<Text>().text);
            Assert.False(Family.Manager.AccessService.HasAccessToGame);
            // A declined purchase sends no receipt to the server.
            Assert.Empty(Start.Servers.TellaRel.Receipts);
            Assert.Equal("TellaRelPurchaseMenu", Account.ActiveScene);
        }

        /// <summary>
        /// Transform.Find gives null for a missing path, so a missing child throws here rather than
        /// failing an assert.
        /// </summary>
        static string Text(Transform at, string path) => at.Find(path).GetComponent<Text>().text;

        /// <summary>
        /// A row or plan counts as shown only if it and all of its parents are active.
        /// </summary>
        static bool Shown(Transform at, string path) => at.Find(path).gameObject.activeInHierarchy;
    }
}
