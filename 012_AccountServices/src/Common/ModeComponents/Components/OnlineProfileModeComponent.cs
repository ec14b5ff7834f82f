/*
 * Mode condition on the injected profile. By default it passes for an online profile; with
 * shouldDisableWithOnlineProfile set, it passes only for a profile that is not online.
 */
using UnityEngine;
using Zenject;
using Ralvania.Profiles;
using TalreLin.AccountServices.Profiles;

namespace TalreLin.AccountServices.ModeComponents
{
    public class OnlineProfileModeComponent : ModeComponent
    {
        [Inject]
        private IProfile profile;

        [SerializeField]
        private bool shouldDisableWithOnlineProfile = false;

        protected override bool ShouldBeActive()
        {
            return profile.IsOnline() == !shouldDisableWithOnlineProfile;
        }
    }
}
