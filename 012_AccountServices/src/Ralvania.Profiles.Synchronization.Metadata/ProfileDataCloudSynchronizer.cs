/*
 * Maps a profile's metadata to and from a cloud-storage commit: the outgoing commit carries a JSON
 * Profile with id, nickname and metadata, and an incoming one replaces the local metadata with the
 * remote entries.
 */
using System.Collections.Generic;
using System.Linq;
using Ralvania.CloudStorage;
using Ralvania.CloudStorage.Utilities;
using Ralvania.Synchronization;
using UnityEngine;

namespace Ralvania.Profiles.Synchronization.Metadata
{
    // Synchronizes a profile's metadata with its blob in the cloud storage; a profile with no metadata yet takes the cloud's
    public class ProfileDataCloudSynchronizer : CloudStorageSynchronizer, ISynchronizer<IProfile>
    {
        public ProfileDataCloudSynchronizer(IProfile profile, ICloudStorageService cloudStorageService, string resourcePath, IEnumerable<ISynchronizationTrigger> triggers, Settings settings)
            : base(cloudStorageService, resourcePath, triggers, settings)
        {
            Entity = profile;
        }

        public IProfile Entity { get; }

        protected override ICommit GetLocalCommit()
        {
            if (Entity.Metadata.Count == 0)
            {
                return null;
            }

            var profile = new Profile(Entity.Id, Entity.Nickname);
            foreach (var entry in Entity.Metadata)
            {
                profile.Metadata[entry.Key] = entry.Value;
            }

            // The commit's second argument is a separate copy of the metadata, so later edits to
            // the profile do not change it.
            return new Commit(EncodingUtility.GetBytes(JsonUtility.ToJson(profile)), new Dictionary<string, string>(Entity.Metadata));
        }

        protected override void SetLocalCommit(ICommit commit)
        {
            // Only the metadata of the decoded profile is applied; its id and nickname are
            // ignored.
            var remote = JsonUtility.FromJson<Profile>(EncodingUtility.GetString(commit.Data));
            // Keys missing remotely are removed first, from a list taken beforehand so the
            // dictionary is not changed while enumerated; e.g. local {a:1, b:2} and remote {b:3,
            // c:4} end as {b:3, c:4}.
            foreach (var key in Entity.Metadata.Keys.Except(remote.Metadata.Keys).ToList())
            {
                Entity.Metadata.Remove(key);
            }

            foreach (var entry in remote.Metadata)
            {
                Entity.Metadata[entry.Key] = entry.Value;
            }
        }
    }
}
