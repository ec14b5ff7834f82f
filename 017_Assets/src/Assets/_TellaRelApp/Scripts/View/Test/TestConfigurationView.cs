/*
 * Builds a test configuration screen. Start resets the TestSettings asset and binds two toggles
 * and four dropdowns to its fields. The start button marks the run as a test environment and loads
 * the intro scene through SceneTransitioner.
 */
using System.Linq;
using System.Linq.Expressions;
using TellaRel.Profiles;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace TellaRel.Testing
{
    public class TestConfigurationView : MonoBehaviour
    {
        [SerializeField] private TestSettings testSettings = default;

        [SerializeField] private Toggle clearDataToggle = default;
        [SerializeField] private Toggle useTestAnalytics = default;
        [SerializeField] private Dropdown iosBrowserSetting = default;
        [SerializeField] private Dropdown androidBrowserSetting = default;
        [SerializeField] private Dropdown backendDomains = default;
        [SerializeField] private Dropdown profileSynchronizationModes = default;

        [SerializeField] private Button startButton = default;

        private void Start()
        {
            testSettings.Reset();

            // Toggle changes write straight into the shared asset, which is where later code reads
            // them.
            clearDataToggle.onValueChanged.AddListener(value => testSettings.freshStart = value);
            useTestAnalytics.onValueChanged.AddListener(value => testSettings.useTestAnalytics = value);

            // Options are the enum names in Enum.GetValues order, which sorts by value. The
            // listener casts the option index back to the enum, so the two only line up when the
            // values run 0, 1, 2 without gaps.
            iosBrowserSetting.AddOptions(((IOSBrowserTestSettings[]) System.Enum.GetValues(typeof(IOSBrowserTestSettings))).Select(x => x.ToString()).ToList());
            // The last option is selected without calling the listener, so testSettings keeps the
            // value Reset gave it until the user picks one.
            iosBrowserSetting.SetValueWithoutNotify(iosBrowserSetting.options.Count - 1);
            iosBrowserSetting.onValueChanged.AddListener(value => testSettings.iosBrowserSettings =(IOSBrowserTestSettings) value);

            androidBrowserSetting.AddOptions(((AndroidBrowserTestSettings[]) System.Enum.GetValues(typeof(AndroidBrowserTestSettings))).Select(x => x.ToString()).ToList());
            androidBrowserSetting.SetValueWithoutNotify(androidBrowserSetting.options.Count - 1);
            androidBrowserSetting.onValueChanged.AddListener(value => testSettings.androidBrowserSettings = (AndroidBrowserTestSettings) value);

            backendDomains.AddOptions(((BackendEnvironment[]) System.Enum.GetValues(typeof(BackendEnvironment))).Select(x => x.ToString()).ToList());
            backendDomains.onValueChanged.AddListener(value => testSettings.backendEnvironment = (BackendEnvironment) value);
            // The value is assigned after the listener is attached, so any change of selection
            // here goes through it.
            backendDomains.value = 0;

            profileSynchronizationModes.AddOptions(((ProfileSystemInstaller.SyncMode[]) System.Enum.GetValues(typeof(ProfileSystemInstaller.SyncMode))).Select(x => x.ToString()).ToList());
            profileSynchronizationModes.onValueChanged.AddListener(value => testSettings.profileSystemInstallationSyncMode = (ProfileSystemInstaller.SyncMode)value);
            profileSynchronizationModes.value = 0;

            startButton.onClick.AddListener(() =>
            {
                SceneTransitioner.Start(() =>
                {
                    // The flag is set inside the callback handed to SceneTransitioner, just before
                    // the async load of the intro scene starts. The load operation is returned to
                    // the transitioner.
                    testSettings.TestEnvironment = true;
                    return SceneManager.LoadSceneAsync("TellaRelIntro");
                }, 0.0f);
            });
        }
    }
}
