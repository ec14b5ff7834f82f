/*
 * Concrete subclasses supply the local commit and apply a restored one, while DoSynchronize wraps
 * one comparison pass, SynchronizeWithRemote, in a retry loop. Each failure kind is retried at
 * most once per synchronization: a 401 after refreshing the token, a 429 or 5xx after a pause, and
 * a 409 or 412 immediately. A second failure of the same kind reaches SynchronizerBase as the
 * run's fault. Freshness is decided first by comparing the remote MD5 with a hash of the local
 * data, and only then by ICommit.CompareTo.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using Ralvania.CloudStorage;
using Ralvania.CloudStorage.Models;
using Ralvania.CloudStorage.Utilities;
using UnityEngine;

namespace Ralvania.Synchronization
{
    /// <summary>
    /// Synchronizes a local commit with the blob at a resource path: pushes the newer local one, restores the newer
    /// remote one (RestoringNewest), skips when both hold the same data. A remote one that can't be restored now is a
    /// conflict: the fault holds the cause and the state is RemotelyOutOfDate.
    /// </summary>
    public abstract class CloudStorageSynchronizer : SynchronizerBase
    {
        [Serializable]
        public class Settings
        {
            /// <summary>
            /// Pause durations are in milliseconds, as passed to UniTask.Delay.
            /// </summary>
            public int tooManyRequestsPauseDuration = 5000;
            public int backendIssuePauseDuration = 15000;
            public bool debug;
            public Color debugColor = Color.white;
        }

        private readonly ICloudStorageService cloudStorageService;
        private readonly string resourcePath;
        private readonly Settings settings;
        /// <summary>
        /// Set after the first refresh and kept for the instance's lifetime, so later
        /// synchronizations refresh again only on a 401.
        /// </summary>
        private bool tokenRefreshed;
        /// <summary>
        /// Marks a failure thrown by SetLocalCommit, as opposed to a network failure, so
        /// GetFaultState can tell a conflict apart.
        /// </summary>
        private bool restoreFailed;

        protected CloudStorageSynchronizer(ICloudStorageService cloudStorageService, string resourcePath, IEnumerable<ISynchronizationTrigger> triggers, Settings settings)
            : base(triggers, new DebugSettings { enabled = settings != null && settings.debug })
        {
            this.cloudStorageService = cloudStorageService;
            this.resourcePath = resourcePath;
            // Null settings fall back to defaults; the base's debug flag was already computed as
            // off.
            this.settings = settings ?? new Settings();
        }

        protected abstract ICommit GetLocalCommit();

        /// <summary>Restores the remote commit locally; throws when it can't now (e.g. during a play session).</summary>
        protected abstract void SetLocalCommit(ICommit commit);

        protected override async UniTask<SynchronizationState> DoSynchronize(CancellationToken cancellationToken)
        {
            // Cleared at each run, so a conflict from an earlier run doesn't colour the fault
            // state of this one.
            restoreFailed = false;
            var refreshable = cloudStorageService as ICloudStorageServiceWithRefreshableToken;
            if (refreshable != null && !tokenRefreshed)
            {
                await refreshable.RefreshToken(cancellationToken);
                tokenRefreshed = true;
            }

            // One flag per failure kind. E.g. two 429s in a row: the first pauses 5000 ms by
            // default and retries, the second escapes the loop.
            bool reauthenticated = false, pausedForRequests = false, pausedForBackend = false, retriedRace = false;
            while (true)
            {
                // An exception matched by no filter below, or a matched kind seen a second time,
                // leaves the loop and fails the synchronization.
                try
                {
                    return await SynchronizeWithRemote(cancellationToken);
                }
                catch (CloudStorageException exception) when (exception.StatusCode == 401 && refreshable != null && !reauthenticated)
                {
                    reauthenticated = true;
                    await refreshable.RefreshToken(cancellationToken);
                }
                catch (CloudStorageException exception) when (exception.StatusCode == 429 && !pausedForRequests)
                {
                    pausedForRequests = true;
                    Log($"too many requests, pausing {settings.tooManyRequestsPauseDuration} ms");
                    // The second argument ignores the time scale, so the pause runs on real time
                    // even when the game is paused; cancellation ends it with an
                    // OperationCanceledException.
                    await UniTask.Delay(settings.tooManyRequestsPauseDuration, true, cancellationToken: cancellationToken);
                }
                catch (CloudStorageException exception) when (exception.StatusCode >= 500 && !pausedForBackend)
                {
                    pausedForBackend = true;
                    Log($"backend issue {exception.StatusCode}, pausing {settings.backendIssuePauseDuration} ms");
                    await UniTask.Delay(settings.backendIssuePauseDuration, true, cancellationToken: cancellationToken);
                }
                catch (CloudStorageException exception) when ((exception.StatusCode == 409 || exception.StatusCode == 412) && !retriedRace)
                {
                    // The blob changed between reading its metadata and writing it: compare again.
                    retriedRace = true;
                }
            }
        }

        private async UniTask<SynchronizationState> SynchronizeWithRemote(CancellationToken cancellationToken)
        {
            // The local commit is read before the remote metadata is fetched.
            var local = GetLocalCommit();
            var remote = await GetRemoteMetadata(cancellationToken);

            if (remote == null)
            {
                // Neither side has a version, so there is nothing to transfer.
                if (local == null)
                {
                    return SynchronizationState.Synchronized;
                }

                Log("no remote version, pushing");
                await cloudStorageService.Create(new CreateRequest { Data = local.Data, Metadata = local.Metadata }, resourcePath, null, cancellationToken);
                return SynchronizationState.Synchronized;
            }

            // Matching the local data's MD5 against the remote hash means identical content,
            // whatever the metadata says.
            if (local != null && Md5Utility.ComputeHash(local.Data) == remote.Md5Hash)
            {
                Log("same version, skipping");
                return SynchronizationState.Synchronized;
            }

            // A positive CompareTo means the remote is newer, and the remote commit is built from
            // metadata only, with no data. With the plain Commit, comparing with any non-null
            // commit gives 0, so the local version gets pushed unless there is no local commit.
            if (local == null || local.CompareTo(new Commit(null, remote.Metadata)) > 0)
            {
                Log("remote version is newer, restoring it");
                // Published before the download so that observers see the restore in progress.
                SetState(SynchronizationState.RestoringNewest);
                var read = await cloudStorageService.Read(resourcePath, null, cancellationToken);
                try
                {
                    SetLocalCommit(new Commit(read.Data, read.Metadata));
                }
                catch (Exception)
                {
                    // Only a failure to apply the commit sets the flag. A failed Read doesn't, and
                    // it ends in the base fault state.
                    restoreFailed = true;
                    throw;
                }

                // SynchronizerBase publishes this result as Synchronized but returns it to the
                // caller, which is how CompositeSynchronizer detects a restore.
                return SynchronizationState.RestoringNewest;
            }

            Log("local version is newer, pushing");
            // The remote hash read earlier is sent with the update, tying the write to that remote
            // version.
            await cloudStorageService.Update(new UpdateRequest { Data = local.Data, Metadata = local.Metadata, Md5Hash = remote.Md5Hash }, resourcePath, null, cancellationToken);
            return SynchronizationState.Synchronized;
        }

        private async UniTask<MetadataResult> GetRemoteMetadata(CancellationToken cancellationToken)
        {
            try
            {
                return await cloudStorageService.GetMetadata(resourcePath, null, cancellationToken);
            }
            catch (CloudStorageException exception) when (exception.StatusCode == 404)
            {
                return null;
            }
        }

        protected override SynchronizationState GetFaultState(Exception exception)
        {
            return restoreFailed ? SynchronizationState.RemotelyOutOfDate : base.GetFaultState(exception);
        }

        protected override void Log(string message)
        {
            if (settings != null && settings.debug)
            {
                // Uses Unity rich-text colour tags to prefix the subclass name in the configured
                // colour.
                Debug.Log($"<color=#{ColorUtility.ToHtmlStringRGB(settings.debugColor)}>{GetType().Name}</color> {resourcePath}: {message}");
            }
        }
    }
}
