#nullable enable
using System;
using System.Collections;
using UniRx;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.UserDialog
{
    /// <summary>
    /// Base MonoBehaviour that creates one dialog of type T for each request. It registers itself
    /// with the manager in Start and unregisters in OnDestroy. Each subscription instantiates the
    /// prefab under this transform through Zenject, shows it, and forwards the dialog's answer.
    /// When the dialog completes or errors, or when the subscriber unsubscribes, the dialog is
    /// hidden and destroyed after a half-second wait.
    /// </summary>
    public abstract class UserDialogProvider<T> : MonoBehaviour, IUserDialogProvider<T>
    {
        private readonly CompositeDisposable requests = new CompositeDisposable();

        [Inject] private   IInstantiator    injector;
        [Inject] private   IUserDialogManager  manager;

        [SerializeField] private UserDialog userDialogPrefab;

        protected bool cancellable;

        public Type RequestType => typeof(T);

        protected virtual void Start()
        {
            this.manager.AddProvider(this);
        }

        protected virtual void OnDestroy()
        {
            this.manager?.RemoveProvider(this);
            this.requests.Dispose();
        }

        public virtual IObservable<T> Request(string title, string message, string ok, string cancel, params object[] args)
        {
            return Observable.Create<T>(o => {
                // If the prefab's UserDialog is not a UserDialog<T>, the as cast gives null and
                // the subscriber receives an InvalidOperationException.
                var userDialog = injector.InstantiatePrefabForComponent<UserDialog>(userDialogPrefab, transform) as UserDialog<T>;
                if(!userDialog) {
                    o.OnError(new InvalidOperationException("The prefab " + userDialogPrefab.name + " is not of the adequate type " + typeof(UserDialog<T>).Name));
                    return Disposable.Empty;
                }

                userDialog.SetVisible(true);

                // DoOnTerminate starts the destroy coroutine on completion or error. The
                // disposable returned below starts it on unsubscribe.
                var request = userDialog.DisplayRequest(title, message, ok, cancel, args).DoOnTerminate(() => StartCoroutine(this.Destroy(userDialog))).Subscribe(o);

                this.requests.Add(request);

                return Disposable.Create(() => {
                    // StartCoroutine cannot run on a destroyed or inactive GameObject, so the
                    // coroutine is started only when the provider's object is alive and active.
                    if(this.gameObject && this.gameObject.activeInHierarchy)
                        StartCoroutine(this.Destroy(userDialog));

                    this.requests.Remove(request);
                });
            });
        }

        private IEnumerator Destroy(UserDialog dialog)
        {
            dialog.SetVisible(false);

            // The dialog stays in the scene, hidden, for half a second before it is destroyed.
            yield return new WaitForSeconds(.5f);

            Destroy(dialog.gameObject);
        }
    }
}
