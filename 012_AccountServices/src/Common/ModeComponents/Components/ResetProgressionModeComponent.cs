/*
 * Mode condition that passes only when a reset-progression command was injected. Optional
 * injection leaves the field null when none is bound.
 */
using UnityEngine;
using Zenject;
using Ralvania.Profiles;
using TalreLin.AccountServices.Commands;

namespace TalreLin.AccountServices.ModeComponents
{
    public class ResetProgressionModeComponent : ModeComponent
    {
        [InjectOptional]
        private IResetProgressionCommand resetProgressionModeComponent;

        protected override bool ShouldBeActive()
        {
            return resetProgressionModeComponent != null;
        }
    }
}
