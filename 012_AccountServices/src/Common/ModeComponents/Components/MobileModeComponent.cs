/*
 * Mode condition whose ShouldBeActive always returns true, so it never blocks the GameObject by
 * itself.
 */
using Zenject;
using UnityEngine;

namespace TalreLin.AccountServices.ModeComponents
{
    public class MobileModeComponent : ModeComponent
    {
        protected override bool ShouldBeActive()
        {
            return true;
        }

        [SerializeField]
        private bool shouldBeActiveOnMobile = true;
    }
}
