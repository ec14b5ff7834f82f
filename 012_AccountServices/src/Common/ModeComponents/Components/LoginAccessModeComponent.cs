/*
 * Mode condition that passes only when the injected login access mode is one of those listed in
 * enableMask. An empty list never passes.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using System.Linq;
using TalreLin.AccountServices.Installers;

namespace TalreLin.AccountServices.ModeComponents
{
    public class LoginAccessModeComponent : ModeComponent
    {
        [Inject]
        private LoginAccessMode loginAccessMode;

        [SerializeField]
        private List<LoginAccessMode> enableMask;

        protected override bool ShouldBeActive()
        {
            return enableMask.Contains(loginAccessMode);
        }
    }
}
