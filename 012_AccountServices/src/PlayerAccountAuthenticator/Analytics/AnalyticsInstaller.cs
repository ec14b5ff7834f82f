/*
 * Chooses and binds an analytics backend, then binds AnalyticsManager with its settings. Debug
 * mode uses DebugLogAnalytics on every platform. Without debug, iPhone and Android players use
 * AmplitudeAnalytics, and every other platform, the editor included, uses the Amplitude web
 * service together with an unsent-event storer and AmplitudeWebAnalytics.
 */
using System;
using TalreLin.Analytics;
using TalreLin.Analytics.AmplitudeWeb;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.Analytics
{
    public class AnalyticsInstaller : Installer<AnalyticsInstaller.Settings, AnalyticsManager.Settings, AmplitudeWebService.Settings, AnalyticsInstaller>
    {
        private readonly Settings settings;
        private readonly AnalyticsManager.Settings managerSettings;
        private readonly AmplitudeWebService.Settings amplitudeWebSettings;

        /// <summary>
        /// amplitudeWebSettings may be omitted; it is only passed on in the branch that is neither
        /// debug nor mobile.
        /// </summary>
        public AnalyticsInstaller(Settings settings, AnalyticsManager.Settings managerSettings, AmplitudeWebService.Settings amplitudeWebSettings = null)
        {
            this.settings = settings;
            this.managerSettings = managerSettings;
            this.amplitudeWebSettings = amplitudeWebSettings;
        }

        public override void InstallBindings()
        {
            if(!settings.debug && (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android))
                Container.BindInterfacesTo<AmplitudeAnalytics>().AsSingle();
            else
            {
                if(!settings.debug)
                {
                    Container.Bind<AmplitudeWebService>().AsSingle().WithArguments(amplitudeWebSettings);
                    Container.BindInterfacesAndSelfTo<AmplitudeWebUnsentEventStorer>().AsSingle();
                    Container.BindInterfacesTo<AmplitudeWebAnalytics>().AsSingle();
                }
                else
                    Container.BindInterfacesTo<DebugLogAnalytics>().AsSingle();
            }

            // This is bound after the branch in every case, so the manager is installed whichever
            // backend was chosen; managerSettings is supplied as an extra argument.
            Container.BindInterfacesAndSelfTo<AnalyticsManager>().AsSingle().WithArguments(managerSettings);
        }

        [Serializable]
        public class Settings
        {
            public bool debug;
        }
    }
}
