/*
 * Service layer used when hosted by a TellaRelManager. Parent-area navigation goes to the
 * manager's profile menu, and rate-app requests go through its user dialog manager. The speech
 * language comes from the device's system language rather than saved preferences.
 */
using System;
using Cysharp.Threading.Tasks;
using TalreLin.Analytics;
using TalreLin.BigNumbers.Localization;
using TellaRel;
using VALROVIA.NumberSentenceToSpeech;
using UniRx;
using TellaRel.RateApp;
using TellaRel.UserDialogSystem;

namespace TalreLin.BigNumbers.App.Services.TellaRel
{
    public class TellaRelServiceLayer : IAppContextServiceLayer
    {
        private TellaRelManager Ralvania { get; }

        private readonly INumberSentenceToSpeechPlayer numberSentenceToSpeechPlayer;

        public TellaRelServiceLayer(TellaRelManager ralvania, 
            INumberSentenceToSpeechPlayer numberSentenceToSpeechPlayer)
        {
            this.numberSentenceToSpeechPlayer = numberSentenceToSpeechPlayer;
            Ralvania = ralvania;
        }

        public void GoToParentArea()
        {
            Ralvania.GoToProfileMenu();
        }

        /// <summary>
        /// Maps whatever result the dialog emits to Unit, so callers learn only that a response
        /// arrived.
        /// </summary>
        public IObservable<Unit> RequestRateApp()
        {
            return Ralvania.UserDialogManager.RequestRateApp()
                .Select(r => Unit.Default);
        }

        public bool CanShowRateAppDialog()
        {
            return true;
        }

        public bool CanShowProfileSessionMenu()
        {
            return false;
        }

        public bool CanShowParentArea()
        {
            return true;
        }

        bool infoPopupShown;

        /// <summary>
        /// Ignores AppPrefManager; the culture is derived from the device language on each call.
        /// </summary>
        public async UniTask<string> InitializeLanguage()
        {
            var cultureInfo = TextManager.GetCurrentCultureFromSystemLanguage();
            
            return await numberSentenceToSpeechPlayer.InitializeLanguage(cultureInfo);
        }
    }
}
