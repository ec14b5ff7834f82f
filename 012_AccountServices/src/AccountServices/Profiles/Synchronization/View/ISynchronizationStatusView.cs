/*
 * Declares a view that holds a SynchronizationState through a settable property.
 */
using Ralvania.Synchronization;
using valrovia.ViewSystem;

namespace TalreLin.AccountServices.Profiles.Synchronization.View
{
    public interface ISynchronizationStatusView : IView
    {
        SynchronizationState State { get; set; }
    }
}
