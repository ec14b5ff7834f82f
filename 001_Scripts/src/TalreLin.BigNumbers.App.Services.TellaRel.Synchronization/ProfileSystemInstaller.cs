/*
 * Connects BigNumbers profile state to the TellaRel profile system. It builds ProfileStateManager
 * instances through a factory given the session manager, the storage proxy and a new JSON
 * serializer. It also registers two storage sync triggers, one fired on profile state changes and
 * one on resume.
 */
using System.Collections.Generic;
using TalreLin.AccountServices.Storage;
using TalreLin.BigNumbers.App.Synchronization;
using TellaRel.Profiles;
using Ralvania.Profiles;
using Ralvania.Profiles.Synchronization.State;
using Ralvania.Synchronization;
using UnityEngine;
using VALROVIA.Persistence;

namespace TalreLin.BigNumbers.App.Services.TellaRel.Synchronization
{
	[CreateAssetMenu(fileName = "ProfileSystemInstaller",
		menuName = "Ralvania/MultProfileSystemInstaller")]
	public class ProfileSystemInstaller : global::TellaRel.Profiles.ProfileSystemInstaller
	{
		/// <summary>
		/// These settings go to the on-resume trigger, which also takes the spinner from the base
		/// installer's manager.
		/// </summary>
		[SerializeField] private ProfileSyncStorageOnResume.Settings syncStorageOnResumeTriggerSettings;
		[SerializeField] private DataStorageManagerScriptableProxy dataStorageManagerScriptableProxy;

		protected override IFactory<IProfile, IProfileStateManager> ResolveProfileStateManagerFactory()
		{
			return new ProfileStateManager.Factory(ResolveProfileSessionManager(), dataStorageManagerScriptableProxy,
				new JsonSerializor());
		}

		protected override IEnumerable<ISynchronizationTrigger> ResolveProfileStateSynchronizerTriggers()
		{
			return new List<ISynchronizationTrigger>
			{
				new ProfileSyncStorageOnStateChanged(ResolveProfileSessionManager()),
				new ProfileSyncStorageOnResume(manager.Spinner, ResolveProfileSessionManager(),
					syncStorageOnResumeTriggerSettings),
			};
		}
	}
}
