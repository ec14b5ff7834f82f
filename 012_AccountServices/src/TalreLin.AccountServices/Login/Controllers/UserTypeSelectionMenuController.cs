/*
 * Lets the user choose a user type after an app version check. Flow refreshes the minimal required
 * version first. If the app is outdated, selection clicks only open the outdated-app dialog.
 * Otherwise a click shows loading, stores the type, and sets complete. Flow then awaits the
 * screen's Play and returns the stored type. Refresh clears loading so the screen can be reused
 * after a failed login.
 */
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.AppVersion;
using TalreLin.AccountServices.Login.Views;
using TalreLin.AccountServices.StatusMenu.Controllers;
using TalreLin.Analytics;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using System.Threading;
using System;

namespace TalreLin.AccountServices.Login.Controllers
{
	public class UserTypeSelectionMenuController : ScreenController<UserTypeSelectionMenuView>
	{
		[Inject] private IUserTypeManager userTypeManager;
        [Inject] private AppVersionManager appVersionManager;
        [Inject] private IAnalytics analytics;

		[SerializeField] private OutdatedAppDialogController outdatedAppDialogController;

		public async UniTask<UserType> Flow(CancellationToken cancellationToken = default)
		{
			// Must finish before the click handler is chosen, so that IsOutdated reflects the
			// latest minimum.
			await appVersionManager.RefreshMinimalVersionAsync();
			
			if (appVersionManager.IsOutdated)
			{
				OnOutdatedApp();
			}
			else
			{
				Screen.OnUserTypeSelection += OnUserTypeSelection;
			}
			
			await Play(cancellationToken);

			return userTypeManager.UserType;
		}

		/// <summary>
		/// Removes both possible handlers. Removing a handler that was never added has no effect.
		/// </summary>
		private void OnDestroy()
		{
			Screen.OnUserTypeSelection -= OnUserTypeSelection;
			Screen.OnUserTypeSelection -= OnOutdatedAppControlAttempt;
		}

		private void OnOutdatedAppControlAttempt(UserType obj)
		{
			outdatedAppDialogController.DisplayDialog();
		}

		/// <summary>
		/// Shows loading until the login flow calls Refresh or hides the screen. Setting complete
		/// lets Play finish.
		/// </summary>
		private void OnUserTypeSelection(UserType userType)
		{
			Screen.ToggleLoading(true);

			userTypeManager.UserType = userType;
			complete = true;
		}

		public void Refresh()
		{
			Screen.ToggleLoading(false);
		}

		public void SetVisible(bool visible)
		{
			screen.SetVisible(visible);
		}
		
		/// <summary>
		/// Logs both versions, records an analytics event, and routes clicks to the outdated
		/// dialog. None of these clicks sets complete.
		/// </summary>
		private void OnOutdatedApp()
		{
			Debug.Log($"App is outdated. Current version: {appVersionManager.CurrentVersion.Value}. Minimal version required: {appVersionManager.MinimalVersion.Value}");
            analytics.LogEvent("Use Outdated App", new Dictionary<string, object>
			{
				{ "current_app_version", appVersionManager.CurrentVersion.Value },
				{ "minimal_app_version", appVersionManager.MinimalVersion.Value },
			});
			Screen.OnUserTypeSelection += OnOutdatedAppControlAttempt;
		}
	}
}
