/*
 * Language-selection button that shows a language's own name, its flag and, for French, region
 * labels, and highlights itself in white when its language is the current one. Start fills the
 * name and flag once. FixedUpdate eases the button's scale back toward 1 and refreshes the
 * highlight. A touch stores the language pair in the preferences, sets up number speech for the
 * matching culture and shrinks the button for visual feedback.
 */
using UnityEngine;
using TalreLin.BigNumbers.App;
using TalreLin.BigNumbers.Utilities;
using VALROVIA.NumberSentenceToSpeech;
using Zenject;

namespace TalreLin.BigNumbers.Localization
{
    public class BT_Language:Touchable
    {
        [Inject] private AppPrefManager appPrefManager;
        [Inject] private TextManager textManager;
        [Inject] private NumberSentenceToSpeechPlayer numberSentenceToSpeechPlayer;
        
        public TextManager.Language m_Language;
        public TextManager.SubLanguage m_SubLanguage;
        [SerializeField]
        private SpriteRenderer m_Sprt;
        [SerializeField]
        private TextMesh m_LngName;
        [SerializeField]
        private bool m_AutoComputeFlag;

        [SerializeField]
        private TextMesh m_TxtRegion1;
        [SerializeField]
        private TextMesh m_TxtRegion2;
        [SerializeField]
        private TextMesh m_TxtRegion3;

        /// <summary>
        /// Set to true here but never read in this class.
        /// </summary>
        private bool m_WasActive = true;

        /// <summary>
        /// Pink colour used for labels of languages and regions that are not selected; assigned in
        /// Start.
        /// </summary>
        private Color defaultColor;

        // Use this for initialization
        public void Start()
        {
            defaultColor = new Color(220/255f,91/255f, 176/255f);
            Compute();
            ShowRegions(true);
        }

        /// <summary>
        /// Spring-back after a touch: OnTouchDown sets the scale to 0.7, then each step computes x'
        /// = 0.8x + 0.2, giving 0.76, 0.808, 0.846 and so on. This approaches 1 without passing it.
        /// Only x is tested, so the scale must stay uniform.
        /// </summary>
        public void FixedUpdate()
        {
            Vector3 currentScale = transform.localScale;

            if (currentScale.x < 1)
            {
                currentScale = currentScale * 0.8f + Vector3.one * 0.2f;
            }

            transform.localScale = currentScale;
            ShowRegions(false);
        }

        /// <summary>
        /// The ForceTest argument is not read; Start and FixedUpdate run the same logic.
        /// </summary>
        private void ShowRegions(bool ForceTest)
        {
            bool _IsActive = appPrefManager.CurrentLanguage == m_Language;
            m_LngName.color = _IsActive ? Color.white : defaultColor;

            if (m_TxtRegion1) { m_TxtRegion1.gameObject.SetActive( _IsActive); }
            if (m_TxtRegion2) { m_TxtRegion2.gameObject.SetActive(_IsActive); }
            if (m_TxtRegion3) { m_TxtRegion3.gameObject.SetActive(_IsActive); }

            // Region highlighting only runs for the French button while it is the active language.
            // The button's m_SubLanguage is overwritten with the current sub-language, so tapping
            // it again keeps the region the user picked. None lights region 1, Belgium lights
            // region 2, and every other value lights region 3.
            if (_IsActive && m_Language != TextManager.Language.Norwegian && m_Language == TextManager.Language.French)
            {
                m_SubLanguage = appPrefManager.CurrentSubLanguage;
                m_TxtRegion1.color = defaultColor;
                m_TxtRegion2.color = defaultColor;
                m_TxtRegion3.color = defaultColor;

                switch (m_SubLanguage)
                {
                    case TextManager.SubLanguage.None:
                        m_TxtRegion1.color = Color.white;
                        break;
                    case TextManager.SubLanguage.Belgium:
                        m_TxtRegion2.color = Color.white;
                        break;
                    default:
                        m_TxtRegion3.color = Color.white;
                        break;
                }
            }

        }

        /// <summary>
        /// Does nothing for a language whose dictionary is not loaded. Otherwise it shows the
        /// dictionary's "LanguageName" entry and, if m_AutoComputeFlag is set, loads the flag by
        /// culture name; for example, French loads "Std/Flag/Flag_fr-FR".
        /// </summary>
        void Compute()
        {

            if (ProfileContextManager.Instance.TextManager.IsPresent(m_Language))
            {
                m_LngName.text = ProfileContextManager.Instance.TextManager.GetDictionary(m_Language)["LanguageName"];

                if (m_AutoComputeFlag)
                {
                    m_Sprt.sprite = Resources.Load<Sprite>("Std/Flag/Flag_" + textManager.GetExtension(m_Language));
                }
            }
        }

        public override void OnTouchDown()
        {
            base.OnTouchDown();
            appPrefManager.SetCurrentLanguage(m_Language, m_SubLanguage);
            numberSentenceToSpeechPlayer.InitializeLanguage(TextManager.GetCultureInfoFromLanguagePair(m_Language, m_SubLanguage));
            transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        }
    }
}
