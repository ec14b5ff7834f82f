/*
 * Fills the learn-more drawer for one app. It shows download or play by install state, and
 * localizes the name, age line, description and quote from keys built on the app's iOS bundle id.
 * It also resets the screenshot area. Screenshots are spawned later through LazyLoadImages, and
 * closing clears them before raising OnClose.
 */
using System;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

namespace TellaRel.Launchpad
{
    public class LaunchpadLearnMore : MonoBehaviour
    {
        public RectTransform rectTransform;
        public event Action OnClose;

        [SerializeField] private ForceUpdateRectTransforms forceUpdateRectTransforms;
        [SerializeField] private GameObject downloadAppButton;
        [SerializeField] private GameObject playButton;
        [SerializeField] private Image appIcon;
        [SerializeField] private Text title;
        [SerializeField] private Text age;
        [SerializeField] private Text body;
        [SerializeField] private LaunchpadQuote quote;
        [SerializeField] private LaunchpadScreenshots screenshots;

        private const string TableReference = "TellaRel";
        
        private static string Localize(string key) => LocalizationSettings.StringDatabase
            .GetLocalizedString(TableReference, key);

        /// <summary>
        /// Formats with args, and yields null instead of a string when the table has no entry for
        /// the key.
        /// </summary>
        private static string Localize(string key, params object[] args) => LocalizationSettings.StringDatabase
            .GetTable(TableReference).GetEntry(key)?.GetLocalizedString(args);
        
        public void SetAppInfo(LaunchpadAppItem app, bool installed)
        {
            downloadAppButton.SetActive(!installed);
            playButton.SetActive(installed);

            appIcon.sprite = app.appIcon;
            title.text = Localize("launchpad_menu_" + app.IOSBundleId + "_app_name");
            age.text = Localize("launchpad_menu_age", app.ageSpan);
            body.text = Localize("launchpad_menu_" + app.IOSBundleId + "_app_description");

            // Quote keys are looked up even when absent; LaunchpadQuote decides visibility from
            // the returned text.
            quote.SetQuote(Localize("launchpad_menu_" + app.IOSBundleId + "_app_quote_author"), Localize("launchpad_menu_" + app.IOSBundleId + "_app_quote_text"));

            screenshots.Clear();
            // The section is hidden when the app has no screenshot ids, and ids are loaded only
            // after the drawer finishes opening.
            screenshots.gameObject.SetActive(app.screenshotIds.Length > 0);
            forceUpdateRectTransforms.ForceUpdateOnNextLateUpdate();
        }

        public void LazyLoadImages(LaunchpadAppItem app)
        {
            screenshots.SpawnScreenshots(app.screenshotIds);
        }
        
        public void OnCloseLearnMoreClicked()
        {
            screenshots.Clear();
            OnClose?.Invoke();
        }
    }
}
