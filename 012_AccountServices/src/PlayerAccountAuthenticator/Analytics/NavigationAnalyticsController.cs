/*
 * Logs a Navigate Menu event when a configured button or event trigger is clicked. Start attaches
 * a PointerClick entry to each EventTrigger and an onClick listener to each Button. Each callback
 * captures its own element and logs the component's GameObject name, the element's configured name
 * and the serialized scene name. OnDestroy clears those hooks again.
 */
using System;
using System.Collections.Generic;
using TalreLin.Analytics;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.AccountServices.Analytics
{
    public class NavigationAnalyticsController : MonoBehaviour
    {
        /// <summary>
        /// Inspector entry that pairs a clicked component with a configured name, which is sent as
        /// element_group_name.
        /// </summary>
        [Serializable]
        private class NavigationElement<T> where T: Component
        {
            public string name;
            public string groupName;
            public T component;
        }

#pragma warning disable 0649
        [Inject] private IAnalytics analytics;
        [SerializeField] private List<NavigationElement<EventTrigger>> eventTriggers = new List<NavigationElement<EventTrigger>>();
        [SerializeField] private List<NavigationElement<Button>> buttons = new List<NavigationElement<Button>>();
        [SerializeField] private string sceneName;
#pragma warning restore 0649

        private void Start()
        {
            foreach (var nev in eventTriggers)
            {
                var entry = new EventTrigger.Entry()
                {
                    eventID = EventTriggerType.PointerClick
                };
                
                entry.callback.AddListener(data =>
                {
                    // Since C# 5, each foreach iteration has its own variable, so each closure
                    // logs its own element rather than the last one.
                    LogNavigationAnalyticEvent(nev);
                });
                
                nev.component.triggers.Add(entry);
            }

            foreach (var nb in buttons)
            {
                nb.component.onClick.AddListener(() =>
                {
                    LogNavigationAnalyticEvent(nb);
                });
            }
        }

        private void LogNavigationAnalyticEvent<T>(NavigationElement<T> element) where T: Component
        {
            // element_name is taken from the component's GameObject, while element_group_name
            // comes from the entry's name field.
            analytics.LogEvent("Navigate Menu", new Dictionary<string, object>
            {
                { "element_name", element.component.gameObject.name },
                { "element_group_name", element.name },
                { "element_scene_name", sceneName },
            });
        }

        private void OnDestroy()
        {
            foreach (var nev in eventTriggers)
            {
                // Clear removes every trigger entry on the component, including entries that were
                // not added by this controller.
                nev.component.triggers.Clear();
            }

            foreach (var nb in buttons)
            {
                // RemoveAllListeners only drops listeners added from script, such as the one added
                // in Start; listeners wired up in the inspector remain.
                nb.component.onClick.RemoveAllListeners();
            }
        }
    }
}
