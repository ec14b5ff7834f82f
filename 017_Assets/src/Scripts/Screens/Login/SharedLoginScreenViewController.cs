/*
 * Offers accounts from a shared keystore one at a time so the user can sign in with one of them.
 * Launch reads the list, marks an already logged-in non-stub user as used, and then either
 * completes at once or shows the first unused user. "Don't use" and a failed login both move past
 * the current user, and Continue logs in through LoginService. The screen completes with
 * CompletedBySelectingUser true after a successful login, and with false when no users are left.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using TalreLin.Analytics;
using UnityEngine;
using valrovia.ViewSystem;
using ScreenCompletion = TellaRel.ScreenCompletion;

namespace TellaRel.Login
{
	public class SharedLoginScreenLaunchData : ScreenLaunchData
	{
		private bool clearCache;

		public bool ClearCache => clearCache;
		
		public SharedLoginScreenLaunchData(bool clearCache)
		{
			this.clearCache = clearCache;
		}
	}
	
	public class SharedLoginScreenCompletion : ScreenCompletionDefault
	{
		public bool CompletedBySelectingUser;
	}
	
	public class SharedLoginScreenViewController : BaseLoginScreenViewController<SharedLoginScreenView>
	{
		private int userIndex;
		private SharedLoginUsersList sharedUsersList;
		private List<SharedLoginUser> sharedUsers;
		private SharedLoginUser selectedUser;
		/// <summary>
		/// Persists across launches of this controller; each shown user's uuid is added, and
		/// GetNextUser skips every listed id.
		/// </summary>
		private List<string> usedUpUserIDs = new List<string>();

		protected override void Launch(ScreenLaunchData screenLaunchData)
		{
			RemoveEventListeners();
			AddEventListeners();

			var launchData = (SharedLoginScreenLaunchData) screenLaunchData;
			sharedUsersList = Manager.LoginAccessController.GetUsersFromSharedKeystore(launchData.ClearCache, true, Manager.BackendSettings.BackendEnvironment.ToString());
			
			if (!Manager.LoginAccessController.CurrentUserIsStubUser && Manager.LoginAccessController.LoggedIn)
			{
				// Treat the current user as used up so we won't re-show user
				usedUpUserIDs.Add(Manager.LoginAccessController.LastLoggedInUserId);
			}

			// This compares counts, not ids. With one shared user and a logged-in non-stub user, 1
			// equals 1, so the screen completes without showing anyone.
			if (sharedUsersList == null ||
			    sharedUsersList.users == null ||
			    sharedUsersList.users.Length == usedUpUserIDs.Count)
			{
				Debug.Log("SharedLoginScreenViewController found no shared users");
				Complete(new SharedLoginScreenCompletion
				{
					CompletedBySelectingUser = false
				});
				return;
			}

			sharedUsers = new List<SharedLoginUser>(sharedUsersList.users);

			Analytics.LogEvent("Reach Shared Login");
			ShowNextUserIfAvailable();
		}

		private void OnDontUseAccountClick()
		{
			Analytics.LogEvent("Shared Authentication Skip Account");
			SkipCurrentUserAndTryNext();
		}

		private void ShowNextUserIfAvailable()
		{
			selectedUser = GetNextUser();

			if (selectedUser != null)
			{
				Screen.SetUser(selectedUser.username);
				usedUpUserIDs.Add(selectedUser.uuid);
			}
			else
			{
				Debug.Log("ShowNextUserIfAvailable no more available users to display");
				
				Analytics.LogEvent("Shared Authentication Complete Without Logging In");
				Complete(new SharedLoginScreenCompletion {CompletedBySelectingUser = false});
			}
		}

		/// <summary>
		/// Scans forward from userIndex past used ids and returns the first unused user without
		/// advancing, so userIndex stays on the shown user until a skip. Example: users A, B, C
		/// with B logged in (used {B}): A is shown. A skip moves to index 1, finds B used and
		/// returns C at index 2. Another skip reaches 3 and returns null.
		/// </summary>
		private SharedLoginUser GetNextUser()
		{
			while (userIndex < sharedUsers.Count)
			{
				if (!usedUpUserIDs.Contains(sharedUsers[userIndex].uuid))
				{
					return sharedUsers[userIndex];
				}

				userIndex++;
			}

			return null;
		}

		private void SkipCurrentUserAndTryNext()
		{
			userIndex++;
			ShowNextUserIfAvailable();
		}

		private void OnContinueClick()
		{
			Continue().Forget();
		}

		/// <summary>
		/// The buttons stay disabled while the login runs. Any exception counts as a failure and
		/// moves on to the next user instead of showing an error.
		/// </summary>
		private async UniTask Continue()
		{
			Analytics.LogEvent("Shared Authentication Continue");
			Screen.ShowSpinnerAndDisableButtons();
			try
			{
				await Manager.LoginService.LoginWithSharedLoginUser(selectedUser);
				OnLoginSuccess();
			}
			catch (Exception e)
			{
				OnLoginFailed();
			}
		}

		private void OnLoginSuccess()
		{
			Complete(new SharedLoginScreenCompletion
			{
				CompletedBySelectingUser = true
			});
		}

		private void OnLoginFailed()
		{
			SkipCurrentUserAndTryNext();
		}

		private void AddEventListeners()
		{
			Screen.OnDontUseAccountClick += OnDontUseAccountClick;
			Screen.OnContinueClick += OnContinueClick;
		}

		private void RemoveEventListeners()
		{
			Screen.OnDontUseAccountClick -= OnDontUseAccountClick;
			Screen.OnContinueClick -= OnContinueClick;
		}

		private void OnDestroy()
		{
			RemoveEventListeners();
		}
	}
}
