/*
 * Synchronizes one profile by reading it from the profile service and copying only the remote
 * nickname onto the local profile; nothing local is sent back.
 */
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using Ralvania.Profiles.Service;
using Ralvania.Synchronization;

namespace Ralvania.Profiles.Synchronization.Service
{
    // Takes a profile's nickname from the profile service
    public class ProfileServiceSynchronizer : SynchronizerBase, ISynchronizer<IProfile>
    {
        private readonly IProfileService service;

        public ProfileServiceSynchronizer(IProfile profile, IProfileService service, IEnumerable<ISynchronizationTrigger> triggers, DebugSettings debugSettings = null)
            : base(triggers, debugSettings)
        {
            Entity = profile;
            this.service = service;
        }

        public IProfile Entity { get; }

        protected override async UniTask<SynchronizationState> DoSynchronize(CancellationToken cancellationToken)
        {
            var remote = await service.Get(Entity.Id, cancellationToken);
            // A missing remote profile or an equal nickname counts as synchronized with no change;
            // errors from the service call are not caught here.
            if (remote == null || remote.Nickname == Entity.Nickname)
            {
                return SynchronizationState.Synchronized;
            }

            Log($"nickname {Entity.Nickname} -> {remote.Nickname}");
            Entity.Nickname = remote.Nickname;
            return SynchronizationState.Synchronized;
        }
    }
}
