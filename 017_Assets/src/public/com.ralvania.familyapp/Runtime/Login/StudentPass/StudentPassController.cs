/*
 * Handles student pass deep links of two kinds: enrollment links that redeem a pass, and launch
 * links that open the student pass menu for a given user. OnDeepLinkActivated tries the enroll
 * pattern first and then the launch pattern. Each parser stores the extracted values in the public
 * fields and raises a pending flag. The enroll path requires a logged-in user; it redeems the pass
 * through the service and then re-fetches the feature coupon to confirm it. The launch path first
 * checks that the signed-in user matches the link's userId and offers a sign-in otherwise. Both
 * paths end in GoToStudentPassMenu, which checks access before showing the menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Cysharp.Threading.Tasks;
using TalreLin.Analytics;
using TellaRel.Login;
using static TellaRel.Session;
using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;
using com.ralvania.deeplink;
using TellaRel.DeepLink;

namespace TellaRel.StudentPass
{
    public class StudentPassController : IDeepLinkListener, IDisposable
    {
        private const string StudentPassEnrollPattern = @"(\w+\.\w+\.\w+:\/\/(?i)studentpasses\/).*?(?=\/)\/(?i)enroll.*";
        private const string StudentPassAppLaunchPattern = @"(\w+\.\w+\.\w+:\/\/(?i)studentpasses\/{0,1}\?).*?(?i)userId=.*";
        /// <summary>
        /// Produces matches in URL order. The first is the segment after studentpasses/ (T1 in the
        /// enroll example). The second is the value after enroll?token= or enroll/?token=, up to
        /// the next &amp; or the end (K).
        /// </summary>
        private const string ExtractUuidAndTokenPattern = @"((?<=(?i)studentpasses\/)(.*?)(?=\/))|((?<=enroll\?token=)|(?<=enroll\/\?token=)).+?(?=&|$)";
        /// <summary>
        /// Captures the userId value up to the next &amp; or the end of the URL. For example, it
        /// yields U1 from ...?userId=U1&amp;x=1.
        /// </summary>
        private const string ExtractUserIdPattern = "(?<=userId=).+?(?=&|$)";

        private TellaRelManager tellaRelManager;

        /// <summary>
        /// These fields are set by the parse methods and read later by redemption, the signed-in
        /// check and the shared-login lookup, so a parse must come before those steps.
        /// </summary>
        public string teacherUuid = null;
        public string token = null;
        public string userId = null;

        /// <summary>
        /// Raised when an enroll link has been parsed, and cleared as soon as RedeemStudentPass
        /// starts.
        /// </summary>
        public bool RedeemingIsPending { get; private set; }
        /// <summary>
        /// Raised when a launch link has been parsed, and cleared once the signed-in check begins
        /// or the sign-in offer is declined.
        /// </summary>
        public bool LaunchIsPending { get; private set; }


        public StudentPassController(TellaRelManager tellaRelManager)
        {
            this.tellaRelManager = tellaRelManager;
        }

        public bool IsStudentPassEnrollDeeplink(string url)
        {
            return Regex.IsMatch(url, StudentPassEnrollPattern);
        }

        private bool IsStudentPassAppLaunchDeeplink(string url)
        {
            return Regex.IsMatch(url, StudentPassAppLaunchPattern);
        }

        /// <summary>
        /// Returns an already-completed UniTask without looking at the URL; links are acted on only
        /// through OnDeepLinkActivated.
        /// </summary>
        public UniTask OnLaunchWithDeepLink(string url)
        {
            UniTask u = new UniTask();

            return u;
        }


        public UniTask OnDeepLinkActivated(string url)
        {
            return OnDeepLinkActivatedAsync(url);
        }

        private async UniTask OnDeepLinkActivatedAsync(string url)
        {
            Debug.Log("StudentPassController.OnDeepLinkActivatedAsync(" + url + ") triggered.");

            // Enroll is tried before launch, and a URL that matches neither is ignored. A
            // DeepLinkException thrown by either parser ends up in the returned task.
            if (TryParseStudentPassEnrollDeepLink(url))
            {
                await tellaRelManager.ShowUIModal(this);
                this.OnStudentPassEnrollDeepLinkMatched();
            }
            else if (TryParseStudentPassLaunchDeepLink(url))
            {
                await tellaRelManager.ShowUIModal(this);
                // No wrong-user callback is passed, so declining the sign-in offer ends the flow
                // at that point.
                this.ConfirmStudentPassUserIsSignedIn(() =>
                {
                    GoToStudentPassMenu().Forget();
                }, null);

            }
        }

        public bool TryParseStudentPassLaunchDeepLink(string url)
        {
            if (!IsStudentPassAppLaunchDeeplink(url))
            {
                return false;
            }
 
            Debug.Log("Deeplink: \"" + url + "\" matched ExtractUserIdPattern");
            MatchCollection matches = Regex.Matches(url, ExtractUserIdPattern);
            // Zero or several userId= values count as malformed and throw.
            if (matches.Count != 1)
                throw new DeepLinkException("Failed to extract userId from \"" + url + "\" using ExtractUserIdPattern");
            
            userId = matches[0].Value.Trim();
            LaunchIsPending = true;
            return true;
        }

        public void ConfirmStudentPassUserIsSignedIn(Action onSignedInWithTheCorrectUser, Action onSignedInWithWrongUser)
        {
            Debug.Log("ConfirmStudentPassUserIsSignedIn");
            LaunchIsPending = false;
            // Prompts when nobody is logged in, or when the current user id differs from the id
            // taken from the link.
            if (!tellaRelManager.LoginAccessController.LoggedIn || !tellaRelManager.LoginAccessController.CurrentUserID.Equals(userId))
            {
                this.OnSignedInWithTheWrongUser(onSignedInWithTheCorrectUser, onSignedInWithWrongUser);
            }
            else
            {
                onSignedInWithTheCorrectUser.Invoke();
            }
        }

        public bool TryParseStudentPassEnrollDeepLink(string url)
        {
            Debug.Log("TryParseStudentPassEnrollDeepLink(\"" + url + "\")");
            if (!IsStudentPassEnrollDeeplink(url))
            {
                return false;
            }

            Debug.Log("Deeplink: \"" + url + "\" matched StudentPassEnrollPattern");
            MatchCollection matches = Regex.Matches(url, ExtractUuidAndTokenPattern);
            // Exactly two matches are required, the teacher uuid first and the token second; any
            // other count throws.
            if (matches.Count != 2)
            {
                Debug.Log("OnDeepLinkActivated throw exception");
                throw new DeepLinkException("Failed to extract uuid & token from \"" + url + "\" using ExtractUuidAndTokenPattern");
            }

            teacherUuid = matches[0].Value.Trim();
            token = matches[1].Value.Trim();

            RedeemingIsPending = true;

            return true;
        }

        public void OnStudentPassEnrollDeepLinkMatched()
        {
            Debug.Log($"OnStudentPassDeepLinkMatched uuid:{teacherUuid}   logged in:{tellaRelManager.LoginAccessController.LoggedIn}");
            // Throws to the caller instead of offering a login.
            if (!tellaRelManager.LoginAccessController.LoggedIn)
            {
                throw new Exception("Cannot redeem student pass without first being logged in.");
            }

            RedeemStudentPass().Forget();
        }

        private async UniTask RedeemStudentPass()
        {
            // Cleared before any await, so the flag only means redemption has started, not that it
            // succeeded.
            RedeemingIsPending = false;
            Debug.Log("RedeemStudentPass(" + teacherUuid + ")");

            await tellaRelManager.ShowUIModal(this);
            tellaRelManager.Spinner.SetVisible(true, this);
            // Makes two chained requests: the redeem call, then, on a STUDENT_PASS result, a fetch
            // of the current user's coupon to confirm it. Errors from either request go to
            // HandleRedeemStudentPassException. Both subscriptions are tied to the manager's
            // GameObject through AddTo.
            tellaRelManager.Service.RedeemStudentPass(teacherUuid, token)
                .Subscribe(redeemStudentPassResponse =>
                {
                    tellaRelManager.Spinner.SetVisible(false, this);
                    if (redeemStudentPassResponse == null)
                    {
                        DisplayErrorDialog("Error", "redeemStudentPassResponse is null");
                        return;
                    }

                    if (redeemStudentPassResponse.featureCoupon.type != "STUDENT_PASS")
                    {
                        DisplayErrorDialog("Error", "unexpected pass type:" + redeemStudentPassResponse.featureCoupon.type);
                        return;
                    }

                    tellaRelManager.Service.GetStudentPassFeatureCoupon(tellaRelManager.LoginAccessController.CurrentUserID)
                         .Subscribe(getStudentPassFeatureCouponResponse =>
                         {
                             if (getStudentPassFeatureCouponResponse == null)
                             {
                                 DisplayErrorDialog("Error", "studentPassFeatureCouponResponse is null");
                                 return;
                             }

                             if(getStudentPassFeatureCouponResponse.featureCoupon.type != "STUDENT_PASS")
                             {
                                 DisplayErrorDialog("Error", "unexpected pass type:" + getStudentPassFeatureCouponResponse.featureCoupon.type);
                                 return;
                             }

                             Debug.Log("Student Pass redeemed successfully!");

                             // Sent only when Analytics is set. The values come from the redeem
                             // response, not from the re-fetched coupon.
                             tellaRelManager.Analytics?.LogEvent("Redeem Student Pass", new Dictionary<string, object>()
                                  {
                                     {"student_passes_available", redeemStudentPassResponse.featureCoupon.remainingRedemptions},
                                     {"id", redeemStudentPassResponse.featureCoupon.id},
                                     { "redemptionLength", redeemStudentPassResponse.featureCoupon.redemptionLength},
                                    { "redemptionUnit", redeemStudentPassResponse.featureCoupon.redemptionUnit},
                                    { "trial", redeemStudentPassResponse.featureCoupon.trial}
                                 });

                             tellaRelManager.Spinner.SetVisible(false, this);
                             GoToStudentPassMenu().Forget();
                         }, HandleRedeemStudentPassException)
                         .AddTo(tellaRelManager.gameObject);
                }, HandleRedeemStudentPassException)
                .AddTo(tellaRelManager.gameObject);
        }

        /// <summary>
        /// A StudentPassException supplies its own localized title, message and error code. Any
        /// other exception gets the generic localized texts and is also written to the log.
        /// </summary>
        private void HandleRedeemStudentPassException(Exception ex)
        {
            tellaRelManager.Spinner.SetVisible(false, this);
            if (ex is StudentPassException studentPassException)
            {
                DisplayErrorDialog(
                    tellaRelManager.LocalizeText(studentPassException.TitleLocalizationKey),
                    $"{tellaRelManager.LocalizeText(studentPassException.MessageLocalizationKey)}   Error #{studentPassException.ErrorCode}"
                );
            }
            else
            {
                DisplayErrorDialog(
                    tellaRelManager.LocalizeText("generic_error_unexpected_title"),
                    tellaRelManager.LocalizeText("generic_error_unexpected_message")
                );

                Debug.LogException(ex);
            }
        }

        /// <summary>
        /// GoToStudentPassMenu registers this as the menu-closed handler on both the enroll and the
        /// launch path. It unregisters itself first, so one close runs it once. It then tears down
        /// any current profile session before going to the game.
        /// </summary>
        private async void OnStudentPassMenuClosedAfterRedeeming()
        {
            Debug.Log("OnStudentPassMenuClosedAfterRedeeming");
            tellaRelManager.StudentPassMenuClosed = null;

            var session = tellaRelManager.ProfileSessionManager.GetCurrent();
            if (session != null)
            {
                await session.TearDown();
            }

            tellaRelManager.Spinner.SetVisible(false, this);
            await tellaRelManager.GoToGame();
        }

        /// <summary>
        /// Once the user dismisses the alert, the product's screen orientation is restored.
        /// </summary>
        private void DisplayErrorDialog(string title, string message)
        {
            tellaRelManager.UserDialogManager
                .RequestStudentPassErrorAlert(title, message)
                .Subscribe(result =>
                {
                    ScreenOrientationUtility.RestoreProductOrientation().Forget();
                });
        }

        /// <summary>
        /// Declining runs the wrong-user callback. Accepting starts TrySignIn with both callbacks
        /// passed through.
        /// </summary>
        private void OnSignedInWithTheWrongUser(Action onSignedInWithTheCorrectUser, Action onSignedInWithWrongUser)
        {
            Debug.Log("OnSignedInWithTheWrongUser triggered");
            tellaRelManager.UserDialogManager.RequestStudentPassSignInChoice().Subscribe(signInSelected =>
            {
                Debug.Log($"signInSelected: {signInSelected}");
                if (!signInSelected)
                {
                    LaunchIsPending = false;
                    onSignedInWithWrongUser?.Invoke();
                    return;
                }

                TrySignIn(onSignedInWithTheCorrectUser, onSignedInWithWrongUser).Forget();
            });
        }

        /// <summary>
        /// Signs out first; if sign-out fails, onLoginFailed runs and nothing else happens. The
        /// finally block hides the spinner on both outcomes.
        /// </summary>
        private async UniTask TrySignIn(Action onSignInComplete, Action onLoginFailed)
        {
            Debug.Log("TrySignIn");
            try
            {
                tellaRelManager.Spinner.SetVisible(true, this);
                await tellaRelManager.LoginAccessController.Logout();
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to logout: " + e.Message);
                onLoginFailed?.Invoke();
                return;
            }
            finally
            {
                tellaRelManager.Spinner.SetVisible(false, this);
            }

            // A stored account whose uuid equals the link's userId is logged in directly.
            // Otherwise the login menu opens with the same callbacks.
            var userFoundInSharedLogin = FindStudentPassUserInSharedLogin();
            Debug.Log($"userFoundInSharedLogin: {userFoundInSharedLogin}");

            if (userFoundInSharedLogin != null)
            {
                try
                {
                    await tellaRelManager.LoginService.LoginWithSharedLoginUser(userFoundInSharedLogin);

                    onSignInComplete?.Invoke();
                }
                catch (Exception)
                {
                    onLoginFailed?.Invoke();
                }

                return;
            }

            tellaRelManager.Spinner.SetVisible(false, this);

            tellaRelManager.GoToTellaRelLoginMenu(
                LoginScreenLaunchData.Actions.ChooseSignupLoginOrSkip,
                true,
                false,
                onSignInComplete,
                onLoginFailed).Forget();
        }

        public SharedLoginUser FindStudentPassUserInSharedLogin()
        {
            var users = tellaRelManager.LoginAccessController.GetUsersFromSharedKeystore(false, true, tellaRelManager.BackendSettings.BackendEnvironment.ToString());
            var combineList = new List<SharedLoginUser>();
            combineList.AddRange(users.users);
            combineList.AddRange(users.stubUsers);
            // Regular users are added before stub users, so a uuid present in both lists resolves
            // to the regular entry. Returns null when no uuid matches.
            return combineList.FirstOrDefault(x => x.uuid == this.userId);
        }

        private async UniTask GoToStudentPassMenu()
        {
            Debug.Log("StudentPassController.GoToStudentPassMenu");
            Scene studentPassScene = SceneManager.GetSceneByName("RalvaniaStudentPassMenu");
            // Returns at once if the menu scene is already loaded, so a repeated link neither
            // reopens the menu nor registers the close handler again.
            if (studentPassScene.isLoaded)
            {
                return;
            }

            try
            {
                tellaRelManager.Spinner.SetVisible(true, this);

                // The finally block hides the spinner even if the access check throws; that
                // exception then ends this method.
                await tellaRelManager.AccessService.CheckAccessToGame();
            }
            finally
            {
                tellaRelManager.Spinner.SetVisible(false, this);
            }

            // Without student pass access, one of three dialogs is shown: the feature is missing
            // from the user data, the cached coupon exists but is inactive, or access is simply
            // not found. Each dialog closes the modal once dismissed.
            if (!tellaRelManager.AccessService.HasStudentPassAccessToCurrentApp)
            {
                if (!tellaRelManager.Session.Data.userData.HasAccessToFeature(tellaRelManager.Settings.FeatureName))
                {
                    tellaRelManager.UserDialogManager.RequestStudentPassMissingAccessToFeatureError().Subscribe(result =>
                    {
                        tellaRelManager.CloseUIModal(this).Forget();
                    });
                }
                else if (tellaRelManager.Session.Data.cachedStudentPassFeatureCoupon != null && !tellaRelManager.Session.Data.cachedStudentPassFeatureCoupon.IsActive())
                {
                    tellaRelManager.UserDialogManager.RequestStudentPassExpiredError().Subscribe(result =>
                    {
                        tellaRelManager.CloseUIModal(this).Forget();
                    });
                }
                else
                {
                    tellaRelManager.UserDialogManager.RequestStudentPassAccessNotFoundError().Subscribe(result =>
                    {
                        tellaRelManager.CloseUIModal(this).Forget();
                    });
                }

                return;
            }

            tellaRelManager.GoToStudentPassMenu();
            // Stored on the manager as StudentPassMenuClosed;
            // OnStudentPassMenuClosedAfterRedeeming clears it again when it runs.
            tellaRelManager.StudentPassMenuClosed = OnStudentPassMenuClosedAfterRedeeming;
        }

        public void Dispose()
        {
            // Drops the manager reference, the only resource the controller holds.
            tellaRelManager = null;
        }

    }
}
