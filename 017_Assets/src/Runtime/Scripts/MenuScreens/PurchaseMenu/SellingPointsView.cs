/*
 * Shows the value-proposition screen. Initialize picks the continue-button text from the trial
 * price string and chooses an AppInfo by bundle id, falling back to the first entry. It then fills
 * the hero image, hero text, entry-point feature label and selling-point list. After the next
 * forced layout update, it places the center content below the hero text. The button handlers only
 * re-raise events for the controller, and all text comes from the "TellaRel" string table.
 */
using TellaRel.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using UnityEngine.UI;
using valrovia.ViewSystem;

namespace TellaRel.PurchaseMenu
{
    public class SellingPointsView : View
    {
        [SerializeField] private Image HeroImage = default;
        [SerializeField] private Text HeroText = default;
        [SerializeField] private Text ContinueButtonText = default;
        [SerializeField] private Transform USPList = default;
        [SerializeField] private GameObject USPPrefab = default;
        /// <summary>
        /// Must hold at least one entry, because an unknown bundle id falls back to Apps[0].
        /// </summary>
        [SerializeField] private List<AppInfo> Apps = default;
        [SerializeField] private ForceUpdateRectTransforms ForceUpdateRectTransforms = default;
        [SerializeField] private Button alreadyPurchasedButton = default;
        [SerializeField] private Button noAccessButton = default;
        [SerializeField] private Button crossButton = default;
        [SerializeField] private LocalizeText noAccessButtonLocalizedText = default;
        [SerializeField] private ScrollRect ScrollRect = default;
        [SerializeField] private RectTransform Viewport = default;
        [SerializeField] private Image ContentOverflowBackground = default;
        [SerializeField] private Text EntryPointFeatureLabel = default;
        [SerializeField] private Image USPListBackground = default;
        [SerializeField] private Sprite USPListBackgroundSpriteEntryPointFeatureVisible = default;
        [SerializeField] private Sprite USPListBackgroundSpriteEntryPointFeatureHidden = default;
        [SerializeField] private RectTransform CenterContent = default;

        private const string TableReference = "TellaRel";

        public event Action OnContinue;
        public event Action OnAlreadyPurchasedSelected;
        public event Action OnClose;

        /// <summary>
        /// Synchronous lookup by key in the string table named by TableReference.
        /// </summary>
        private static string Localize(string key) => UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetLocalizedString(TableReference, key);
        /// <summary>
        /// Formats the entry with the given arguments and returns null when the key has no entry.
        /// </summary>
        private static string Localize(string key, params object[] args)
        {
            var table = (StringTable)LocalizationSettings.StringDatabase.GetTable(TableReference);
            return table.GetEntry(key)?.GetLocalizedString(args);
        }

        public void Initialize(string localizedFreePriceString, string bundleId)
        {
            // Null or empty means no trial, so the default continue text is used.
            if (string.IsNullOrEmpty(localizedFreePriceString))
            {
                SetContinueButtonText(Localize("purchase_menu_get_started_now"));
            }
            else
            {
                SetContinueButtonText(Localize("purchase_menu_try_for_x", localizedFreePriceString));
            }

            // The viewport's bottom is set from the overflow background's height.
            Viewport.SetBottom(ContentOverflowBackground.rectTransform.rect.height);

            // Example: if no entry matches the bundle id, the first configured app is shown.
            var appInfo = Apps.FirstOrDefault(x => x.bundleId == bundleId) ?? Apps[0];
            SetAppInfo(appInfo);

            // This is deferred to the forced layout update so that HeroText's rect already fits
            // the new text. Example: a y of -120 and a height of 80 give 120 + 80 + 26 = 226, so
            // CenterContent moves to y = -226.
            ForceUpdateRectTransforms.ForceUpdateOnNextLateUpdate(
                () =>
                {
                    var heroTextBottom = Mathf.Abs(HeroText.rectTransform.anchoredPosition.y) + HeroText.rectTransform.rect.height + 26;
                    CenterContent.anchoredPosition = new Vector2(CenterContent.anchoredPosition.x, -heroTextBottom);
                }
            );
        }

        public void ShowCrossButton(bool showCrossButton)
        {
            crossButton.gameObject.SetActive(showCrossButton);
        }

        public void OnContinueButtonClicked()
        {
            OnContinue.Invoke();
        }

        public void OnAlreadyPurchasedClicked()
        {
            OnAlreadyPurchasedSelected.Invoke();
        }

        public void OnCloseButtonClicked()
        {
            OnClose.Invoke();
        }

        private void SetAppInfo(AppInfo appInfo)
        {
            // An empty feature key is not looked up, and the empty text hides the feature label.
            SetEntryPointFeature(string.IsNullOrEmpty(appInfo.EntryPointFeature) ? string.Empty : Localize(appInfo.EntryPointFeature));
            SetHeroImage(appInfo.HeroImage);
            SetHeroText(Localize(appInfo.HeroText));

            // Clears every existing entry so that a repeated Initialize doesn't duplicate the
            // selling points; Unity's Destroy takes effect at the end of the frame.
            for (var i = USPList.childCount - 1; i >= 0; --i)
            {
                Destroy(USPList.GetChild(i).gameObject);
            }

            foreach (var usp in appInfo.USPs)
            {
                // The prefab must carry a USPElement component, whose icon, header and text fields
                // are filled from the entry.
                var instance = Instantiate(USPPrefab, USPList).GetComponent<USPElement>();
                instance.Icon.sprite = usp.Icon;
                instance.Header.text = Localize(usp.Header);
                instance.Text.text = Localize(usp.Text);
            }
        }

        public void SetEntryPointFeature(string text)
        {
            // When the text is empty, the label's parent is hidden and the background switches to
            // the sprite for the hidden state.
            var entryPointFeatureHidden = string.IsNullOrEmpty(text);
            EntryPointFeatureLabel.transform.parent.gameObject.SetActive(!entryPointFeatureHidden);
            EntryPointFeatureLabel.text = text;

            USPListBackground.sprite = entryPointFeatureHidden ? USPListBackgroundSpriteEntryPointFeatureHidden : USPListBackgroundSpriteEntryPointFeatureVisible;

        }

        private void SetHeroImage(Sprite sprite)
        {
            HeroImage.sprite = sprite;
        }

        private void SetHeroText(string text)
        {
            HeroText.text = text;
        }

        public void SetContinueButtonText(string text)
        {
            ContinueButtonText.text = text;
        }

        /// <summary>
        /// Used for signed-in, non-stub users: it shows the no-access button with their email as
        /// the format argument and hides the already-purchased button.
        /// </summary>
        public void InitializeButtonWithEmail(string email)
        {
            noAccessButtonLocalizedText.UpdateArgument(email);
            noAccessButton.gameObject.SetActive(true);
            alreadyPurchasedButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Set up in the Inspector; HeroText, EntryPointFeature and each USP's Header and Text are
        /// keys into the string table, and bundleId is matched against the launch bundle id.
        /// </summary>
        [Serializable]
        public class AppInfo
        {
            public string bundleId;
            public Sprite HeroImage;
            public string EntryPointFeature;
            public string HeroText;
            public List<USP> USPs;

            [Serializable]
            public class USP
            {
                public string Header;
                public string Text;
                public Sprite Icon;
            }
        }
    }
}
