/*
 * Settings menu that mirrors the accessibility manager into two toggles and a slider, then writes
 * the user's changes back and logs toggle changes to analytics. Start copies the current values
 * before it subscribes, so those initial assignments do not fire the handlers. The reader toggle
 * is only interactable while accessibility is enabled, and disabling accessibility also switches
 * the reader off.
 */
using TalreLin.Accessibility;
using TalreLin.Analytics;
using UnityEngine.UI;
using Zenject;
using System.Collections.Generic;
using UnityEngine;
using valrovia.ViewSystem;

namespace TalreLin.AccountServices.Accessibility
{
    public class AccessibilitySettingMenuView: View
    {
        [Inject] private AccessibilityManager accessibilityManager;
        [Inject] private IAnalytics analytics;

        #pragma warning disable 0649
        [SerializeField] private Toggle accessibilityToggler;
        [SerializeField] private Toggle accessibilityReaderToggler;
        [SerializeField] private Slider speechRatioSlider;
        #pragma warning restore 0649

        void Start()
        {
            base.Start();

            accessibilityToggler.isOn = accessibilityManager.IsEnabled;
            // This reads the toggle that was just set, so the reader option starts locked whenever
            // accessibility starts disabled.
            accessibilityReaderToggler.interactable = accessibilityToggler.isOn;
            accessibilityReaderToggler.isOn = accessibilityManager.IsReaderEnabled;
            speechRatioSlider.value = accessibilityManager.SpeechRate;

            accessibilityToggler.onValueChanged     .AddListener(OnAccessibilityToggle);
            accessibilityReaderToggler.onValueChanged.AddListener(OnAccessibilityReaderToggle);
            speechRatioSlider.onValueChanged        .AddListener(OnSpeechRateSliderChanged);
        }

        private void OnDestroy()
        {
            accessibilityToggler.onValueChanged .RemoveAllListeners();
            speechRatioSlider.onValueChanged    .RemoveAllListeners();
        }

        private void OnAccessibilityToggle(bool enable)
        {
            accessibilityManager.SetEnable(enable);
            accessibilityReaderToggler.interactable = enable;

            analytics.LogEvent("Toggle Accessibility Navigation", new Dictionary<string, object>
            {
                { "enable", enable }
            });

            if(!enable)
            {
                // Setting isOn to false raises the reader toggle's own onValueChanged when the
                // value changes, so OnAccessibilityReaderToggle also logs the change and updates
                // the manager.
                accessibilityReaderToggler.isOn = false;
            }
        }

        private void OnAccessibilityReaderToggle(bool enable)
        {
            analytics.LogEvent("Toggle Accessibility Reader", new Dictionary<string, object>
            {
                { "enable", enable }
            });

            accessibilityManager.IsReaderEnabled = enable;
        }

        private void OnSpeechRateSliderChanged(float value)
        {
            // Reads the slider directly and rounds it to an int before storing it; for example,
            // 1.6 becomes 2.
            accessibilityManager.SpeechRate = Mathf.RoundToInt(speechRatioSlider.value);
        }

    }
}
