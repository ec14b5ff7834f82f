/*
 * Gives a group of best-fit Text elements one common font size: the smallest size any of them
 * chose on its own. It raises each maximum, waits one frame for layout, then caps all of them at
 * that smallest fitted size.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.AccountServices.Login.Views.Components
{
    /// <summary>
    /// Force all selected <see cref="Text"> Text UI elements</see> to share the same size
    /// </summary>
    public class UITextCoordinatedScaler : MonoBehaviour
    {
        [SerializeField] private Text[] textsToCoordinate;

        private void Start()
        {
            if (textsToCoordinate == null || textsToCoordinate.Length == 0)
            {
                return;
            }

            SetSizes();
        }

        private void SetSizes()
        {
            foreach (Text text in textsToCoordinate)
            {
                // The high cap lets best fit settle on the largest size each text can hold.
                text.resizeTextMaxSize = 1000;
            }

            StartCoroutine(WaitFrame());
        }

        private IEnumerator WaitFrame()
        {
            // Best-fit sizes are only known once the texts are laid out, hence the wait of one
            // frame.
            yield return 0;
            ApplySizes();
        }

        private void ApplySizes()
        {
            // Example: fitted sizes 40, 32 and 36 give a size of 32, and then all three are capped
            // at 32.
            int size = textsToCoordinate[0].cachedTextGenerator.fontSizeUsedForBestFit;
            foreach (Text text in textsToCoordinate)
            {
                if (text.cachedTextGenerator.fontSizeUsedForBestFit < size)
                {
                    size = text.cachedTextGenerator.fontSizeUsedForBestFit;
                }
            }

            foreach (Text text in textsToCoordinate)
            {
                text.resizeTextMaxSize = size;
            }
        }
    }
}
