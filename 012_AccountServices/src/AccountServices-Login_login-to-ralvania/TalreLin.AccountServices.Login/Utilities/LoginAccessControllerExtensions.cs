/*
 * Offers helpers around the login controller and the user dialog manager. They load a session and
 * drop an unreadable save, supply localized dialog strings, and run login and logout flows that
 * race the operation against a cancellable progress dialog. DisplayLoginAccessErrorMessage chooses
 * the no-connection or generic message and is reused by every error path. LogoutWithUserDialog
 * drives a confirm view, runs the logout, retries through LogoutWithUserCancellation and can end
 * in ForceLogout. The comparer at the end treats two saved login states as equal when their user
 * info and tokens match.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Linq;
using TalreLin.AccountServices.Localization;
using TalreLin.AccountServices.StatusMenu.Views;
using TalreLin.AccountServices.UserDialog;
using TalreLin.AccountServices.UserDialog.Choice;
using TalreLin.AccountServices.Utilities;
using VALROVIA.Persistence;
using Ralvania.CloudStorage.Models;
using Newtonsoft.Json;
using UnityEngine;
using VALROVIA.Backend;
using VALROVIA.Backend.UserBackend;
using VALROVIA.LoginAccess;

namespace TalreLin.AccountServices.Login.Utilities
{
 
    public static class LoginAccessControllerExtensions
    {
        /// <summary>
        /// Any other exception type is rethrown unchanged.
        /// </summary>
        public static void LoadSessionSafely(this ILoginAccessController controller, IFullDataStorage storage)
        {
            try
            {
                controller.LoadSession();
            }
            catch (Exception e)
            {
                if (e is InvalidOperationException || e is NullReferenceException || e is JsonReaderException ||
                    e is JsonSerializationException)
                {
                    Debug.LogException(new Exception("LoginAccess.LoadSession Deserialization issue workaround", e));
                    // After the saved entry is removed, the load isn't retried here, so the
                    // session stays unloaded.
                    storage.DeleteKey("LoginAccess.Save");
                }
                else throw;
            }
        }

        /// <summary>
        /// Each property looks its key up again on every read.
        /// </summary>
        public static string Cancel => LegacyLocalizationManager.Get("TalreLin.Cancel");
        public static string TryAgain => LegacyLocalizationManager.Get("TalreLin.TryAgain");

        public static string LogIn => LegacyLocalizationManager.Get("TalreLin.Login.LogIn");

        public static string LogOutDialogMessage(string userName) =>
            LegacyLocalizationManager.Get("TalreLin.StatusMenu.LogoutDialogMessage", userName);

        public static string LogOut => LegacyLocalizationManager.Get("TalreLin.Login.LogOut");
        public static string NoConnexion_Message => LegacyLocalizationManager.Get("TalreLin.Dialog.NoConnexion.Message");
        public static string SomethingWrong_Message => LegacyLocalizationManager.Get("TalreLin.Dialog.SomethingWrong.Message");
        public static string Ok => LegacyLocalizationManager.Get("TalreLin.Ok");
        public static string LoggingInTitle => LegacyLocalizationManager.Get("TalreLin.Login.LoggingIn.Title");
        public static string LoggingInMessage => LegacyLocalizationManager.Get("TalreLin.Login.LoggingIn.Message");
        public static string LoggingIn_Cancel => LegacyLocalizationManager.Get("TalreLin.Login.LoggingIn.Cancel");
        public static string WarnLoggedIn_Title => LegacyLocalizationManager.Get("TalreLin.Login.LogIn.SuccessDialog.Title");
        public static string WarnLoggedIn_Message(string userName) =>
            LegacyLocalizationManager.Get("TalreLin.Login.LogIn.SuccessDialog.Message",
                userName);
        
        public static string ForceLogoutTitle => LegacyLocalizationManager.Get("TalreLin.Login.ForceLogoutTitle");
        public static string ForceLogoutWarning => LegacyLocalizationManager.Get("TalreLin.Login.ForceLogoutWarning");
        public static string LogoutAnyways => LegacyLocalizationManager.Get("TalreLin.Login.LogoutAnyways");
        public static string LoggingOut => LegacyLocalizationManager.Get("TalreLin.Login.LoggingOut");

        /// <summary>
        /// Returns the pair from SuppressCancellationThrow: Item1 is true when the token cancelled
        /// the dialog, and Item2 is the dialog's result.
        /// </summary>
        public static async UniTask<(bool, bool)> DisplayLoginAccessErrorMessage(this IUserDialogManager userDialog, string title, Exception e, bool allowTryAgain = false, CancellationToken cancellationToken = default)
        {
             var confirm = allowTryAgain ? TryAgain : Ok;
            // With allowTryAgain false, the second choice is null and only the Ok label is passed.
            var exit = allowTryAgain ? Cancel : null;
            if (e is LoginAccessException)
            {
                
                // Only a LoginAccessException that wraps a network exception gets the
                // no-connection text, and it isn't logged. A BackendNetworkException thrown
                // directly, without the wrapper, falls through to the generic message.
                if (e.InnerException is BackendNetworkException ||
                    e.InnerException is CloudStorageNetworkException)
                {
                    return await userDialog.RequestChoice(title, NoConnexion_Message, confirm, exit).ToUniTask(cancellationToken:cancellationToken).SuppressCancellationThrow();
                }
            }
            
            Debug.LogException(new Exception(
                $"Something went wrong during logging. {e.GetType()}: {e.Message}", e));

            return await userDialog.RequestChoice(title, SomethingWrong_Message, confirm, exit).ToUniTask(cancellationToken:cancellationToken).SuppressCancellationThrow();
        }

        /// <summary>
        /// Runs the login while a "logging in" dialog with a cancel button is open; whichever
        /// finishes first decides the outcome.
        /// </summary>
        public static async UniTask<IUserInfo> LoginWithUserDialog(this ILoginAccessController controller, IUserDialogManager userDialog, bool loggedInConfirmationMessageEnabled = false, CancellationToken cancellationToken = default)
        {
            // Both the login and the dialog use this linked token, so cancelling it in finally
            // stops whichever one is still running.
            var cancelCancelTask = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            try
            {
                var loginTask = controller.Login(cancelCancelTask.Token);
                var cancelTask = userDialog.RequestChoice(LoggingInTitle, LoggingInMessage, LoggingIn_Cancel, null, true)
                    .ToUniTask(cancellationToken: cancelCancelTask.Token).SuppressCancellationThrow();
                
                // When the login finishes first, the dialog's pair keeps its default of false,
                // false, and userInfo is returned.
                var (isWin, userInfo, (cancelled, cancelledCancel))  = await UniTask.WhenAny(loginTask, cancelTask);
                // Either the token cancelling the dialog or the dialog returning true counts as
                // the user cancelling.
                if (cancelled || cancelledCancel)
                {
                    throw new OperationCanceledException(
                        $"The user cancelled the login. isCancelled:{cancelled} isCanceledConfirm:{cancelledCancel}");
                }
                
                if(loggedInConfirmationMessageEnabled)
                {
                    var confirmTask = userDialog
                        .RequestChoice(WarnLoggedIn_Title, WarnLoggedIn_Message(userInfo.UserName), Ok) 
                        .ToUniTask(cancellationToken: cancellationToken);
                    
                        // The confirmation task is never awaited, so the method returns userInfo
                        // while that dialog is still open.
                        confirmTask.SuppressCancellationThrow();
                }
                
                return userInfo;
            }
            catch (Exception e)
            {
                // Cancellation is rethrown without logging out or showing a message.
                if (e is OperationCanceledException)
                    throw;

                // If the controller already reports logged in when a later step fails, the login
                // is undone before the error is shown.
                if (controller.LoggedIn)
                {
                    //Completed the login but somethign failed.
                    await controller.Logout(cancellationToken);
                }
                
                // The linked token isn't cancelled yet at this point, because finally runs after
                // the await.
                await DisplayLoginAccessErrorMessage(userDialog, LogIn, e, cancellationToken: cancelCancelTask.Token);
                throw;
            }
            finally
            {
                //Ensuring cancellation of any running tasks
                cancelCancelTask.Cancel();
                cancelCancelTask.Dispose();
            }
        }

        /// <summary>
        /// Works the same way as LoginWithUserDialog, but for logout; the error dialog appears only
        /// when showErrorMessage is true.
        /// </summary>
        public static async UniTask<IUserInfo> LogoutWithUserCancellation(this ILoginAccessController controller, IUserDialogManager userDialog, bool showErrorMessage = false, CancellationToken cancellationToken = default)
        {
            var cancelCancelTask = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            try
            {
                var logoutTask = controller.Logout(cancelCancelTask.Token);

                var cancelTask = userDialog.RequestChoice(LogOut, LoggingOut, Cancel, null, true).ToUniTask(cancellationToken:cancelCancelTask.Token).SuppressCancellationThrow();
                
                var (isWin, userInfo, (cancelled,cancelledCancel)) = await UniTask.WhenAny(logoutTask, cancelTask);
                
                if (cancelled || cancelledCancel)
                {
                    throw new OperationCanceledException("The user cancelled the logout");
                }

                return userInfo;
            }
            catch (Exception e)
            {
                if (e is OperationCanceledException)
                    throw;
                
                
                // This only logs; the exception is still rethrown below.
                if (!controller.LoggedIn)
                {
                    Debug.LogError("The logout was cancelled but too late");
                }

                if (showErrorMessage)
                {
                    await DisplayLoginAccessErrorMessage(userDialog, LogOut, e, cancellationToken: cancelCancelTask.Token);
                }

                throw;
            }
            finally
            {
                //Ensuring cancellation of any running tasks
                cancelCancelTask.Cancel();
                cancelCancelTask.Dispose();
            }
        }
        
        
        /// <summary>
        /// Returns null in every case except a successful retry, including when the first logout
        /// succeeds.
        /// </summary>
        public static async UniTask<IUserInfo> LogoutWithUserDialog(this ILoginAccessController controller, LoginAccessSimpleDialogView view, IUserDialogManager userDialog, int allowedRetries = 1, bool allowForceQuit = false, CancellationToken cancellationToken = default)
        {
            var cancellationSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            
            // confirmTask is set to null once used, which makes later cancel or close calls do
            // nothing.
            UniTaskCompletionSource confirmTask = new UniTaskCompletionSource();
            // Cancelling the token cancels the confirm wait, unless a click has already settled
            // it.
            using var sub = cancellationSource.Token.Register(() => confirmTask?.TrySetCanceled());

            view.State = LoginAccessSimpleDialogView.ViewState.Interactive;
            // The view is shown before OnVisibleChange is attached, so this first show doesn't
            // count as a cancel.
            view.SetVisible(true);
            view.OnCancel += OnCancelClick;
            void OnCancelClick()
            {
                // OnClose stays attached to this handler; after confirmation, a close returns here
                // at once and only OnCloseClick acts.
                if(confirmTask == null) return;
                
                view.OnCancel -= OnCancelClick;
                view.OnValidate -= OnValidateClick;
                view.OnVisibleChange -= OnViewVisibleChange;
                confirmTask?.TrySetCanceled();
                confirmTask = null;
            }
            view.OnValidate += OnValidateClick;
            void OnValidateClick()
            {
                view.OnCancel -= OnCancelClick;
                view.OnValidate -= OnValidateClick;
                view.OnVisibleChange -= OnViewVisibleChange;
                // This detaches OnVisibleChange, so the later hiding of the view doesn't trigger a
                // cancel.
                confirmTask?.TrySetResult();
                confirmTask = null;
            }

            view.OnClose += OnCancelClick;
            view.OnVisibleChange += OnViewVisibleChange;
            // Before confirmation, any visibility change, for example the view being hidden,
            // counts as cancel.
            void OnViewVisibleChange(valrovia.ViewSystem.IView v)
            {
                OnCancelClick();
            }
            void OnCloseClick()
            {
                // Cancels the shared source, which stops the running Logout.
                cancellationSource.Cancel();
                view.OnClose -= OnCloseClick;
            }
            try
            {
                try
                {
                    await confirmTask.Task;
                    view.State = LoginAccessSimpleDialogView.ViewState.Waiting;
                }
                catch (OperationCanceledException e)
                {
                    // Cancel, close, visibility change and token cancellation all end here without
                    // logging out.
                    return null;
                }
                
                try
                {
                    
                    // From here on, closing the view cancels the logout instead of the
                    // confirmation.
                    view.OnClose += OnCloseClick;

                    await controller.Logout(cancellationSource.Token);
                    
                    // The view is hidden only when the truth test on it passes.
                    if(view)
                        view.SetVisible(false);
                }
                catch (OperationCanceledException e) 
                {
                    //No issue, the user cancelled the logout procedure.
                }
                catch (LoginAccessException e)
                {
                    if(view)
                        view.SetVisible(false);
                    
                    // With allowedRetries 0, one error dialog with Ok is shown and there is no
                    // retry loop.
                    if (allowedRetries == 0)
                        await DisplayLoginAccessErrorMessage(userDialog, LogOut, e, cancellationToken: cancellationSource.Token);
                    
                    // For example, with allowedRetries 1: the error dialog offers Try again; a
                    // failed retry lowers the count to 0 and ends the loop, and the force-quit
                    // prompt follows if allowed. A negative count skips both dialogs.
                    if (allowedRetries > 0)
                    {
                        do
                        {
                            var confirmResult = await DisplayLoginAccessErrorMessage(userDialog, LogOut, e, allowTryAgain:true, cancellationToken: cancellationSource.Token);
                            // The method stops when the dialog was cancelled or returned false.
                            if (confirmResult.Item1 || !confirmResult.Item2)
                                return null;

                            try
                            {
                                return await controller.LogoutWithUserCancellation(userDialog,cancellationToken:cancellationSource.Token);
                            }
                            catch (Exception re)
                            {
                                // Any retry failure, cancellation included, uses up one attempt.
                                allowedRetries--;
                            }

                        } while ( allowedRetries > 0 );
                        
                    }
                    if(allowForceQuit)
                    {
                        // Waits 200 ms before the next dialog opens.
                        await UniTask.Delay(200, cancellationToken: cancellationSource.Token);
                        var choice = await userDialog.RequestChoice(ForceLogoutTitle, ForceLogoutWarning, LogoutAnyways, Cancel)
                            .ToUniTask(cancellationToken: cancellationSource.Token).SuppressCancellationThrow();
                        // isWin holds the cancel flag from SuppressCancellationThrow and isQuit
                        // holds the dialog result.
                        var (isWin, isQuit) = choice;

                        // Force logout runs only when the dialog wasn't cancelled and returned
                        // true.
                        if (!isWin && isQuit)
                        {
                            
                            await controller.ForceLogout();
                        }
                    }
                }
            }finally
            {
                // The OnCloseClick handler and the source are released on every path out of the
                // try.
                view.OnClose -= OnCloseClick;
                cancellationSource.Dispose();
            }
            
            
            return null;
        }
        
        /// <summary>
        /// Uses the dedicated force logout when the controller supports it, falls back to a plain
        /// Logout with no token for LoginAccessController, and throws InvalidOperationException
        /// naming the type otherwise.
        /// </summary>
        public static UniTask<IUserInfo> ForceLogout(this ILoginAccessController loginAccessController)
        {
            if(loginAccessController is ILoginAccessForceLogoutController forceLogoutController)
                return forceLogoutController.ForceLogout();
            
            if(loginAccessController is LoginAccessController controller)
                return controller.Logout(default);
            
            throw new InvalidOperationException(
                "Impossible to force logout with controller " + loginAccessController.GetType().Name);
        }
    }
    
    
    public class LoginAccessSaveEqualityComparer : System.Collections.Generic.IEqualityComparer<VALROVIA.LoginAccess.LoginAccessController.State>
    {
        public bool Equals(VALROVIA.LoginAccess.LoginAccessController.State x, VALROVIA.LoginAccess.LoginAccessController.State y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (ReferenceEquals(x, null)) return false;
            if (ReferenceEquals(y, null)) return false;
            // States of different runtime types are never equal, even with the same fields.
            if (x.GetType() != y.GetType()) return false;
            // The token is compared through AuthorizationTokenEqualityComparer, and userInfo
            // through object.Equals.
            return object.Equals(x.userInfo, y.userInfo) && new AuthorizationTokenEqualityComparer().Equals(x.token, y.token);
        }

        public int GetHashCode(VALROVIA.LoginAccess.LoginAccessController.State obj)
        {
            // A null token or userInfo adds 0; for example, with a null token and a userInfo hash
            // h, the result is 0 * 397 ^ h = h.
            return ((obj.token != null ? new AuthorizationTokenEqualityComparer().GetHashCode(obj.token) : 0) * 397) ^ (obj.userInfo != null ? ((object) obj.userInfo).GetHashCode() : 0);
        }
    }

}
