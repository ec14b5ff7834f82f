namespace Ralvania.Synchronization
{
    public enum SynchronizationState
    {
        AwaitingSynchronization,
        Synchronizing,
        Synchronized,
        RemotelyOutOfDate,
        RestoringNewest,
        SuccessButSkipped
    }
}
