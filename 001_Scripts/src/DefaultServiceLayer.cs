/*
 * Fallback service layer for running without an account or Ralvania host. At construction it binds
 * a fixed profile with "auto" values into the container. It logs analytics through
 * DebugLogAnalytics and initializes speech from the user's saved language pair. It reports that
 * the parent area may be shown, but not the profile session menu or the rate-app dialog.
 */
using System;
using Cysharp.Threading.Tasks;
using TalreLin.Analytics;
using TalreLin.BigNumbers.Localization;
using Ralvania.Profiles;
using UniRx;
using VALROVIA.NumberSentenceToSpeech;
using Zenject;

namespace TalreLin.BigNumbers.App
{
    public class DefaultServiceLayer : IAppContextServiceLayer
    {
        private readonly AppPrefManager prefManager;
        private readonly TextManager textManager;
        private readonly INumberSentenceToSpeechPlayer numberSentenceToSpeechPlayer;
        private readonly DiContainer container;
        private readonly IProfile profile = new Profile("auto", "auto");

        private readonly DebugLogAnalytics analytics =
            new DebugLogAnalytics();

        public IAnalytics Analytics => analytics;

        public DefaultServiceLayer(AppPrefManager prefManager, TextManager textManager,
            INumberSentenceToSpeechPlayer numberSentenceToSpeechPlayer, 
            DiContainer container)
        {
            this.prefManager = prefManager;
            this.textManager = textManager;
            this.numberSentenceToSpeechPlayer = numberSentenceToSpeechPlayer;
            this.container = container;
            // Binding at construction makes IProfile resolvable only once this singleton exists;
            // the Ralvania branch binds IProfile in the installer instead.
            container.BindInstance(profile);
        }

        public void GoToParentArea()
        {
            throw new NotImplementedException();
        }

        public IObservable<Unit> RequestRateApp()
        {
            throw new NotImplementedException();
        }

        public bool CanShowParentArea()
        {
            return true;
        }

        public bool CanShowProfileSessionMenu()
        {
            return false;
        }

        /// <summary>
        /// Combines AppPrefManager's current language and sub-language into a CultureInfo, so it
        /// depends on AppPrefManager having loaded; it returns whatever string the speech player
        /// returns.
        /// </summary>
        public async UniTask<string> InitializeLanguage()
        {
            var cultureInfo = TextManager.GetCultureInfoFromLanguagePair(prefManager.CurrentLanguage,
                prefManager.CurrentSubLanguage);
            
            return await numberSentenceToSpeechPlayer.InitializeLanguage(cultureInfo);
        }

        public bool CanShowRateAppDialog()
        {
            return false;
        }
    }
}
