using UnityEngine;
using UnityEngine.UI;
using TalreLin.BigNumbers.App;

namespace TalreLin.BigNumbers.Localization
{
    /// <summary>
    /// Editor-executing component that fills a sibling TextMesh or UI Text with the localized text
    /// for Key, line-broken to NbrMaxCharPerLine and refreshed when the language changes.
    /// </summary>
    [ExecuteInEditMode]
    public class AutoMultiligual : MonoBehaviour
    {

        public string Key = "";
        public int NbrMaxCharPerLine;
        public bool m_UseTextMgr = true;

        protected TextManager.Language m_LastLanguage;
        protected TextManager.SubLanguage m_LastSubLanguage;

        private AppPrefManager PrefManager { get { return ProfileContextManager.Instance.AppPrefManager; } }
        private TextManager TextManager { get { return ProfileContextManager.Instance.TextManager; } }

        // Use this for initialization
        public virtual void Start()
        {
            if(m_UseTextMgr){
                SetText(TextManager.Get(Key));
            }
        }

        // Update is called once per frame
        public virtual void Update()
        {
            if (m_UseTextMgr)
            {
                // Re-applies only when the language pair differs from the one recorded by the last
                // SetText, so it costs nothing per frame otherwise.
                if (m_LastLanguage != PrefManager.CurrentLanguage || m_LastSubLanguage != PrefManager.CurrentSubLanguage)
                {
                    SetText(TextManager.Get(Key));
                }
            }
        }

        public virtual void SetText(string _Text) {
            // The pair is recorded before the text is applied, so Update stops re-applying even
            // when this object has no text component.
            m_LastLanguage = PrefManager.CurrentLanguage;
            m_LastSubLanguage = PrefManager.CurrentSubLanguage;
            var textWidthTuningApplied = BreakLine(_Text, NbrMaxCharPerLine);

            var mesh = GetComponent<TextMesh>();
            // TextMesh wins over UI Text; with neither component the text is computed but never
            // shown.
            if (mesh)
            {
                mesh.text = textWidthTuningApplied;
                return;
            }

            var t = GetComponent<Text>();
            if (t)
            {
                t.text = textWidthTuningApplied;
                return;
            }
        }

        /// <summary>
        /// Breaks the text into lines of limited width.
        /// Languages written with spaces between words break at the whitespace before a word that would overflow the line.
        /// Languages that require forced line splitting (such as Japanese and Chinese) break after a fixed number of characters,
        /// using half of the given limit.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="maxCharsInLine"></param>
        public string BreakLine(string text, int maxCharsInLine) {
            int currentCharCount = 0;
            System.Text.StringBuilder _newText = new System.Text.StringBuilder();

            // Count words
            var wordCount = 1;
            // wordCount starts at 1, so newLineSplit[wordCount] is always the word after the next
            // space or newline.
            string[] newLineSplit = text.Split(new char[] { ' ', '\n' });
            var useNonLatinCharSet = false;
            if (TextManager.IsLanguageWithRequiresForceSplitLine())
            {
                useNonLatinCharSet = true;
                // Integer halving, e.g. a limit of 21 becomes 10 characters for these languages.
                maxCharsInLine = maxCharsInLine / 2;
            }

            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                int nextWordLength = 0;
                if (newLineSplit.Length > wordCount) {
                    nextWordLength = newLineSplit[wordCount].Length;
                }
                if (char.IsWhiteSpace(c))
                {
                    wordCount++;
                }

                // default latin charset
                if (char.IsWhiteSpace(c) || c == '\n')
                {
                    // The break replaces the separator itself, which is why it is skipped.
                    // Example: limit 10, "hello world": at the space the count is 5 and the next
                    // word is 5, 5 + 5 >= 10, so "world" starts a new line. A limit of 0 or less
                    // disables breaking.
                    if (!useNonLatinCharSet && currentCharCount + nextWordLength >= maxCharsInLine && maxCharsInLine > 0)
                    {
                        _newText.AppendLine();
                        currentCharCount = 0;

                        continue;
                    }
                }

                if (c == '\n')
                {
                    _newText.AppendLine();
                    currentCharCount = 0;
                }
                else
                {
                    _newText.Append(c);
                    currentCharCount++;
                }

                // non latin-charsets does not have whitespaces between words so we need to verify this here
                if (useNonLatinCharSet && currentCharCount >= maxCharsInLine && maxCharsInLine > 0)
                {
                    _newText.AppendLine();
                    currentCharCount = 0;
                }
            }

            return _newText.ToString();
        }

    }
}
