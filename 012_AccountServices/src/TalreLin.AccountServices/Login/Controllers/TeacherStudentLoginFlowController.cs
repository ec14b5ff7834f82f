/*
 * Drives app startup login for students and teachers. Play first tries to resume a session under a
 * token linked to both the caller's token and the controller's own flowCancellation. A resumed
 * student gets a profile sync, a fallback avatar and culture, the welcome-back screen, and then
 * the play session. A resumed non-student starts the teacher session directly. Login failures or
 * unexpected errors hide the spinner and hand off, without awaiting, to PlayUserTypeSelection.
 * That method asks for the user type, logs in, and runs the needed onboarding screens before
 * starting the session, restarting itself on errors unless cancelled. Dispose cancels
 * flowCancellation, which reaches every step through the linked token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.ExplorationMode;
using TalreLin.AccountServices.Login.Utilities;
using TalreLin.AccountServices.Profiles;
using TalreLin.AccountServices.Profiles.Views;
using TalreLin.AccountServices.UserDialog;
using TalreLin.AccountServices.UserDialog.Choice;
using TalreLin.AccountServices.UserSession;
using TalreLin.Analytics;
using TalreLin.Views.Spinners;
using Ralvania.Profiles;
using Ralvania.Profiles.Synchronization;
using UniRx;
using UnityEngine;
using VALROVIA.Backend.UserBackend;
using VALROVIA.Glocalization;
using VALROVIA.LoginAccess;
using Zenject;
using Object = UnityEngine.Object;

namespace TalreLin.AccountServices.Login.Controllers
{
    public class TeacherStudentLoginFlowController : IInitializable, IDisposable, IScreenFlowController
    {
        [Inject] private LocaleManager localeManager;
        [Inject] private SpinnerView spinnerView;
        [Inject] private IUserPlaySessionManager userPlaySessionManager;
        [Inject] private ISyncProfileManager profileManager;
        /// <summary>
        /// Protected so that subclasses overriding Login or CheckOrRefreshSession can use the same
        /// login controller.
        /// </summary>
        [Inject] protected ILoginAccessController loginAccess;
        [Inject] private ILoginAccessForceLogoutController loginAccessForceLogout;
        [Inject] private IUserTypeManager userTypeManager;
        [Inject] private IUserDialogManager userDialog;
        [Inject] private IGroupService groupService;
        [Inject] private IExplorationClaimController explorationClaimController;
        [Inject] private ProfileAvatarBundle profileAvatarBundle;
        [Inject] private UserTypeSelectionMenuController userTypeSelectionController;
        [Inject] private WelcomeBackMenuController welcomeBackController;
        [Inject] private AvatarSelectionMenuController avatarSelectionMenuController;
        [Inject] private JoinClassMenuController joinClassMenuController;
        [Inject] private UnconventionalOnboardingMenuController unConventionalOnBoardingMenuController;
        [Inject] private IAnalytics analytics;

        /// <summary>
        /// Every trace message in this flow is logged at this level through Debug.unityLogger.
        /// </summary>
        private const LogType LoginLogType = LogType.Log;

        /// <summary>
        /// The pause in seconds before each menu screen is played.
        /// </summary>
        private readonly float transitionDuration = 0.2f;

        private CancellationTokenSource loginCancellation;
        private CancellationTokenSource flowCancellation;

        private IDisposable userDialogDisposable;
        private IDisposable cancelLoginDialogDisposable;

        public void Initialize() => Play();

        private int playCount;


        /// <summary>
        /// Virtual so that a subclass can substitute the login step. PlayUserTypeSelection uses the
        /// returned Id and UserName to build a student Profile.
        /// </summary>
        protected virtual async UniTask<IUserInfo> Login(CancellationToken token = default)
        {
            return await loginAccess.LoginWithUserDialog(userDialog, false, token);
        }

        /// <summary>
        /// Virtual hook whose result is discarded. Play relies only on whether it throws to decide
        /// if a session exists.
        /// </summary>
        protected virtual async UniTask CheckOrRefreshSession(CancellationToken cancellationToken)
        {
            await loginAccess.CheckOrRefreshSession(cancellationToken);
        }

        public async UniTask Play(CancellationToken cancellationToken = default)
        {
            // Replaced on each Play call. The linked source cancels when either the caller's token
            // or flowCancellation is cancelled.
            flowCancellation = new CancellationTokenSource();
            var composite = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, flowCancellation.Token);
            Debug.unityLogger.Log(LoginLogType, $"===> Play: flow start. Request token {composite.Token.GetHashCode()}");
            try
            {
                spinnerView.SetVisible(true);

                // Both the session check and the exploration claim refresh must succeed before the
                // user is treated as logged in. Any exception jumps to the catch chain below.
                await CheckOrRefreshSession(composite.Token);
                await explorationClaimController.Refresh(composite.Token);

                Debug.unityLogger.Log(LoginLogType, $"===> user is already logged in {loginAccess.CurrentUser}");
                if (userTypeManager.UserType == UserType.Student)
                {
                    // A student with no current profile throws here. The generic catch then sends
                    // them to user type selection.
                    if (profileManager.Current is null) throw new InvalidOperationException($"The current profile is null, forcing re-logging");
                    var profile = profileManager.Current;

                    // A failed sync is tolerated and logged, so the student can still launch.
                    // Cancellation is rethrown to the OperationCanceledException handler.
                    try
                    {
                        await profileManager.Synchronize(profile, composite.Token);
                        profileManager.Update(profile);
                    }
                    catch (Exception e)
                    {
                        if (e is OperationCanceledException) throw;
                        Debug.unityLogger.Log(LoginLogType, $"Cannot synchronize after checkOrRefresh session, launch anyways. Exception({e.GetType()}): {e.Message}");
                    }

                    bool refresh = false;

                    // The value "none" is treated the same as an empty avatar, and both get a
                    // random avatar name from the bundle.
                    if (string.IsNullOrEmpty(profile.GetAvatar()) || profile.GetAvatar() == "none")
                    {
                        Debug.unityLogger.Log(LoginLogType, "Falling back to a random avatar");
                        refresh = true;
                        profile.SetAvatar(profileAvatarBundle.GetRandomAvatar().name);
                    }

                    if (string.IsNullOrEmpty(profile.GetCultureName()))
                    {
                        Debug.unityLogger.Log(LoginLogType, "Falling back to default locale");
                        refresh = true;
                        profile.SetCulture(localeManager.DefaultLocaleUI);
                    }

                    // Pushes to the backend only when an avatar or culture was filled in. It is
                    // fire-and-forget so the welcome screen is not held up.
                    if (refresh)
                    {
                        profileManager.SynchronizedUpdate(profile, composite.Token).Forget();
                    }

                    // Hides the spinner, then waits 200 ms before the next screen. The catch
                    // handlers repeat the same pattern.
                    await spinnerView.SetVisibleAsync(false).ToUniTask(PlayerLoopTiming.Update, cancellationToken: composite.Token);
                    await UniTask.Delay(200, cancellationToken: composite.Token);

                    await PlayWelcomeBack(composite.Token);
                    // Returning here keeps students from also reaching the teacher session below.
                    return;
                }

                // Every user type other than Student, resumed from a session, takes the teacher
                // path.
                await StartTeacherSession(composite.Token);
            }
            catch (LoginException)
            {
                Debug.unityLogger.Log(LoginLogType, $"===> Play: No session to refresh, start login. Request Token {composite.Token.GetHashCode()}");
                // This handler and the two recovery handlers below do the same thing. Each starts
                // selection without awaiting it, so Play returns while selection keeps running.
                await spinnerView.SetVisibleAsync(false).ToUniTask(PlayerLoopTiming.Update, cancellationToken: composite.Token);
                await UniTask.Delay(200, cancellationToken: composite.Token);

                PlayUserTypeSelection(composite.Token).Forget();
            }
            catch (LoginAccessException)
            {
                Debug.unityLogger.Log(LoginLogType, $"===> Play: Could not refresh token. Request Token {composite.Token.GetHashCode()}");
                await spinnerView.SetVisibleAsync(false).ToUniTask(PlayerLoopTiming.Update, cancellationToken: composite.Token);
                await UniTask.Delay(200, cancellationToken: composite.Token);

                PlayUserTypeSelection(composite.Token).Forget();
            }
            catch (OperationCanceledException)
            {
                // Cancellation only logs. The spinner and the screens are left as they are.
                Debug.Log($"===> Play: Cancelled. Request Token {composite.Token.GetHashCode()}");
            }
            catch (Exception e)
            {
                // Wraps the original exception as the inner exception of a LoginAccessException
                // purely for logging, then recovers through user type selection.
                Debug.LogException(new LoginAccessException($"===> {nameof(Play)}: Unexpected exception during already logged in user initialization. Request Token {composite.Token.GetHashCode()}. Exception: {e.GetType()}, {e.Message}", e));
                await spinnerView.SetVisibleAsync(false).ToUniTask(PlayerLoopTiming.Update, cancellationToken: composite.Token);
                await UniTask.Delay(200, cancellationToken: composite.Token);

                PlayUserTypeSelection(composite.Token).Forget();
            }
        }

        /// <summary>
        /// The token is checked once before starting. userPlaySessionManager.Start does not receive
        /// it.
        /// </summary>
        private async UniTask StartStudentSession(CancellationToken cancellationToken)
        {
            Debug.unityLogger.Log(LoginLogType, $"===> StartStudentSession. Request Token {cancellationToken.GetHashCode()}");
            cancellationToken.ThrowIfCancellationRequested();

            await userPlaySessionManager.Start();
        }

        private async UniTask StartTeacherSession(CancellationToken cancellationToken)
        {
            Debug.unityLogger.Log(LoginLogType, $"===> StartTeacherSession. Request Token {cancellationToken.GetHashCode()}");
            cancellationToken.ThrowIfCancellationRequested();

            // Starts a sync for every profile the manager holds without waiting for any of them.
            // The session start does not depend on those syncs finishing.
            foreach (var profile in profileManager)
            {
                profileManager.Synchronize(profile).Forget();
            }

            await userPlaySessionManager.Start();
        }

        /// <summary>
        /// Shows the welcome-back screen and then starts the session. On failure, cancellation is
        /// rethrown. If the user is still logged in, they are forcibly logged out. Otherwise user
        /// type selection restarts without being awaited.
        /// </summary>
        private async UniTask PlayWelcomeBack(CancellationToken cancellationToken = default)
        {
            try
            {
                Debug.unityLogger.Log(LoginLogType, $"===> PlayWelcomeBack. Request Token {cancellationToken.GetHashCode()}");

                await welcomeBackController.Play(cancellationToken);
                await userPlaySessionManager.Start();
            }
            catch (Exception e)
            {
                if (cancellationToken.IsCancellationRequested) throw;
                if (loginAccess.LoggedIn)
                {
                    await loginAccessForceLogout.ForceLogout();
                }
                else
                {
                    Debug.unityLogger.Log(LoginLogType, $"====> PlayWelcomeBack. User is not the welcomed one. Request Token {cancellationToken.GetHashCode()} {e.Message}");
                    PlayUserTypeSelection(cancellationToken);
                }
            }
        }

        /// <summary>
        /// Full interactive path. It pauses, gets the user type, logs in, refreshes exploration
        /// claims, runs onboarding screens for that type, and starts a session. Any exception,
        /// unless cancelled, resets the selection screen and runs this method again from the start.
        /// </summary>
        private async UniTask PlayUserTypeSelection(CancellationToken token = default)
        {
            try
            {
                Debug.unityLogger.Log(LoginLogType, $"===> PlayUserTypeSelection. Request Token {token.GetHashCode()}");
                await UniTask.Delay(TimeSpan.FromSeconds(transitionDuration), ignoreTimeScale: false, cancellationToken: token);

                // The selection controller stores the chosen type in userTypeManager and returns
                // it from there, so this assignment writes back the same value.
                userTypeManager.UserType = await userTypeSelectionController.Flow(token);
                Debug.unityLogger.Log(LoginLogType, $"===> {nameof(PlayUserTypeSelection)} user type selected {userTypeManager.UserType}. Request Token {token.GetHashCode()}");

                // "Try Login" is logged before the login attempt, and "Finish Login" only after
                // both login and the claim refresh succeed.
                analytics.LogEvent("Try Login", new Dictionary<string, object>
                {
                    { "user_type", userTypeManager.UserType.ToString() },
                });
                var userInfo = await Login(token);
                await explorationClaimController.Refresh(token);

                analytics.LogEvent("Finish Login", new Dictionary<string, object>
                {
                    { "user_type", userTypeManager.UserType.ToString() },
                });

                // The selection screen is hidden only after a successful login. On failure it
                // stays visible and Refresh clears its loading state.
                userTypeSelectionController.SetVisible(false);

                switch (userTypeManager.UserType)
                {
                    case UserType.Student:
                        var profile = new Profile(userInfo.Id, userInfo.UserName);

                        // Adds the new profile and makes it the current one before its groups and
                        // avatar are checked.
                        await profileManager.SynchronizedAddAndSelect(profile, token);
                        profileManager.Update(profile);

                        // Order matters: a student with no groups joins a class first and picks an
                        // avatar afterwards, if the avatar is still empty or "none".
                        if (!profile.GetGroups().Any())
                        {
                            await PlayClassCodeInput(token);
                        }

                        if (string.IsNullOrEmpty(profile.GetAvatar()) || profile.GetAvatar() == "none")
                        {
                            await PlayAvatarSelection(token);
                        }

                        await StartStudentSession(token);
                        break;

                    // Teacher and Schoolbag share a path. With zero groups, the onboarding screen
                    // runs first; it polls until at least one group exists.
                    case UserType.Teacher or UserType.Schoolbag:
                        var groups = await groupService.GetGroupsInfo(token);

                        if (groups.Length == 0)
                        {
                            await PlayUnconventionalOnBoarding(token);
                        }

                        await StartTeacherSession(token);
                        break;
                }

            }
            catch (Exception e)
            {
                Debug.unityLogger.Log(LoginLogType, $"===> PlayUserTypeSelection: Unexpected error, restart login. Request Token {token.GetHashCode()}. Exception {e.Message} \n Stack: {e.StackTrace}");
                // Cancellation ends the retry loop. Otherwise the loading state is cleared and the
                // flow restarts, including the transition pause.
                if (token.IsCancellationRequested) return;
                userTypeSelectionController.Refresh();
                PlayUserTypeSelection(token);
            }
        }

        /// <summary>
        /// Like the other two screen helpers below, this catches every exception, including
        /// cancellation, and only logs it. The calling flow then moves on to its next step.
        /// </summary>
        private async UniTask PlayAvatarSelection(CancellationToken token)
        {
            Debug.unityLogger.Log(LoginLogType, $"===> PlayAvatarSelection. Request Token {token.GetHashCode()}");

            try
            {
                // Waits the transition pause in scaled time before showing the avatar screen.
                await UniTask.Delay(TimeSpan.FromSeconds(transitionDuration), ignoreTimeScale: false, cancellationToken: token);
                await avatarSelectionMenuController.Play(token);
            }
            catch (Exception e)
            {
                Debug.unityLogger.LogException(new($"{nameof(PlayAvatarSelection)}: Unexpected exception. Request Token {token.GetHashCode()}. Exception: {e.Message}", e));
            }
        }

        private async UniTask PlayUnconventionalOnBoarding(CancellationToken token)
        {
            Debug.unityLogger.Log(LoginLogType, $"===> {nameof(PlayUnconventionalOnBoarding)}");

            try
            {
                // Waits the transition pause before showing the onboarding screen.
                await UniTask.Delay(TimeSpan.FromSeconds(transitionDuration), ignoreTimeScale: false, cancellationToken: token);
                await unConventionalOnBoardingMenuController.Play(token);
            }
            catch (Exception e)
            {
                Debug.unityLogger.LogException(new($"===> {nameof(PlayUnconventionalOnBoarding)}: Unexpected error. Request Token {token.GetHashCode()}. Exception: {e.Message}", e));
            }
        }

        private async UniTask PlayClassCodeInput(CancellationToken token)
        {
            Debug.unityLogger.Log(LoginLogType, $"===> {nameof(PlayClassCodeInput)}");
            try
            {
                // Waits the transition pause before showing the class join screen.
                await UniTask.Delay(TimeSpan.FromSeconds(transitionDuration), ignoreTimeScale: false, cancellationToken: token);
                await joinClassMenuController.Play(token);
            }
            catch (Exception e)
            {
                Debug.LogException(new($"===> {nameof(PlayClassCodeInput)}: unexpected exception. Request Token: {token.GetHashCode()}. Exception: {e.Message}", e));
            }
        }

        /// <summary>
        /// Each source is cancelled before it is disposed. Cancelling flowCancellation propagates
        /// into every linked token handed out by Play.
        /// </summary>
        public void Dispose()
        {
            flowCancellation?.Cancel();
            flowCancellation?.Dispose();

            loginCancellation?.Cancel();
            loginCancellation?.Dispose();

            userDialogDisposable?.Dispose();
            cancelLoginDialogDisposable?.Dispose();
        }
    }
}
