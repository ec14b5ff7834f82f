/*
 * Fills the feature comparison screen from the given icons, flags and features, rebuilding one row
 * per feature on each Initialize, and turns its button clicks into events for its controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;

namespace TellaRel.PurchaseMenu
{
    // Free and paid side by side, one row per feature of the product settings.
    public class FeatureComparisonView : View
    {
        private const string TableReference = "TellaRel";

        [SerializeField] private Image appIcon = default;
        [SerializeField] private Transform featureList = default;
        [SerializeField] private FeatureElement featurePrefab = default;
        [SerializeField] private Text continueButtonText = default;
        [SerializeField] private Button crossButton = default;
        [SerializeField] private Button backButton = default;

        /// <summary>
        /// Each event starts with an empty handler, so raising it never fails when nobody is
        /// subscribed.
        /// </summary>
        public event Action OnContinue = () => { };
        public event Action OnAlreadyPurchasedSelected = () => { };
        public event Action OnClose = () => { };
        public event Action OnBack = () => { };

        private static string Localize(string key)
        {
            return UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetLocalizedString(TableReference, key);
        }

        public void Initialize(List<AppIcon> icons, bool showCrossButton, bool hasFreeTrail, List<Feature> features, string bundleId)
        {
            // Exactly one of the cross and back buttons is shown.
            crossButton.gameObject.SetActive(showCrossButton);
            backButton.gameObject.SetActive(!showCrossButton);

            // Prefers the icon whose bundleId matches, else the first icon; with a null or empty
            // list the sprite is set to null.
            var icon = icons?.FirstOrDefault(x => x.bundleId == bundleId) ?? icons?.FirstOrDefault();
            appIcon.sprite = icon?.appIcon;

            // The continue label offers a free trial only when hasFreeTrail is true.
            continueButtonText.text = Localize(hasFreeTrail ? "purchase_menu_feature_comp_start_free_trail" : "purchase_menu_get_started_now");

            // Removes rows from an earlier call; Unity's Destroy takes effect at the end of the
            // frame, so old rows stay until then.
            for (var i = featureList.childCount - 1; i >= 0; --i)
            {
                Destroy(featureList.GetChild(i).gameObject);
            }

            // A null feature list yields no rows.
            foreach (var feature in features ?? new List<Feature>())
            {
                // Each row receives a new Feature built from the setting, with its text key
                // replaced by the localized string; the setting's own text field is not assigned.
                Instantiate(featurePrefab, featureList).SetFeature(new Feature(feature) { text = Localize(feature.text) });
            }
        }

        public void OnContinueButtonClicked()
        {
            OnContinue();
        }

        public void OnAlreadyPurchasedClicked()
        {
            OnAlreadyPurchasedSelected();
        }

        public void OnCloseButtonClicked()
        {
            OnClose();
        }

        public void OnBackButtonClicked()
        {
            OnBack();
        }
    }
}
