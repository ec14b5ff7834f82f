/*
 * Disposing removes the observer from the shared list it was given by reference; List.Remove drops
 * only its first occurrence and ignores an absent one.
 */
using System;
using System.Collections.Generic;

namespace Ralvania.Synchronization
{
    public class Unsubscriber<T> : IDisposable
    {
        private readonly List<IObserver<T>> observers;
        private readonly IObserver<T> observer;

        public Unsubscriber(List<IObserver<T>> observers, IObserver<T> observer)
        {
            this.observers = observers;
            this.observer = observer;
        }

        public void Dispose()
        {
            observers.Remove(observer);
        }
    }
}
