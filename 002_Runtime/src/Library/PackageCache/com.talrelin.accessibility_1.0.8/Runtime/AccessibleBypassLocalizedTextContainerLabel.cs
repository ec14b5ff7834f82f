/*
 * Each frame, gathers all AccessibleBypassLocalizedText components under parent and writes their
 * texts, joined by spaces, into this label's Text.
 */
using System.Linq;
using ModestTree;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.Accessibility
{
    public class AccessibleBypassLocalizedTextContainerLabel : AccessibleBypassComponent<Text>
    {
        [SerializeField] private GameObject parent;

        private int localizedTextsCount;

        private void Update()
        {
            AccessibleBypassLocalizedText[] localizedTexts = parent.GetComponentsInChildren<AccessibleBypassLocalizedText>();
            // Rebuilds only when the count changes, so a text edit with an unchanged count leaves
            // the label as it is. The count starts at 0, so an empty parent never writes.
            if (localizedTextsCount != localizedTexts.Length)
            {
                localizedTextsCount = localizedTexts.Length;
                // Example: three children reading "Play", "Options", "Quit" give "Play Options
                // Quit".
                component.text = localizedTexts.Select(l => l.Component.text).Join(" ");
            }
        }
    }
}
