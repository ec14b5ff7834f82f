/*
 * Request is deferred, so the provider is looked up on each subscription rather than when Request
 * is called, and inactive children count. If no UserDialogProvider<T> exists under this object,
 * the observable fails with an ArgumentException that names T.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace TellaRel.UserDialogSystem
{
    // Hands each request to the provider of its result type among its children.
    public class UserDialogManager : MonoBehaviour, IUserDialogManager
    {
        public IObservable<T> Request<T>(Dictionary<string, object> parameters)
        {
            return Observable.Defer(() =>
            {
                var provider = GetComponentInChildren<UserDialogProvider<T>>(true);

                if (provider == null)
                {
                    return Observable.Throw<T>(new ArgumentException("Impossible to create a user dialog request for type " + typeof(T).Name));
                }

                return provider.Request(parameters);
            });
        }
    }
}
