/*
 * Supplies the account service layer that the app queries. Going to the parent area quits the
 * current profile session, and fixed capability flags decide which menus may be shown.
 * InitializeLanguage sets the app language from the UI locale and prepares speech playback for
 * that language.
 */
using TalreLin.AccountServices.Layers;
using TalreLin.BigNumbers.Localization;
using Ralvania.Profiles.Session;
using Newtonsoft.Json;
using System;
using System.Globalization;
using UniRx;
using UnityEngine;
using VALROVIA.Glocalization;
using VALROVIA.NumberSentenceToSpeech;
using Zenject;

namespace TalreLin.BigNumbers.App.Services.TalreLinAccount
{
    public class TalreLinAccountServiceLayer : IAppContextServiceLayer, IDisposable
    {
        readonly IProfileSessionManager profileSessionManager;
        readonly AppPrefManager appPrefManager;
        readonly INumberSentenceToSpeechPlayer numberSentenceToSpeechPlayer;
        readonly LocaleManager localeManager;

        /// <summary>
        /// All dependencies arrive through the constructor and are stored read-only; the layer
        /// creates none of them, and Dispose releases nothing.
        /// </summary>
        public TalreLinAccountServiceLayer(
            IProfileSessionManager profileSessionManager,
            AppPrefManager appPrefManager,
            INumberSentenceToSpeechPlayer numberSentenceToSpeechPlayer,
            LocaleManager localeManager)
        {
            this.profileSessionManager = profileSessionManager;
            this.appPrefManager = appPrefManager;
            this.numberSentenceToSpeechPlayer = numberSentenceToSpeechPlayer;
            this.localeManager = localeManager;
        }

        #region Parent Area

        public void GoToParentArea()
        {
            // Quits the session by passing the current session's profile back to the session
            // manager.
            profileSessionManager.Quit(profileSessionManager.GetCurrent().Profile);
        }

        #endregion Parent Area

        public IObservable<Unit> RequestRateApp()
        {
            throw new NotImplementedException();
        }

        #region Capabilities

        /// <summary>
        /// These capabilities are constants: the profile session menu is always allowed, and the
        /// rate-app dialog and the parent area are never offered.
        /// </summary>
        public bool CanShowProfileSessionMenu()
        {
            return true;
        }

        public bool CanShowRateAppDialog()
        {
            return false;
        }

        public bool CanShowParentArea()
        {
            return false;
        }

        #endregion Capabilities

        #region Language

        public async Cysharp.Threading.Tasks.UniTask<string> InitializeLanguage()
        {
            /* NOTE: 
			 * 	1. get language from UI Thread of OS level
			 *  2. use the user's language for AppPrefManager.
			 */
            var (language, subLanguage) = TextManager.GetLanguageFromCultureInfo(localeManager.CurrentLocaleUI);
            appPrefManager.SetCurrentLanguage(language, subLanguage);

            /* NOTE: The stored language pair of AppPrefManager gives the culture used for playing speech.
			 */
            CultureInfo currentCultureInfo =
                TextManager.GetCultureInfoFromLanguagePair(appPrefManager.CurrentLanguage, appPrefManager.CurrentSubLanguage);

            // Returns the speech player's result for that culture once its initialization
            // completes.
            return await numberSentenceToSpeechPlayer.InitializeLanguage(currentCultureInfo);
        }

        #endregion Language

        public void Dispose()
        {
        }
    }
}
