/*
 * Issues typed dialog requests as observables, keeps registered dialog providers, counts and
 * clears requests, and takes part in the Zenject initialize and dispose lifecycles.
 */
using System;
using Zenject;

namespace TalreLin.AccountServices.UserDialog
{
    public interface IUserDialogManager : IInitializable, IDisposable
    {
        IObservable<T> Request<T>(string title, string message, string ok, string cancel, params object[] args);

        void DestroyAllRequests();

        int RequestCount { get; }

        void AddProvider(IUserDialogProvider provider);
        void RemoveProvider(IUserDialogProvider provider);
        bool HasProvider(IUserDialogProvider provider);
    }
}
