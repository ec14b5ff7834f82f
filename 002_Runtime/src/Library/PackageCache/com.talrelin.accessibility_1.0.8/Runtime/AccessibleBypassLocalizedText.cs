/*
 * Pairs a Text with the Localizer on the same object and exposes both; it adds no behavior beyond
 * the base class.
 */
using UnityEngine;
using UnityEngine.UI;
using VALROVIA.Glocalization;

namespace TalreLin.Accessibility
{
    [RequireComponent(typeof(Localizer))]
    [RequireComponent(typeof(Text))]
    public class AccessibleBypassLocalizedText : AccessibleBypassComponent<Text>
    {
        [SerializeField] private Localizer localizer;
        public Localizer Localizer => localizer;
    }
}
