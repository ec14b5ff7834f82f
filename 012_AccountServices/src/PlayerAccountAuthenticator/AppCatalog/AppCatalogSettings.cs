/*
 * Serializable settings holding one app catalog string, which is exposed read-only.
 */
using System;
using UnityEngine;

namespace TalreLin.AccountServices.AppCatalog
{
    [Serializable]
    public class AppCatalogSettings : IAppCatalogSettings
    {
        [SerializeField] public string appCatalog;

        public string AppCatalog => appCatalog;
    }
}
