/*
 * A set method fills the labels and records the plan code and the price text. The button's click
 * is forwarded as OnClick carrying this option, so the owner of a list of options can tell which
 * plan was tapped. Each label, the indicator and the button are checked for null before use, so
 * any of them may be left unassigned.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TellaRel.PurchaseMenu
{
    // One plan on the choose-plan screen: its name, price and trial, selectable by a tap.
    public class PurchaseOption : MonoBehaviour
    {
        private const string TableReference = "TellaRel";

        [SerializeField] private Text titleLabel = default;
        [SerializeField] private Text priceLabel = default;
        [SerializeField] private Text badgeLabel = default;
        [SerializeField] private GameObject selectedIndicator = default;
        [SerializeField] private Button button = default;

        /// <summary>
        /// Price text for the purchase button, read through GetPurchaseButtonText; null until a set
        /// method runs.
        /// </summary>
        private string purchaseButtonText;

        /// <summary>
        /// Starts with an empty handler, so a click without subscribers does nothing.
        /// </summary>
        public event Action<PurchaseOption> OnClick = (PurchaseOption f) => { };

        public string PlanCode { get; private set; }

        private static string Localize(string key, params object[] args)
        {
            var table = UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetTable(TableReference);
            // A missing entry shows the key itself; args fill the entry's placeholders, such as
            // the discount percent.
            return table.GetEntry(key)?.GetLocalizedString(args) ?? key;
        }

        private void Awake()
        {
            // The listener is added once, in Awake; without a button the option can't be tapped.
            if (button != null)
            {
                button.onClick.AddListener(OnClicked);
            }
        }

        public void SetOneTimePurchase(NonConsumableIAPViewData oneTimePurchase)
        {
            PlanCode = oneTimePurchase.planCode;
            purchaseButtonText = oneTimePurchase.localizedPriceString;
            // One-time options never show a badge.
            SetTexts(Localize("purchase_menu_plan_one_time"), oneTimePurchase.localizedPriceString, null);
        }

        public void SetSubscription(SubscriptionPlanViewData plan, string badge)
        {
            PlanCode = plan.planCode;
            purchaseButtonText = plan.localizedPriceString;

            // Only a length of exactly 1 gets the monthly title; any other length, such as 12 or
            // 6, gets the annual title, and the interval unit is not consulted.
            var title = plan.planIntervalLength == 1
                ? Localize("purchase_menu_plan_monthly")
                : Localize("purchase_menu_plan_annual");
            // A given badge wins. Otherwise a positive discount makes one, for example 20 fills
            // the discount entry with 20. With neither, the badge stays empty and is hidden.
            if (string.IsNullOrEmpty(badge) && plan.discountPercent > 0)
            {
                badge = Localize("purchase_menu_plan_discount", plan.discountPercent);
            }

            SetTexts(title, plan.localizedPriceString, badge);
        }

        public void SetSelected(bool selected)
        {
            if (selectedIndicator != null)
            {
                selectedIndicator.SetActive(selected);
            }
        }

        public string GetPurchaseButtonText()
        {
            return purchaseButtonText;
        }

        private void OnClicked()
        {
            OnClick(this);
        }

        private void SetTexts(string title, string price, string badge)
        {
            if (titleLabel != null)
            {
                titleLabel.text = title;
            }

            if (priceLabel != null)
            {
                priceLabel.text = price;
            }

            if (badgeLabel != null)
            {
                // The badge label is hidden for null or empty text.
                badgeLabel.gameObject.SetActive(!string.IsNullOrEmpty(badge));
                badgeLabel.text = badge;
            }
        }
    }
}
