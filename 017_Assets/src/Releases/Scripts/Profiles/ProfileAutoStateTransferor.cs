using System.Linq;
using Ralvania.Profiles;
using Ralvania.Profiles.Synchronization.State;
using Ralvania.Synchronization;
using UnityEngine;

namespace TellaRel.Runtime.Profiles
{
    public class ProfileAutoStateTransferor
    {
        private readonly IFactory<IProfile, IProfileStateManager> profileStateManagerFactory;

        public ProfileAutoStateTransferor(IFactory<IProfile, IProfileStateManager> profileStateManagerFactory)
        {
            this.profileStateManagerFactory = profileStateManagerFactory;
        }

        //Because login happens in parallel to profile creation and launching, they might be done before the login is finished, so this must be called when logging in
        public void TryAutoStateTransfer(IProfile profile)
        {
            Debug.Log($"TryAutoStateTransfer: {profile.Id}");

            // These two ids are never transfer destinations. Returning here also leaves both
            // source states uncleared.
            if(profile.Id == "default_k_family_user" || profile.Id == "auto")
            {
                return;
            }

            //We can't rely on this being loaded before ProfileManager, so create a new temporary one
            IProfileStateManager stateManager_Default = profileStateManagerFactory.Create(new Profile("default_k_family_user", string.Empty));
            IProfileStateManager stateManager_PreviousFirstTime = profileStateManagerFactory.Create(new Profile());
            IProfileStateManager stateManager_New = profileStateManagerFactory.Create(profile);

            ICommit commit_Default = stateManager_Default.GetState();
            ICommit commit_PreviousFirstTime = stateManager_PreviousFirstTime.GetState();
            // The previous first-time state takes precedence over the default one. With neither
            // present, nothing is copied.
            ICommit commit_Source = commit_PreviousFirstTime ?? commit_Default;

            ICommit commit_Destination = stateManager_New.GetState();
            // Copy only when the destination has no state, or when its CompareTo against the
            // source returns exactly 1.
            if(commit_Source != null && (commit_Destination == null || commit_Destination.CompareTo(commit_Source) == 1))
            {
                stateManager_New.SetState(commit_Source);
                Debug.Log($"Progression from auto/default profile transferred to profile {profile}");
            }

            // Sources are cleared whether or not they were copied, so each source state is handed
            // to one profile only.
            if(commit_PreviousFirstTime != null)
            {
                stateManager_PreviousFirstTime.SetState(null);
            }

            if(commit_Default != null)
            {
                stateManager_Default.SetState(null);
            }
        }
    }
}
