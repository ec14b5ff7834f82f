/*
 * Mode condition on Application.platform. An empty enableMask allows every platform and a filled
 * one allows only those listed. Any platform in disableMask is rejected, whatever enableMask says.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
namespace TalreLin.AccountServices.ModeComponents
{
    public class RuntimePlatformModeComponent : ModeComponent
    {
        [SerializeField]
        private List<RuntimePlatform> enableMask;

        [SerializeField]
        private List<RuntimePlatform> disableMask;

        protected override bool ShouldBeActive()
        {
            var isEnabled = !enableMask.Any() || enableMask.Contains(Application.platform);
            var isDisabled = !disableMask.Any() || !disableMask.Contains(Application.platform);

            return isEnabled && isDisabled;
        }
    }
}
