/*
 * Welcome-back screen for a returning student. When the profile avatar is launched, it waits 0.3 s
 * and then calls Complete. The wrong-user button cancels the screen's token source, clears
 * complete, and hides the screen. Listeners are added in Start and removed on destroy.
 */
using System;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.Login.Views;
using TalreLin.AccountServices.Profiles.Views;

namespace TalreLin.AccountServices.Login.Controllers
{
    public class WelcomeBackMenuController : ScreenController<WelcomeBackMenuView>
    {
        private void Start()
        {
            Screen.OnWrongUserClick += OnWrongUserSelected;
            Screen.ProfileAvatarView.onLaunched += OnProfileLaunched;
        }

        private void OnDestroy()
        {
            RemoveListeners();
        }

        /// <summary>
        /// The 0.3 s wait runs before Complete, so the screen is not dismissed the moment the
        /// avatar is launched.
        /// </summary>
        private async void OnProfileLaunched(ProfileViewData profileViewData)
        {
            await UniTask.Delay(TimeSpan.FromSeconds(0.3));
            Complete();
        }

        private void OnWrongUserSelected()
        {
            // Cancels the screen's own token source and resets complete before hiding the screen.
            cancellationTokenSource.Cancel();
            complete = false;
            screen.SetVisible(false);
        }

        private void RemoveListeners()
        {
            Screen.ProfileAvatarView.onLaunched -= OnProfileLaunched;
            Screen.OnWrongUserClick -= OnWrongUserSelected;
        }
    }
}
