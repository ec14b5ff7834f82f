/*
 * Onboarding screen for a teacher who has no groups yet. Its button opens the backend's classes
 * page in the browser, starts polling the group service, and shows a wait dialog with a Cancel
 * choice. Polling repeats every four seconds while loopRequest is true. As soon as any group
 * exists, the screen calls Complete. Choosing Cancel refreshes the screen, makes one more check,
 * and stops further repetition.
 */
using System;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.Backend;
using TalreLin.AccountServices.Login.Views;
using TalreLin.AccountServices.UserDialog;
using TalreLin.AccountServices.UserDialog.Choice;
using UniRx;
using UnityEngine;
using VALROVIA.Backend.UserBackend;
using VALROVIA.Glocalization;
using Zenject;

namespace TalreLin.AccountServices.Login.Controllers
{
    public class UnconventionalOnboardingMenuController : ScreenController<UnconventionalOnboardingMenuView>
    {
        [Inject] private BackendSettings backendSettings;
        [Inject] private IUserDialogManager userDialog;
        [Inject] private LocalizationManager localizationManager;
        [Inject] private IGroupService groupService;

        /// <summary>
        /// Seconds to wait between two group-count checks while polling.
        /// </summary>
        private readonly float delayBetweenLoopIterations = 4f;
        private IDisposable userDialogDisposable;
        /// <summary>
        /// Gates repetition. A check schedules the next one only while this is true.
        /// </summary>
        private bool loopRequest = false;

        private void Start()
        {
            Screen.OnGoToTalreLinAccount += OnGoToTalreLinAccount;
        }

        private void OnDestroy()
        {
            Screen.OnGoToTalreLinAccount -= OnGoToTalreLinAccount;
            // Also releases the wait dialog subscription if one is still open.
            userDialogDisposable?.Dispose();
        }

        /// <summary>
        /// Makes one final check so that groups created just before cancelling still complete the
        /// screen. Clearing the flag stops any rescheduling after that.
        /// </summary>
        private void CancelVerification()
        {
            Screen.Refresh();
            UserGroupCountVerification().Forget();
            loopRequest = false;
        }

        /// <summary>
        /// Example: a call returns 0 groups while loopRequest is true, waits 4 s, and calls itself
        /// again. A later call that returns 2 groups calls Complete. Exceptions are logged and end
        /// that check.
        /// </summary>
        private async UniTask UserGroupCountVerification()
        {
            try
            {
                var groupsInfo = await groupService.GetGroupsInfo();
                if (groupsInfo.Length == 0 && loopRequest == true)
                {
                    await UniTask.Delay(TimeSpan.FromSeconds(delayBetweenLoopIterations));
                    UserGroupCountVerification();
                }

                if (groupsInfo.Length != 0)
                {
                    Complete();
                }
            }
            catch(Exception exception)
            {
                Debug.LogError(exception);
            }
        }

        private void OnGoToTalreLinAccount()
        {
            // The classes page is built from the configured backend host.
            Application.OpenURL(backendSettings.host + "/classes");
            loopRequest = true;
            UserGroupCountVerification();

            // The field is overwritten on each click. Any emitted choice, here only Cancel,
            // triggers CancelVerification, and CatchIgnore drops errors from the dialog stream.
            userDialogDisposable = userDialog.RequestChoice(
                title: null,
                message: localizationManager.Get<string>("TalreLin.UnconventionalOnboardingMenu.WaitMessage"),
                localizationManager.Get<string>("TalreLin.Cancel")
            )
            .CatchIgnore()
            .Subscribe(_ =>
            {
                CancelVerification();
            });
        }
    }
}
