/*
 * Builds a SyncProfileManager from stub services so the profile screen can run without a backend,
 * and assigns it in Awake to the GameProfileManagementViewController on the same object. The stub
 * profile service receives the inspector-listed profiles whose enabled flag is set. With
 * testPersistence on, previously stored profiles are read from a named DataPersistence store,
 * which can be wiped first, and a ProfileManagerStorer is initialized on that store.
 */
using System.Collections.Generic;
using UnityEngine;
using Ralvania.Profiles.Service;
using TellaRel.Profiles.View;
using System;
using System.Linq;
using Ralvania.Profiles.Synchronization;
using Ralvania.Profiles.Synchronization.State;
using Ralvania.Profiles.Storage;
using VALROVIA.Persistence;
using Ralvania.Profiles;

namespace TellaRel.Profiles.Test
{
    /// <summary>
    /// Guarantees the controller that Awake looks up with GetComponent is present.
    /// </summary>
    [RequireComponent(typeof(GameProfileManagementViewController))]
    public class ProfileManagementTestInstaller : MonoBehaviour
    {

        /// <summary>
        /// Inspector entry; clearing enabled leaves the profile out of the stub service without
        /// removing it from the list.
        /// </summary>
        [Serializable]
        public class ProfileStub
        {
            public Profile profile;
            public bool enabled = true;
        }

        [SerializeField]
        bool testPersistence;
        [SerializeField]
        bool clearPersistence;
        /// <summary>
        /// Read only when testPersistence is set; deletes every key in the test store before
        /// loading.
        /// </summary>
        [SerializeField]
        List<ProfileStub> profiles;

        void Awake()
        {
            var vc = GetComponent<GameProfileManagementViewController>();

            ISyncProfileManager profileManager = null;

            if (testPersistence)
            {
                var persistence = new DataPersistence("GameProfileManagementTest");
                if (clearPersistence)
                {
                    persistence.DeleteAll();
                }

                // Parses the stored state with JsonUtility under the storer's key; when that key
                // is absent, the manager starts empty.
                var storedProfiles = persistence.HasKey(Ralvania.Profiles.ProfileManagerStorer.storageKey)
                    ? JsonUtility.FromJson<ProfileManagerState>(
                        persistence.GetString(Ralvania.Profiles.ProfileManagerStorer.storageKey)).profiles
                    : Enumerable.Empty<Profile>();

                var manager = new ProfileManager(storedProfiles);
                profileManager = new SyncProfileManager(
                    profileStateManagerFactory: null,
                    manager,
                    new ProfileServiceStub(profiles.Where((ProfileStub p) => p.enabled).Select(p => p.profile), 0.1f),
                    new ProfileSynchronizerManager(new ProfileSynchronizerFactoryStub()));

                // Receives the sync manager for both of its manager arguments and is initialized
                // right away.
                var storer = new ProfileManagerStorer("Profiles", profileManager, profileManager, persistence);
                storer.Initialize();
            }
            else
            {
                profileManager = new SyncProfileManager(
                    profileStateManagerFactory: null,
                    new ProfileManager(6),
                    new ProfileServiceStub(profiles.Where((ProfileStub p) => p.enabled).Select(p => p.profile), 0.1f),
                    new ProfileSynchronizerManager(new ProfileSynchronizerFactoryStub()));

            }
            // Assigned in Awake, so it is in place before the controller's Start can run Refresh.
            vc.Manager = profileManager;
        }
    }
}
