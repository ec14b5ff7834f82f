/*
 * Shows WebVTT subtitles in a UI Text. Each load call builds a fresh VTTParser, and each
 * UpdateForTime asks it for the cue at the given time. The field shows the cue's text, and is
 * hidden for gaps and once the cues run out.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TellaRel.Video
{
    public class SubtitleDisplayer : MonoBehaviour
    {
        public Text textField = default;

        private VTTParser parser = default;
        private VTTSubtitleBlock currentSubtitle;

        private void Awake()
        {
            textField.gameObject.SetActive(false);
            textField.text = string.Empty;
        }
        public void LoadFromResoucesPath(string resourceFileName)
        {
            parser = new VTTParser();
            parser.LoadFromResoucesPath(resourceFileName);
        }

        public void LoadFromString(string vttFileContent)
        {
            parser = new VTTParser();
            parser.LoadFromString(vttFileContent);
        }


        /// <summary>
        /// GetForTime drops a cue once time reaches its end, so elapsed should not go backwards.
        /// The blocks don't override Equals, so the text is only rewritten when a different
        /// instance comes back, and Blank hides the field.
        /// </summary>
        public void UpdateForTime(double elapsed)
        {
            if (parser == null)
            {
                return;
            }

            var sub = parser.GetForTime(elapsed);
            if (sub != null)
            {
                if (!sub.Equals(currentSubtitle))
                {
                    currentSubtitle = sub;
                    
                    textField.text = currentSubtitle.Text;
                    textField.gameObject.SetActive(currentSubtitle != VTTSubtitleBlock.Blank);
                }
            }
            else
            {
                textField.gameObject.SetActive(false);
            }
        }
    }
}
