/*
 * Logs a Select Locale event with the culture name whenever the referenced locale selection menu
 * reports a selection; it subscribes in Start and unsubscribes in OnDestroy.
 */
using System.Collections.Generic;
using TalreLin.Analytics;
using UnityEngine;
using VALROVIA.Glocalization;
using Zenject;

namespace TalreLin.AccountServices.Analytics
{
    public class LocaleSelectionAnalyticsListener : MonoBehaviour
    {
#pragma warning disable 0649
        [Inject] private IAnalytics analytics;
        [SerializeField] private LocaleSelectionMenu localeSelectionMenu;
#pragma warning restore 0649

        private void Start()
        {
            // A selection made before Start runs is not logged.
            localeSelectionMenu.onLocaleSelected += OnLocaleSelected;
        }

        private void OnDestroy()
        {
            localeSelectionMenu.onLocaleSelected -= OnLocaleSelected;
        }

        private void OnLocaleSelected(string cultureName)
        {
            analytics.LogEvent("Select Locale", new Dictionary<string, object>
            {
                {"culture_name", cultureName}
            });
        }
    }
}
