/*
 * Switches the digit font of a TextMesh or UI Text to match the current language. Start loads five
 * fonts from Resources and applies one. Update re-applies it whenever the current language differs
 * from the one last applied. Languages are first collapsed to a font group, then mapped to a
 * loaded font, with the American font as the fallback.
 */
using UnityEngine;
using TalreLin.BigNumbers.App;
using TalreLin.BigNumbers.Localization;

namespace TalreLin.BigNumbers.Localization.NbrUtil
{
    public class NbrAutoFont : MonoBehaviour
    {
        Font m_FRFont;
        Font m_USFont;
        Font m_NWFont;
		Font m_FIFont;
        Font m_CNFont;

        private AppPrefManager PrefManager { get { return ProfileContextManager.Instance.AppPrefManager; } }

        /// <summary>
        /// Updated only when a TextMesh or Text component is found. Without either component, this
        /// value never changes and Update calls ApplyFont every frame.
        /// </summary>
        private TextManager.Language m_CurrentLang;

        void Start()
        {
            m_FRFont = (Font)Resources.Load("NumberFont/Numbers-France");
            m_USFont = (Font)Resources.Load("NumberFont/Numbers-America");
            m_NWFont = (Font)Resources.Load("NumberFont/Numbers-Norway");
			m_FIFont = (Font)Resources.Load("NumberFont/Numbers-Finnish");
			m_CNFont = (Font)Resources.Load("NumberFont/Numbers-Chinese");
            ApplyFont();
        }

        void Update()
        {
            if (m_CurrentLang != PrefManager.CurrentLanguage)
            {
                ApplyFont();
            }
        }

        void ApplyFont()
        {
            TextMesh mesh = transform.GetComponent<TextMesh>();
            if (mesh != null)
            {
                m_CurrentLang = PrefManager.CurrentLanguage;
                var font = GetFont();
                mesh.font = font;
                // A TextMesh renders through its Renderer's material, so the new font's material
                // must be set there as well.
                this.GetComponent<Renderer>().material = mesh.font.material;
                return;
            }

            var uiText = transform.GetComponent<UnityEngine.UI.Text>();
            if (uiText != null)
            {
                m_CurrentLang = PrefManager.CurrentLanguage;
                var font = GetFont();
                uiText.font = font;
                return;
            }
        }

        /// <summary>
        /// Danish and Swedish share the Norwegian font. Every language not named here, for example
        /// German or Japanese, gets the English font.
        /// </summary>
        public static TextManager.Language GetFontCorrespondingToLanguage(TextManager.Language _Lang)
        {
            if (_Lang == TextManager.Language.French)
            {
                return TextManager.Language.French;
            }
            if (_Lang == TextManager.Language.Norwegian ||
                _Lang == TextManager.Language.Danish ||
                _Lang == TextManager.Language.Swedish)
            {
                return TextManager.Language.Norwegian;
            }
            if (_Lang == TextManager.Language.Finnish)
            {
                return TextManager.Language.Finnish;
            }
            if (_Lang == TextManager.Language.ChineseSimplified)
            {
                return TextManager.Language.ChineseSimplified;
            }
            return TextManager.Language.English;
        }

        Font GetFont()
        {
            TextManager.Language _Font = GetFontCorrespondingToLanguage(PrefManager.CurrentLanguage);

            Font font = m_USFont;

            if (_Font == TextManager.Language.French)
            {
                font = m_FRFont;
            }
            if (_Font == TextManager.Language.Norwegian)
            {
                font = m_NWFont;
            }
            if (_Font == TextManager.Language.Finnish)
            {
                font = m_FIFont;
            }
            if (_Font == TextManager.Language.ChineseSimplified)
            {
                font = m_CNFont;
            }
            return font;
        }
    }
}
