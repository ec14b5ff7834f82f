/*
 * Builds and drives a plan picker. Initialize sorts one-time and subscription products into a
 * featured row and a full list, which is split by whether a plan has a trial, and spawns a
 * separate PurchaseOption instance for each slot. Clicks on an option are only re-raised through
 * OnPurchaseOptionSelected. Selection changes only through SetSelectedPurchaseOption, which
 * Initialize calls once for the annual plan and which is also public. The buttons raise events for
 * the owner to act on. A popup listing all plans slides in and out through coroutines, guarded so
 * only one runs at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Localization.Components;
using UnityEngine.Serialization;
using UnityEngine.UI;
using valrovia.ViewSystem;

namespace TellaRel.PurchaseMenu
{
    public class ChoosePlanView : View
    {
        [SerializeField] private ForceUpdateRectTransforms ForceUpdateRectTransforms = default;
        
        [SerializeField] CanvasGroup PopupMenuGroup = default;
        [SerializeField] RectTransform PopupMenuViewport = default;
        [SerializeField] Crystal.SafeArea safeArea = default;

        [FormerlySerializedAs("PlanContent")]
        [SerializeField] RectTransform FeaturedPlans = default;
        [SerializeField] RectTransform PlansWithoutTrail = default;
        [SerializeField] RectTransform PlansWithTrail = default;
        [SerializeField] GameObject PurchaseOptionPrefab = default;
        [SerializeField] GameObject NoTrailHeader = default;
        [SerializeField] GameObject WithTrailHeader = default;
        [SerializeField] Text WithTrailHeaderLabel = default;

        [SerializeField] ScrollRect PopupMenuInnerScrollRect = default;
        [SerializeField] RectTransform PopupMenuPlanViewport;
        [SerializeField] RectTransform PopupMenuPlanContent;

        [SerializeField] GameObject ViewAllPlansButton = default;
        [SerializeField] Text PurchaseButtonLabel = default;
        [SerializeField] Button CrossButton = default;
        [SerializeField] Button BackButton = default;

        [SerializeField] Text CancelAnytimeText = default;

        [SerializeField] ScrollRect ScrollRect = default;
        [SerializeField] RectTransform Viewport = default;
        [SerializeField] RectTransform Content = default;
        [SerializeField] Image ContentOverflowBackground = default;

        /// <summary>
        /// Both durations are in seconds. The popup fades over FADE_DURATION and slides over
        /// POPUP_DURATION, one after the other.
        /// </summary>
        const float FADE_DURATION = .2f;
        const float POPUP_DURATION = .3f;

        /// <summary>
        /// Holds the running open or close animation. While it is non-null, further open and close
        /// clicks are ignored.
        /// </summary>
        Coroutine routine = null;

        /// <summary>
        /// Each event starts with an empty handler, so it can be raised without a null check even
        /// when nobody has subscribed.
        /// </summary>
        public event Action<PurchaseOption> OnPurchaseOptionSelected = (PurchaseOption f) => { };
        public event Action OnConfirmPlan = () => { };
        public event Action OnClose = () => { };
        public event Action OnBack = () => { };
        public event Action OnTermsAndConditions = () => { };

        string selectedPlanCode;
        string selectedProductId;

        List<PurchaseOption> featuredPurchaseOptions;
        List<PurchaseOption> allPurchaseOptions;
        SubscriptionPlanViewData[] allSubscriptionPlans;

        /// <summary>
        /// The product SKU for the user's selected plan
        /// </summary>
        public string SelectedProductId => selectedProductId;

        /// <summary>
        /// The plans that are displayed when the menu is closed.
        /// </summary>
        public List<PurchaseOption> FeaturedPurchaseOptions => featuredPurchaseOptions;

        /// <summary>
        /// All possible plans
        /// </summary>
        public List<PurchaseOption> AllPurchaseOptions => allPurchaseOptions;

        /// <summary>
        /// The string table that both Localize overloads read from.
        /// </summary>
        private const string TableReference = "TellaRel";

        private static string Localize(string key)
        {
            return UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetLocalizedString(TableReference, key);
        }

        /// <summary>
        /// Formats the entry with args. When the table has no entry for key, this returns null
        /// instead of throwing.
        /// </summary>
        private static string Localize(string key, params object[] args)
        {
            var table = UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetTable(TableReference);
            var localized = table.GetEntry(key)?.GetLocalizedString(args);
            return localized;
        }

        /// <summary>
        /// nonConsumableIAPViewData and subscriptionPlans must be non-null, since FirstOrDefault is
        /// called on both.
        /// </summary>
        public void Initialize(bool showCrossButton, bool hasFreeTrail, NonConsumableIAPViewData[] nonConsumableIAPViewData, SubscriptionPlanViewData[] subscriptionPlans, string bundleId)
        {
            ShowCrossButton(showCrossButton);

            allSubscriptionPlans = subscriptionPlans;

            var oneTimePurchase = nonConsumableIAPViewData.FirstOrDefault();
            // Monthly means a MONTHS unit with length 1. Annual means any longer MONTHS plan, for
            // example length 12. In each case only the first match is used and any others are
            // ignored.
            var monthlyPlan = subscriptionPlans.FirstOrDefault((plan) => plan.planIntervalUnit.Equals("MONTHS") && plan.planIntervalLength == 1);
            var annualPlan = subscriptionPlans.FirstOrDefault((plan) => plan.planIntervalUnit.Equals("MONTHS") && plan.planIntervalLength > 1);

            featuredPurchaseOptions = new List<PurchaseOption>();
            allPurchaseOptions = new List<PurchaseOption>();

            // isKidsApp is set by an exact match with one hard-coded bundle id. It drops the
            // one-time purchase and the view-all button, and it moves the monthly plan into the
            // featured row.
            bool isKidsApp = bundleId == "com.ralvania.kids";

            ViewAllPlansButton.SetActive(!isKidsApp);

            // Outside the kids app, the one-time purchase appears twice, as separate instances in
            // the featured row and in the no-trial list.
            if (!isKidsApp && oneTimePurchase != null)
            {
                SpawnPurchaseOption(FeaturedPlans, oneTimePurchase, ref featuredPurchaseOptions);

                SpawnPurchaseOption(PlansWithoutTrail, oneTimePurchase, ref allPurchaseOptions);
            }
            if (monthlyPlan != null)
            {
                if (isKidsApp)
                {
                    SpawnPurchaseOption(FeaturedPlans, monthlyPlan, ref featuredPurchaseOptions);
                }
                else
                {
                    // Outside the kids app, the monthly plan goes only to the full list, under the
                    // trial or no-trial group depending on trialIntervalLength.
                    SpawnPurchaseOption(monthlyPlan.trialIntervalLength > 0 ? PlansWithTrail : PlansWithoutTrail, monthlyPlan, ref allPurchaseOptions);
                }
            }
            if (annualPlan != null)
            {
                // The annual plan is always featured and also placed in the full list, so it too
                // exists as two instances.
                SpawnPurchaseOption(FeaturedPlans, annualPlan, ref featuredPurchaseOptions);

                SpawnPurchaseOption(annualPlan.trialIntervalLength > 0 ? PlansWithTrail : PlansWithoutTrail, annualPlan, ref allPurchaseOptions);

                //choose an initial plan
                var initialPlan = featuredPurchaseOptions.First(x => x.PlanCode == annualPlan.planCode);
                // The featured annual instance is preselected; the lookup finds it because it was
                // added just above. With no annual plan, nothing is selected here and the buy
                // label is not set.
                SetSelectedPurchaseOption(initialPlan);
            }

            // Both group headers appear only when each group has at least one plan. A single group
            // is shown without headers.
            bool useTrailHeader = PlansWithTrail.childCount > 0 && PlansWithoutTrail.childCount > 0;
            NoTrailHeader.SetActive(useTrailHeader);
            WithTrailHeader.SetActive(useTrailHeader);
            WithTrailHeaderLabel.text = Localize("purchase_menu_choose_plan_with_trail_header", 7);

            // Calculate the height of the main menu to fit the background size
            Viewport.SetBottom(ContentOverflowBackground.rectTransform.rect.height);
            // The overflow check runs in a callback rather than right away, because rect heights
            // read just after spawning options and moving the viewport may not yet reflect the new
            // layout. Scrolling and the overflow background are enabled only when the content is
            // taller than the viewport.
            ForceUpdateRectTransforms.ForceUpdateOnNextLateUpdate(() =>
            {
                var shouldScroll = Content.rect.height > Viewport.rect.height;
                ContentOverflowBackground.enabled = shouldScroll;
                ScrollRect.vertical = shouldScroll;
            });
        }

        public void ShowCrossButton(bool showCrossButton)
        {
            CrossButton.gameObject.SetActive(showCrossButton);
            BackButton.gameObject.SetActive(!showCrossButton);
        }

        public void SetCancelAnytimeText(string text)
        {
            // Null or empty text hides the whole row by deactivating the label's parent.
            CancelAnytimeText.transform.parent.gameObject.SetActive(!string.IsNullOrEmpty(text));
            CancelAnytimeText.text = text;
        }

        public void OnPurchaseOptionClicked(PurchaseOption purchaseOption)
        {
            OnPurchaseOptionSelected(purchaseOption);
        }

        /// <summary>
        /// Only the exact instance passed in is marked selected. When a plan exists in both the
        /// featured row and the full list, only that one copy is highlighted.
        /// </summary>
        public void SetSelectedPurchaseOption(PurchaseOption purchaseOption)
        {
            //select current
            foreach (var option in featuredPurchaseOptions.Concat(allPurchaseOptions))
            {
                option.SetSelected(option == purchaseOption);
            }

            //update buy button label
            PurchaseButtonLabel.text = Localize("purchase_menu_choose_plan_buy", purchaseOption.GetPurchaseButtonText());
            // The PlanCode becomes the selected product id and is matched against the subscription
            // plans. A code with no matching subscription plan clears the cancel-anytime text.
            selectedProductId = purchaseOption.PlanCode;

            //update cancel anytime label
            var plan = allSubscriptionPlans.FirstOrDefault((x) =>
            {
                return x.planCode == selectedProductId;
            });
            if(plan != null)
            {
                var trialLength = plan.trialIntervalLength;

                var hasTrialLength = trialLength > 0;

                // trialIntervalLength is added as days here: a value of 7 shows the date seven
                // days from now.
                SetCancelAnytimeText(hasTrialLength ? Localize("purchase_menu_cancel_anytime", LocalizationUtility.GetShortMonthDayString(DateTime.Now.AddDays(trialLength))) : string.Empty);

                if (hasTrialLength)
                {
                    // A trial overrides the buy label set above with the free-trial text.
                    PurchaseButtonLabel.text = Localize("purchase_menu_feature_comp_start_free_trail");
                }
            }
            else
            {
                SetCancelAnytimeText("");
            }
        }

        public void OnPurchaseClicked()
        {
            OnConfirmPlan();
        }

        public void OnCloseButtonClicked()
        {
            OnClose();
        }

        public void OnBackButtonClicked()
        {
            OnBack();
        }

        public void OnTermsAndConditionsClicked()
        {
            OnTermsAndConditions();
        }
        
        public void OnOpenPopupButtonClicked()
        {
            if (routine != null)
            {
                return;
            }

            routine = StartCoroutine(OpenAnimation());
        }

        public void OnClosePopupButtonClicked()
        {
            if (routine != null)
            {
                return;
            }

            routine = StartCoroutine(CloseAnimation());
        }

        void SpawnPurchaseOption(Transform parent, NonConsumableIAPViewData oneTimePurchase, ref List<PurchaseOption> purchaseOptions)
        {
            var purchaseOption = SpawnPurchaseOption(parent, ref purchaseOptions);
            purchaseOption.SetOneTimePurchase(oneTimePurchase);
        }

        void SpawnPurchaseOption(Transform parent, SubscriptionPlanViewData plan, ref List<PurchaseOption> purchaseOptions)
        {
            var purchaseOption = SpawnPurchaseOption(parent, ref purchaseOptions);
            purchaseOption.SetSubscription(plan, null);
        }

        /// <summary>
        /// Spawns the prefab under parent and routes its OnClick to OnPurchaseOptionClicked, which
        /// only re-raises OnPurchaseOptionSelected. Each call adds one entry to purchaseOptions.
        /// </summary>
        PurchaseOption SpawnPurchaseOption(Transform parent, ref List<PurchaseOption> purchaseOptions)
        {
            var purchaseOption = Instantiate(PurchaseOptionPrefab, parent).GetComponent<PurchaseOption>();
            purchaseOption.OnClick += OnPurchaseOptionClicked;
            purchaseOptions.Add(purchaseOption);
            return purchaseOption;
        }

        IEnumerator OpenAnimation()
        {
            const float keyboardOffset = 750f; //visual offset defined in another layout

            // The inner list's top inset shrinks as the safe area's top margin grows. With
            // anchorMax.y of 0.95 it is 120 - 0.05 * 750 = 82.5; with 1.0 it is 120.
            var top = 120 - (1.0f - ((RectTransform)safeArea.transform).anchorMax.y) * keyboardOffset;
            ((RectTransform)PopupMenuInnerScrollRect.transform).SetTop(top);

            // Both edges move by the same canvasHeight, so the panel keeps its height while
            // starting one viewport height away from its resting offset of 0.
            var canvasHeight = PopupMenuViewport.rect.height;
            PopupMenuViewport.SetTop(canvasHeight);
            PopupMenuViewport.SetBottom(-canvasHeight);

            // Raycasts are blocked while the popup animates, but it stays non-interactive until
            // the slide ends, so taps reach neither the view behind nor the half-open menu.
            PopupMenuGroup.blocksRaycasts = true;
            PopupMenuGroup.interactable = false;
            PopupMenuGroup.alpha = 0.0f;

            var t = 0.0f;
            while (t < 1)
            {
                // Yielding before each step leaves alpha at 0 for the first frame. At 60 fps the
                // 0.2 s fade takes about twelve frames.
                yield return null;
                t += Time.deltaTime / FADE_DURATION;
                PopupMenuGroup.alpha = Mathf.Clamp01(t);
            }

            t = 0.0f;
            while (t < 1)
            {
                yield return null;
                t += Time.deltaTime / POPUP_DURATION;
                // OutBack goes past 1 near the end, so LerpUnclamped briefly makes the offset
                // negative. The panel passes its rest position before settling at 0.
                var offset = Mathf.LerpUnclamped(canvasHeight, 0, OutBack(0, 1.0f, Mathf.Clamp01(t)));
                PopupMenuViewport.SetTop(offset);
                PopupMenuViewport.SetBottom(-offset);
            }

            // Scrolling inside the popup is enabled only if its plan list is taller than its
            // viewport, measured after the slide has finished.
            PopupMenuInnerScrollRect.vertical = PopupMenuPlanContent.rect.height > PopupMenuPlanViewport.rect.height;
            PopupMenuGroup.interactable = true;

            routine = null;
        }

        IEnumerator CloseAnimation()
        {
            // Input is cut first. Raycasts stay blocked through the slide and fade and are
            // released last, so the view behind becomes clickable again only at the end.
            PopupMenuGroup.interactable = false;

            var canvasHeight = PopupMenuViewport.rect.height;

            var t = 0.0f;
            while (t < 1)
            {
                yield return null;
                t += Time.deltaTime / POPUP_DURATION;
                // Running OutBack from 1 to 0 mirrors the opening: the value dips below 0 near the
                // end, which briefly pushes the offset past canvasHeight before it ends at
                // canvasHeight.
                var offset = Mathf.LerpUnclamped(canvasHeight, 0, OutBack(1.0f, 0, Mathf.Clamp01(t)));
                PopupMenuViewport.SetTop(offset);
                PopupMenuViewport.SetBottom(-offset);
            }

            t = 0.0f;
            while (t < 1)
            {
                yield return null;
                t += Time.deltaTime / FADE_DURATION;
                PopupMenuGroup.alpha = Mathf.Clamp01(1.0f - t);
            }

            PopupMenuGroup.blocksRaycasts = false;

            routine = null;
        }

        /// <summary>
        /// Back-out easing from `from` to `to`. Shifting t to t - 1 makes it return `from` at t = 0
        /// and `to` at t = 1, and s = 1.15 sets the overshoot. For 0 to 1, t = 0.8 gives 1.0288.
        /// </summary>
        float OutBack(float from, float to, float t)
        {
            float c = to - from;
            var s = 1.15f;
            t = (t / 1) - 1;
            return c * (t * t * ((s + 1) * t + s) + 1) + from;
        }
    }
}
