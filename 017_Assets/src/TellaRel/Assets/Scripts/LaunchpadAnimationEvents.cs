/*
 * Lets animation events set a UI Text's string, doing nothing when no Text is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class LaunchpadAnimationEvents : MonoBehaviour
{
    [SerializeField]
    private Text uiText = default;

    public void SetText(string text)
    {
        if (uiText != null)
            uiText.text = text;
    }
}
