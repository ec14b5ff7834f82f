/*
 * Each subscription to Request instantiates a new dialog under this object, shows it, and forwards
 * its answers to the subscriber. Disposing ends the dialog's request. If the provider is still
 * active, the dialog is then hidden and destroyed after 0.5 seconds; otherwise it is destroyed at
 * once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace TellaRel.UserDialogSystem
{
    public abstract class UserDialogProvider<T> : MonoBehaviour
    {
        [SerializeField] private UserDialog<T> userDialogPrefab;

        public IObservable<T> Request(Dictionary<string, object> parameters)
        {
            return Observable.Create<T>(observer =>
            {
                var userDialog = Instantiate(userDialogPrefab, transform);
                userDialog.gameObject.SetActive(true);
                userDialog.SetVisible(true);

                var request = userDialog.DisplayRequest(parameters).Subscribe(observer);

                return Disposable.Create(() =>
                {
                    request.Dispose();

                    // The this check tests whether the Unity object still exists. StartCoroutine
                    // needs a live, active object, which is why the branch below destroys the
                    // dialog immediately instead.
                    if (this && gameObject.activeInHierarchy)
                    {
                        StartCoroutine(Hide(userDialog));
                    }
                    else if (userDialog)
                    {
                        Destroy(userDialog.gameObject);
                    }
                });
            });
        }

        private IEnumerator Hide(UserDialog<T> userDialog)
        {
            // The dialog may already be destroyed before the coroutine starts or during the wait,
            // so it is checked both before and after.
            if (!userDialog)
            {
                yield break;
            }

            userDialog.SetVisible(false);

            yield return new WaitForSeconds(.5f);

            if (userDialog)
            {
                Destroy(userDialog.gameObject);
            }
        }
    }
}
