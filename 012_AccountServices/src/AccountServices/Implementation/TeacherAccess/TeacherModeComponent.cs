/*
 * Shows or hides a ModeComponent according to teacher mode. It subscribes to TeacherMode's change
 * event in Awake, calls Refresh on each change, and unsubscribes in OnDestroy.
 */
using TalreLin.AccountServices.ModeComponents;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.TeacherAccess
{
    public class TeacherModeComponent : ModeComponent
    {
        [Inject] private TeacherMode mode;

        [SerializeField] private bool shouldDisableWithTeacherMode;

        protected override bool ShouldBeActive()
        {
            // With the flag false, the component is active only while teacher mode is on. With the
            // flag true, it is active only while teacher mode is off.
            return mode.Active == !this.shouldDisableWithTeacherMode;
        }

        protected void Awake()
        {
            mode.onTeacherModeChanged += this.OnTeacherModeChanged;
        }

        private void OnDestroy()
        {
            this.mode.onTeacherModeChanged -= this.OnTeacherModeChanged;
        }

        private void OnTeacherModeChanged(bool _activated)
        {
            this.Refresh();
        }
    }
}
