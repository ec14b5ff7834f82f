/*
 * Scriptable installer asset that installs the analytics stack from its serialized settings unless
 * an IAnalytics can already be injected from outside.
 */
using TalreLin.AccountServices.Installers;
using UnityEngine;
using TalreLin.Analytics.AmplitudeWeb;
using TalreLin.Analytics;
using Zenject;

namespace TalreLin.AccountServices.Analytics
{
    [CreateAssetMenu(menuName = "TalreLin/Account Services/Create " + nameof(AnalyticsScriptableInstaller), fileName = nameof(AnalyticsScriptableInstaller))]
    public class AnalyticsScriptableInstaller : StandaloneScriptableInstaller<IAnalytics>
    {
        [InjectOptional]
        private IAnalytics outerAnalytics;

        #pragma warning disable 0649
        [SerializeField] private AnalyticsInstaller.Settings installerSettings;
        [SerializeField] private AnalyticsManager.Settings managerSettings;
        [SerializeField] private AmplitudeWebService.Settings amplitudeWebServiceSettings;
        #pragma warning restore 0649

        public override void InstallBindings()
        {
            // When an outer IAnalytics is present, nothing is bound here, so this asset installs
            // neither a backend nor AnalyticsManager and the outer analytics is used as it is.
            if (outerAnalytics != null)
            {
                Debug.Log("Using outer analytics " + outerAnalytics.GetType().FullName);
                return;
            }

            AnalyticsInstaller.Install(Container, installerSettings, managerSettings, amplitudeWebServiceSettings);
        }
    }
}
