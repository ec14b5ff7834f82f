/*
 * Runs the login screen. On launch it subscribes to authentication and view-button events, reads
 * the launch action, and then either opens the browser login or sign-up flow at once or shows a
 * choice popup first. Every popup choice leads to OnAttemptLoginClick or OnAttemptSignUpClick.
 * These build an endpoint URL, store it in the shared OAuth settings and start a browser attempt
 * through LoginAccessController. A browser token is exchanged through LoginService, and success
 * ends the screen with Complete(null). A failed exchange returns to ShowOptionsOrForceLogin, and a
 * failed browser attempt shows an error on the view.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using TalreLin.Analytics;
using TalreLin.Browser;
using TalreLin.Utility;
using TalreLin.Views.Popups;
using Ralvania.OAuth;
using UniRx;
using UnityEngine;
using UnityEngine.ResourceManagement.Exceptions;
using valrovia.ViewSystem;
using ScreenCompletion = TellaRel.ScreenCompletion;

namespace TellaRel.Login
{
	public class BaseLoginScreenViewController : ScreenController
	{
		protected override void Launch(ScreenLaunchData screenLaunchData)
		{
	
		}
	}

	/// <summary>
	/// Adds a typed Screen accessor; the `as` cast gives null when the attached view is not a T.
	/// </summary>
	public abstract class BaseLoginScreenViewController<T> : BaseLoginScreenViewController where T : View
	{
		protected T Screen => screen as T;
	}

	public class LoginScreenLaunchData : ScreenLaunchData
	{
		/// <summary>
		/// Selects the branch taken in ShowOptionsOrForceLogin; this controller throws on
		/// SharedLoginOnly.
		/// </summary>
		public enum Actions
		{
			Login,
			Signup,
			ChooseSignupLoginOrSkip,
			SharedLoginOnly,LogInAsStub,RegularLoginOnly,
		}

		/// <summary>
		/// When true, LaunchBrowserLogin appends prompt=login; sign-up ignores it.
		/// </summary>
		public bool IgnoreBrowserLoginCookie { get; }
		
		public Actions Action { get; }

		public LoginScreenLaunchData(Actions action, bool ignoreBrowserLoginCookie)
		{
			Action = action;
			IgnoreBrowserLoginCookie = ignoreBrowserLoginCookie;
		}
	}

	public class LoginScreenViewController : BaseLoginScreenViewController<LoginScreenView>
	{
		private bool ignoreBrowserLoginCookie;
		private bool browserIsVisible;
		/// <summary>
		/// Holds "Log In" or "Create Account" from the latest attempt; it is reported with the
		/// "Authenticate Error" event.
		/// </summary>
		private string authenticationAction;
		private LoginScreenLaunchData loginScreenLaunchData;

		/// <summary>
		/// Removing before adding keeps a relaunched controller from holding duplicate handlers,
		/// and removing a handler that was never added is a no-op. The cast throws
		/// InvalidCastException for any other launch-data type. The flow runs fire-and-forget, so
		/// Launch returns before the orientation change finishes.
		/// </summary>
		protected override void Launch(ScreenLaunchData screenLaunchData)
		{
			RemoveEventListeners();
			AddEventListeners();
			Debug.Log($"LoginScreenViewController launch  UseFullScreenBrowser:{Manager.BackendSettings.UseFullScreenBrowser()}");
			
			Screen.UseFullscreenBrowser = Manager.BackendSettings.UseFullScreenBrowser();
			loginScreenLaunchData = (LoginScreenLaunchData)screenLaunchData;
			
			Debug.Log($"LoginScreenViewController SetupLogin,   loginScreenLaunchData.Action:{loginScreenLaunchData.Action.ToString()}");
			ignoreBrowserLoginCookie = loginScreenLaunchData.IgnoreBrowserLoginCookie;
			
			ShowOptionsOrForceLogin().Forget();
		}

		/// <summary>
		/// The orientation change is awaited before the next step: portrait for the direct login
		/// and sign-up actions, any orientation for the choice popup. Cancel, retry and a failed
		/// token exchange also come back here, so forced-login actions reopen the browser and the
		/// choice action shows its popup again.
		/// </summary>
		private async UniTask ShowOptionsOrForceLogin()
		{
			switch (loginScreenLaunchData.Action)
			{
				
				case LoginScreenLaunchData.Actions.Login:case LoginScreenLaunchData.Actions.LogInAsStub:case LoginScreenLaunchData.Actions.RegularLoginOnly:
					await ScreenOrientationUtility.ForcePortrait();
					OnAttemptLoginClick();
					break;
				case LoginScreenLaunchData.Actions.Signup:
					await ScreenOrientationUtility.ForcePortrait();
					OnAttemptSignUpClick();
					break;
				case LoginScreenLaunchData.Actions.ChooseSignupLoginOrSkip:
					await ScreenOrientationUtility.AllowAny();
					ShowSignUpLoginOrSkipPopup();
					break;
				case LoginScreenLaunchData.Actions.SharedLoginOnly:
					throw new OperationException("You are not suppose to reach this view when SharedLoginOnly!");
			}
		}

		/// <summary>
		/// Users with premium or student-pass access get the subscriber dialog, where Skip leads to
		/// a benefits popup. Others get the non-subscriber dialog, where Skip completes at once.
		/// AddTo(this) disposes each subscription when this component is destroyed.
		/// </summary>
		private void ShowSignUpLoginOrSkipPopup()
		{
			if (Manager.AccessService.HasPremiumAccess ||
			    Manager.AccessService.HasStudentPassAccessToCurrentApp)
			{
				Manager.UserDialogManager.RequestAuthenticationChoicesSubscriber()
					.Subscribe(OnAuthenticationChoicesSubscriber)
					.AddTo(this);
			}
			else
			{
				Manager.UserDialogManager.RequestAuthenticationChoicesNonSubscriber()
					.Subscribe(OnAuthenticationChoicesNonSubscriber)
					.AddTo(this);
			}
		}
		
		

		/// <summary>
		/// Results other than Login, Signup and Skip fall to default and leave the screen
		/// unchanged.
		/// </summary>
		private void OnAuthenticationChoicesSubscriber(AuthenticationChoicesSubscriberDialogResult choice)
		{
			Analytics.LogEvent("Authentication Popup Choice",  new Dictionary<string, object>(){{"choice:", choice}});

			switch (choice)
			{
				default:
					break;
					
				case AuthenticationChoicesSubscriberDialogResult.Login:
					OnAttemptLoginClick();
					break;
					
				case AuthenticationChoicesSubscriberDialogResult.Signup:
					OnAttemptSignUpClick();
					break;
				
				case AuthenticationChoicesSubscriberDialogResult.Skip:
					ShowSkipAuthenticationPopup();
					break;
			}
		}
		
		private void OnAuthenticationChoicesNonSubscriber(AuthenticationChoicesNonSubscriberDialogResult choice)
		{
			Analytics.LogEvent("Authentication Popup Choice",  new Dictionary<string, object>(){{"choice:", choice}});

			switch (choice)
			{
				default:
					break;
					
				case AuthenticationChoicesNonSubscriberDialogResult.Login:
					OnAttemptLoginClick();
					break;
					
				case AuthenticationChoicesNonSubscriberDialogResult.Signup:
					OnAttemptSignUpClick();
					break;
				
				case AuthenticationChoicesNonSubscriberDialogResult.Skip:
					Complete(null);
					break;
			}
		}

		private void ShowSkipAuthenticationPopup()
		{
			Manager.UserDialogManager.RequestAuthenticationBenefits()
				.Subscribe(OnAuthenticationBenefitsChoice)
				.AddTo(this);
		}

		/// <summary>
		/// Second step of a subscriber's skip; its Skip is what completes the screen without a
		/// login.
		/// </summary>
		private void OnAuthenticationBenefitsChoice(AuthenticationBenefitsDialogResult result)
		{
			Analytics.LogEvent("Authentication Benefits Popup Choice",  new Dictionary<string, object>(){{"choice:", result}});

			switch (result)
			{
				default:
					break;
					
				case AuthenticationBenefitsDialogResult.Login:
					OnAttemptLoginClick();
					break;
					
				case AuthenticationBenefitsDialogResult.SignUp:
					OnAttemptSignUpClick();
					break;
				
				case AuthenticationBenefitsDialogResult.Skip:
					Complete(null);
					break;
			}
		}

		private void ShowNoConnectionPopup(Action onReconnected)
		{
			Analytics.LogEvent("Authenticate No Connection Error");
			Manager.InternetGate.ShowNoConnectionPopup(onReconnected, false)
				.AddTo(this);
		}

		/// <summary>
		/// Online, the browser opens after a 0.7 second Invoke delay, and Invoke finds the method
		/// by its name string. Offline, LaunchBrowserLogin becomes the no-connection popup's
		/// reconnect callback and runs without that delay.
		/// </summary>
		private void OnAttemptLoginClick()
		{
			authenticationAction = "Log In";
			Analytics.LogEvent("Authenticate Popup Choice",  new Dictionary<string, object>(){{"authentication_action", authenticationAction}});
			if (Manager.IsInternetReachable)
			{
				Invoke(nameof(LaunchBrowserLogin), 0.7f);
			}
			else
			{
				ShowNoConnectionPopup(LaunchBrowserLogin);
			}
		}

		private void OnAttemptSignUpClick()
		{
			authenticationAction = "Create Account";
			Analytics.LogEvent("Authenticate Popup Choice",  new Dictionary<string, object>(){{"authentication_action", authenticationAction}});
			
			if (Manager.IsInternetReachable)
			{
				Invoke(nameof(LaunchBrowserSignUp), 0.7f);
			}
			else
			{
				ShowNoConnectionPopup(LaunchBrowserSignUp);
			}
		}

		/// <summary>
		/// Parameters are appended with '&amp;', so the endpoint must already hold a query string.
		/// Example: endpoint "E?x=1", app "App", version "2.0", language "fr", ignore-cookie set
		/// and not a stub user gives
		/// "E?x=1&amp;appName=App&amp;appVersion=2.0&amp;lang=fr&amp;prompt=login".
		/// </summary>
		private void LaunchBrowserLogin()
		{
			browserIsVisible = true;
			Screen.AttemptLogin();
			
			var loginURL = Manager.BackendSettings.LoginEndPoint + 
			               "&appName=" + Manager.Settings.RalvaniaAppName +
			               "&appVersion=" + Application.version;

			if (LocalizationUtility.GetApplicationLanguageCode() != "en")
			{
				loginURL += "&lang=" + LocalizationUtility.GetApplicationLanguageCode();
			}

			// The Contains check keeps prompt=login from appearing twice when the endpoint already
			// carries it.
			if (ignoreBrowserLoginCookie && !loginURL.Contains("&prompt=login"))
			{
				loginURL += "&prompt=login";
			}

			if (Manager.Session.Data.IsStubUser)
			{
				loginURL += "&stubUser=true" +
				            "&stubUserId=" + Manager.Session.Data.userId +
				            "&stubUserToken=" + Manager.Session.AuthorizationToken.AccessToken;
			}
			
			// The URL is written into the shared OAuth settings before AttemptAuthenticate is
			// called, and it stays there until the next login or sign-up launch overwrites it.
			Manager.BackendSettings.OAuthSettings.authorizationEndpoint = loginURL;
			Manager.LoginAccessController.AttemptAuthenticate();
		}

		/// <summary>
		/// Builds its URL the same way as LaunchBrowserLogin but never adds prompt=login.
		/// </summary>
		private void LaunchBrowserSignUp()
		{

			browserIsVisible = true;
			Screen.AttemptSignUp();
			
			var signupURL = Manager.BackendSettings.SignupEndPoint + 
			                "&appName=" + Manager.Settings.RalvaniaAppName +
			                "&appVersion=" + Application.version;

			if (LocalizationUtility.GetApplicationLanguageCode() != "en")
			{
				signupURL += "&lang=" + LocalizationUtility.GetApplicationLanguageCode();
			}
			
			if (Manager.Session.Data.IsStubUser)
			{
				signupURL += "&stubUser=true" +
				             "&stubUserId=" + Manager.Session.Data.userId +
				             "&stubUserToken=" + Manager.Session.AuthorizationToken.AccessToken;
			}
			
			Manager.BackendSettings.OAuthSettings.authorizationEndpoint = signupURL;
			Manager.LoginAccessController.AttemptAuthenticate();
		}

		/// <summary>
		/// Cancels the pending browser attempt, then goes back to the launch action's starting
		/// point.
		/// </summary>
		private void OnCancelLoginClick()
		{
			browserIsVisible = false;
			Manager.LoginAccessController.CancelAttempt();
			ShowOptionsOrForceLogin();
		}

		private void OnRetryLoginClick()
		{
			ShowOptionsOrForceLogin();
		}
		
		private void OnSuccessfulBrowserAuthentication(AuthorizationToken newToken)
		{
			LoginWithBrowserToken(newToken).Forget();
		}

		/// <summary>
		/// A failed exchange is logged and goes back to ShowOptionsOrForceLogin instead of showing
		/// the error view.
		/// </summary>
		private async UniTask LoginWithBrowserToken(AuthorizationToken newToken)
		{
			Debug.Log("LoginScreenViewController LoginWithBrowserToken");
			browserIsVisible = false;
			try
			{
				await Manager.LoginService.LoginWithBrowserToken(newToken);
				OnLoginSuccess();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				ShowOptionsOrForceLogin();
			}
		}

		private void OnLoginSuccess()
		{
			Complete(null);
		}

		/// <summary>
		/// Reached through OnFailedAuthentication. It cancels the attempt and shows the message on
		/// the view; the view's retry event restarts through ShowOptionsOrForceLogin.
		/// </summary>
		private void OnAuthenticationError(string message)
		{
			Debug.LogException(new Exception("OnAuthenticationError:"+message));
			Manager.LoginAccessController.CancelAttempt();
			browserIsVisible = false;
			Analytics.LogEvent("Authenticate Error",  new Dictionary<string, object>(){{"authentication_action", authenticationAction}});
			Screen.ShowError(message);
		}

		private void AddEventListeners()
		{
			Manager.LoginAccessController.OnSuccessfulAuthentication += OnSuccessfulBrowserAuthentication;
			Manager.LoginAccessController.OnFailedAuthentication += OnAuthenticationError;

			Screen.OnAttemptLoginClick += OnAttemptLoginClick;
			Screen.OnAttemptSignUpClick += OnAttemptSignUpClick;
			Screen.OnCancelLoginClick += OnCancelLoginClick;
			Screen.OnRetryLoginClick += OnRetryLoginClick;
		}
		
		/// <summary>
		/// Also runs from OnDestroy, so Manager and its controller are null-checked; the view
		/// events are always unsubscribed.
		/// </summary>
		private void RemoveEventListeners()
		{
			if (Manager != null && Manager.LoginAccessController != null)
			{
				Manager.LoginAccessController.OnSuccessfulAuthentication -= OnSuccessfulBrowserAuthentication;
				Manager.LoginAccessController.OnFailedAuthentication -= OnAuthenticationError;
			}

			Screen.OnAttemptLoginClick -= OnAttemptLoginClick;
			Screen.OnAttemptSignUpClick -= OnAttemptSignUpClick;
			Screen.OnCancelLoginClick -= OnCancelLoginClick;
			Screen.OnRetryLoginClick -= OnRetryLoginClick;
		}

		private void OnDestroy()
		{
			RemoveEventListeners();
		}
	}
}
