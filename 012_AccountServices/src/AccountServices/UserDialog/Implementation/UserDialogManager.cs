/*
 * Routes dialog requests by their result type to the provider registered for that type, with at
 * most one provider per type. Providers injected as a list are registered on Initialize, and
 * providers can also add or remove themselves. Each request is a cold observable. On subscription
 * it subscribes the provider's observable and tracks that subscription in a CompositeDisposable,
 * so DestroyAllRequests or Dispose can end every open dialog. Unsubscribing removes the
 * subscription from the composite.
 */
#nullable enable
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.UserDialog
{
    public class UserDialogManager : MonoBehaviour, IUserDialogManager, IInitializable, IDisposable
    {
        private readonly Dictionary<Type, IUserDialogProvider> providerMap = new Dictionary<Type, IUserDialogProvider>();
        private readonly CompositeDisposable                   requests = new CompositeDisposable();

        [Inject] private List<IUserDialogProvider> providers;

        public Transform Container => transform;

        public IObservable<T> Request<T>(string title, string message, string ok, string cancel, params object[] args)
        {
            // The check runs when Request is called, not on subscription. A provider registered
            // later does not rescue an observable that was already returned with an error.
            if(!this.providerMap.ContainsKey(typeof(T)))
                return Observable.Throw<T>(new ArgumentException("Impossible to create a user dialog request for type " + typeof(T).Name));

            return Observable.Create<T>(o => {
                // The as cast gives null if the provider stored for typeof(T) does not implement
                // IUserDialogProvider<T>.
                var provider = this.providerMap[typeof(T)] as IUserDialogProvider<T>;

                var request = provider.Request(title, message, ok, cancel, args).Subscribe(o);

                requests.Add(request);

                // CompositeDisposable.Remove also disposes the removed subscription, which ends
                // the provider's dialog.
                return Disposable.Create(() => requests.Remove(request));
            });
        }

        public void DestroyAllRequests()
        {
            // Clear disposes every tracked request but leaves the composite usable, unlike
            // Dispose.
            requests.Clear();
        }

        public void AddProvider(IUserDialogProvider provider)
        {
            // A second provider for the same type throws instead of replacing the first.
            if(this.providerMap.ContainsKey(provider.RequestType))
                throw new ArgumentException("The user dialog request type " + provider.RequestType.Name + " has already a provider");

            this.providerMap[provider.RequestType] = provider;
        }

        public void RemoveProvider(IUserDialogProvider provider)
        {
            if(!this.providerMap.ContainsKey(provider.RequestType))
                throw new ArgumentException("The user dialog request type " + provider.RequestType.Name + " does not have a provider to remove");

            this.providerMap.Remove(provider.RequestType);
        }

        public bool HasProvider(IUserDialogProvider provider)
        {
            return this.providerMap.ContainsKey(provider.RequestType);
        }

        #region IInitializable Implementation

        public void Initialize()
        {
            foreach(var provider in this.providers) {
                this.AddProvider(provider);
            }
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            this.requests.Dispose();
        }

        #endregion

        public int RequestCount => this.requests.Count;
    }
}
