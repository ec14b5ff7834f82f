/*
 * Sets up a panel showing the current app's icon, either a close cross or a back button, and
 * optional legacy-app reinstall instructions, then relays its button clicks as events. Initialize
 * must run before the panel is used: it stores the icon list, toggles the buttons, reads the
 * legacy settings from TellaRelManager and picks the icon by bundle id. The click handlers only
 * forward to the public events, so subscribers decide what happens next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;
using valrovia.ViewSystem;

namespace TellaRel.PurchaseMenu{

    public class AlreadyPurchasedView : View
    {
        #region UI components
        [SerializeField] ForceUpdateRectTransforms forceUpdateRectTransforms;
        [SerializeField] Text alreadyPurchasedLagacyVersionLabel;
        [SerializeField] Image ralvaniaAppIcon;
        [SerializeField] Image lagacyAppIcon;
        [SerializeField] GameObject crossButton;
        [SerializeField] GameObject backButton;
        [SerializeField] GameObject lagacyVersionInstructions;
        #endregion

        public CanvasGroup CanvasGroup;
        private const string TableReference = "TellaRel";

        List<AppIcon> icons;

        static string Localize(string key)
        {
            return LocalizationSettings.StringDatabase.GetLocalizedString(TableReference, key);
        }

        /// <summary>
        /// Formats the table entry with args; GetEntry returns null for an unknown key, so this
        /// overload then returns null instead of a string.
        /// </summary>
        static string Localize(string key, params object[] args)
        {
            return LocalizationSettings.StringDatabase.GetTable(TableReference).GetEntry(key)?.GetLocalizedString(args);
        }
        #region view callbacks

        public event Action OnClose;
        public event Action OnBack;
        public event Action OnLogin;
        public event Action OnReinstallInstructions;
        public event Action OnContactSupport;

        #endregion

        public void Initialize(List<AppIcon> icons, bool showCrossButton, string bundleId) {
            this.icons = icons;
            this.crossButton.SetActive(showCrossButton);
            this.backButton.SetActive(!showCrossButton);
            var legacy = TellaRelManager.Instance.Settings.LegacyAppsInstallInstructions;
            lagacyVersionInstructions.SetActive(legacy.ShowInstructionsOnRestorePurchases);
            // The label text and the legacy icon are set only when the instructions are shown;
            // otherwise they keep whatever they held before.
            if(legacy.ShowInstructionsOnRestorePurchases){
                alreadyPurchasedLagacyVersionLabel.text = Localize("legacy_apps_instructions_title", legacy.LegacyAppName, legacy.LegacyCompanyName);
                Sprite sprite = Resources.Load<Sprite>(legacy.LegacyAppIconResourcePath);
                lagacyAppIcon.sprite = sprite;
            }
            ralvaniaAppIcon.sprite = GetAppIcon(bundleId);
            forceUpdateRectTransforms.ForceUpdateOnNextLateUpdate();
        }

        /// <summary>
        /// First throws when no icon has a matching bundleId, and the catch then falls back to the
        /// first icon; an empty list makes icons[0] throw out of the catch.
        /// </summary>
        Sprite GetAppIcon(string bundleId) {
            try {
                return icons.First(x => x.bundleId == bundleId).appIcon;
            } catch {
                return icons[0].appIcon;
            }
        }

        /// <summary>
        /// Each of these handlers invokes its event without a null check, so a handler must be
        /// attached before its button can be clicked.
        /// </summary>
        public void OnCloseButtonClicked()
        {
            OnClose();
        }

        public void OnBackButtonClicked()
        {
            OnBack();
        }

        public void OnLoginClicked()
        {
            OnLogin();
        }

        public void OnReinstallInstructionsClicked()
        {
            OnReinstallInstructions();
        }

        public void OnContactSupportClicked() {
            OnContactSupport();
        }
    }
}
