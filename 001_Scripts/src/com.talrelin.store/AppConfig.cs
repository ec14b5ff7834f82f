/*
 * Name and bundle id come from the inspector on an asset, or from Create, which builds an instance
 * in memory only; the getters just read them.
 */
using UnityEngine;

namespace com.talrelin.store
{
    // An app of the studio as the stores sell it
    [CreateAssetMenu(menuName = "TalreLin/Store/AppConfig", fileName = "AppConfig")]
    public class AppConfig : ScriptableObject
    {
        [SerializeField] private string appName;
        [SerializeField] private string bundleId;

        public string GetAppName()
        {
            return appName;
        }

        public string GetBundleId()
        {
            return bundleId;
        }

        public static AppConfig Create(string appName, string bundleId)
        {
            // ScriptableObjects are made through CreateInstance, not new.
            var config = CreateInstance<AppConfig>();
            config.appName = appName;
            config.bundleId = bundleId;
            return config;
        }
    }
}
