/*
 * Region button that changes only the sub-language of the current language. It keeps the language
 * from the preferences and re-initialises number speech for the new culture. It uses the same 0.7
 * shrink and ease-back scale feedback as the language buttons.
 */
using UnityEngine;
using TalreLin.BigNumbers.App;
using VALROVIA.NumberSentenceToSpeech;
using Zenject;

namespace TalreLin.BigNumbers.Localization
{
    public class BT_LanguageRegion : Utilities.Touchable
    {
        [Inject] private AppPrefManager appPrefManager;
        [Inject] private TextManager textManager;
        [Inject] private NumberSentenceToSpeechPlayer numberSentenceToSpeechPlayer;

        [SerializeField]
		private TextManager.SubLanguage m_SubLang;

        public void FixedUpdate()
        {
            Vector3 currentScale = transform.localScale;

            if (currentScale.x < 1)
            {
                currentScale = currentScale * 0.8f + Vector3.one * 0.2f;
            }

            transform.localScale = currentScale;

        }

		/// <summary>
		/// Reads the current language first so that only the sub-language changes. For example,
		/// French with Switzerland gives fr-CH for speech.
		/// </summary>
		public override void OnTouchDown()
        {
			base.OnTouchDown();
			TextManager.Language lng = appPrefManager.CurrentLanguage;
            appPrefManager.SetCurrentLanguage (lng, m_SubLang);
            numberSentenceToSpeechPlayer.InitializeLanguage(TextManager.GetCultureInfoFromLanguagePair(lng, m_SubLang));
            transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        }

    }
}
