/*
 * Shows the locale menu button only when more than one locale is available. The check runs once,
 * in Start, so later changes to the locale list are not reflected.
 */
using System.Linq;
using UnityEngine;
using VALROVIA.Glocalization;
using Zenject;

namespace TalreLin.AccountServices.Localization
{
    public class LocaleSelectionMenuActivator : MonoBehaviour
    {
        [Inject] LocaleManager localeManager;
        [SerializeField] LocaleSelectionMenuButton menuLauncher;
        
        void Start()
        {
            RefreshActivation();
        }

        void RefreshActivation()
        {
            menuLauncher.gameObject.SetActive(localeManager.AvailableLocales.Count() > 1);
        }
    }
}
