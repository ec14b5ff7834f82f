/*
 * Mode condition on the accessibility manager's UseStub flag. It passes when UseStub is false, or,
 * with shouldDisableWithAccessibility set, when UseStub is true.
 */
using Zenject;
using TalreLin.Accessibility;
using UnityEngine;

namespace TalreLin.AccountServices.ModeComponents
{
    public class AccessibilityModeComponent : ModeComponent
    {
        [Inject]
        private AccessibilityManager manager = null;

        [SerializeField]
        private bool shouldDisableWithAccessibility = false;

        protected override bool ShouldBeActive()
        {
            return shouldDisableWithAccessibility ? manager.UseStub : !manager.UseStub;
        }
    }
}
