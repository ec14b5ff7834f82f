namespace Ralvania.Synchronization
{
    public enum SynchronizationState
    {
        /// <summary>Not synchronized yet, or the last synchronization failed: local changes may not be remote.</summary>
        AwaitingSynchronization,
        Synchronizing,
        Synchronized,
        /// <summary>The remote version is newer and could not be restored (a conflict, see the synchronizer's fault).</summary>
        RemotelyOutOfDate,
        /// <summary>The remote version is newer and is being, or was, restored locally.</summary>
        RestoringNewest,
        /// <summary>A composite synchronized, skipping its entity's local version for a newer remote one.</summary>
        SuccessButSkipped
    }
}
