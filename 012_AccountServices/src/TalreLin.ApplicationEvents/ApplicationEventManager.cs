/*
 * Creates a persistent listener object at initialization that forwards Unity's pause and focus
 * callbacks to OnActive. OnActive records when the app first became inactive. On the next active
 * event, it passes the elapsed real time to each registered IApplicationResumeHandler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace TalreLin.ApplicationEvents
{
    // Tells the handlers how long the application was away (paused or out of focus) when it comes back.
    public class ApplicationEventManager : IApplicationEventManager, IInitializable, IDisposable
    {
        /// <summary>
        /// Kept without duplicates: injected handlers are deduplicated, and Add skips a handler
        /// already present. Handlers that do not implement IApplicationResumeHandler are kept but
        /// never called.
        /// </summary>
        private readonly List<IApplicationEventHandler> handlers;

        private GameObject listener;
        /// <summary>
        /// Null while active. Example: focus is lost at 100 s and a pause at 101 s keeps 100; focus
        /// back at 160 s reports 60 s and clears it, so the unpause that follows finds null and
        /// notifies nobody.
        /// </summary>
        private float? inactiveSince;

        public ApplicationEventManager(IEnumerable<IApplicationEventHandler> handlers)
        {
            this.handlers = (handlers ?? Enumerable.Empty<IApplicationEventHandler>()).Distinct().ToList();
        }

        public void Initialize()
        {
            listener = new GameObject(nameof(ApplicationEventManager));
            UnityEngine.Object.DontDestroyOnLoad(listener);
            listener.AddComponent<ApplicationEventListener>().manager = this;
        }

        public void Dispose()
        {
            if (listener != null)
                UnityEngine.Object.Destroy(listener);
        }

        public void Add(IApplicationEventHandler handler)
        {
            if (!handlers.Contains(handler))
                handlers.Add(handler);
        }

        public void Remove(IApplicationEventHandler handler)
        {
            handlers.Remove(handler);
        }

        private void OnActive(bool active)
        {
            if (!active)
            {
                inactiveSince = inactiveSince ?? Time.realtimeSinceStartup;
                return;
            }

            if (inactiveSince == null)
                return;

            var inactivity = TimeSpan.FromSeconds(Time.realtimeSinceStartup - inactiveSince.Value);
            inactiveSince = null;

            // Loops over a snapshot, so handlers can add or remove handlers in their callback; an
            // exception from one handler is logged and the rest still run.
            foreach (var handler in handlers.OfType<IApplicationResumeHandler>().ToList())
            {
                try
                {
                    handler.OnApplicationResume(inactivity);
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                }
            }
        }

        private class ApplicationEventListener : MonoBehaviour
        {
            internal ApplicationEventManager manager;

            private void OnApplicationPause(bool paused)
            {
                manager?.OnActive(!paused);
            }

            private void OnApplicationFocus(bool focused)
            {
                manager?.OnActive(focused);
            }
        }
    }
}
