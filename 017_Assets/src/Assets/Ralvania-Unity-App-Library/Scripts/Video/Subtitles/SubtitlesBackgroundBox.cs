/*
 * Sizes a background image behind a subtitle Text. Each frame the image's enabled state follows
 * whether the text is active. Only when the text changes is the box recomputed from the generated
 * line count and the best-fit font size.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TellaRel.Video
{
    public class SubtitlesBackgroundBox : MonoBehaviour
    {
        public float fontSizeRatio = 1f;

        public float horizontalPadding = 10;
        public float verticalPadding = 10;

        public Text textbox;
        public RectTransform rectTransform;
        public Canvas canvas;
        public Image image;

        string textLastFrame = "";

        float initialWidth = 550;

        void Awake()
        {
            // The text's own width from the layout becomes the widest the box may grow.
            initialWidth = textbox.GetComponent<RectTransform>().sizeDelta.x;
        }

        public void UpdateBoxSize()
        {
            float width = initialWidth;
            // A single line hugs the text's preferred width, capped at the initial width; text on
            // several lines uses the full initial width.
            if (textbox.cachedTextGenerator.lines.Count == 1)
            {
                width = Mathf.Min(initialWidth, textbox.preferredWidth);
            }

            if (textbox.gameObject.activeSelf)
            {
                var fontSize = GetCurrentDynamicFontSize(textbox);
                // Height is font size times ratio per line plus padding, so size 30, ratio 1.2 and
                // two lines give 72 + 10 = 82.
                rectTransform.sizeDelta = new Vector2(width + horizontalPadding, fontSize * fontSizeRatio *
                                                                                textbox.cachedTextGenerator.lines.Count +
                                                                                verticalPadding);
            }
        }

        public int GetCurrentDynamicFontSize(Text text)
        {
            if (text == null)
            {
                return -1;
            }
            var scaleRatio = 1.0f;
            if (canvas)
            {
                // Dividing by the canvas scaleFactor rescales the generator's size, so 60 at scale
                // 2 yields 30.
                scaleRatio = 1.0f / canvas.scaleFactor;
            }

            return (int) (text.cachedTextGenerator.fontSizeUsedForBestFit * scaleRatio);
        }

        void Update()
        {
            image.enabled = textbox.gameObject.activeSelf;
            if (textLastFrame != textbox.text)
            {
                UpdateBoxSize();

                textLastFrame = textbox.text;
            }
        }
    }
}
