/*
 * Asset-configured installer that plugs the demo into the profile system, supplying a state
 * manager factory tied to the game manager singleton. It also registers two storage sync triggers:
 * one fired on profile state changes and one on resume.
 */
using System.Collections.Generic;
using Ralvania.Profiles;
using Ralvania.Profiles.Synchronization.State;
using Ralvania.Synchronization;
using TellaRel.Profiles;
using UnityEngine;

namespace TellaRel.Demo
{
    [CreateAssetMenu(fileName = "DemoProfileSystemInstaller", menuName = "Ralvania/DemoProfileSystemInstaller")]
    public class DemoProfileSystemInstaller : ProfileSystemInstaller
    {
        [SerializeField] private ProfileSyncStorageOnResume.Settings syncStorageOnResumeTriggerSettings;
        
        /// <summary>
        /// Resolved on each access, so the singleton must exist when the factory is built.
        /// </summary>
        private DemoGameManager GameManager => DemoGameManager.Instance;

        protected override IFactory<IProfile, IProfileStateManager> ResolveProfileStateManagerFactory()
        {
            return new DemoProfileStateManager.Factory(ResolveProfileSessionManager(), GameManager);
        }

        protected override IEnumerable<ISynchronizationTrigger> ResolveProfileStateSynchronizerTriggers()
        {
            return new List<ISynchronizationTrigger>()
            {
                new ProfileSyncStorageOnStateChanged(ResolveProfileSessionManager()),
                new ProfileSyncStorageOnResume(manager.Spinner, ResolveProfileSessionManager(), syncStorageOnResumeTriggerSettings)
            };
        }
    }
}
