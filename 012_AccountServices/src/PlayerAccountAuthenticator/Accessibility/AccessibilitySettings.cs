/*
 * Serializable, inspector-editable settings with one flag, exposed read-only as whether the
 * accessibility button is shown.
 */
using System;
using UnityEngine;

namespace TalreLin.AccountServices.Accessibility
{
    [Serializable]
    public class AccessibilitySettings : IAccessibilitySettings
    {
        [SerializeField] public bool showAccessibilityButton;

        public bool ShowAccessibilityButton => showAccessibilityButton;
    }
}
