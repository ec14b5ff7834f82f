/*
 * Describes one third-party component asset: its license text and the runtime platforms it applies
 * to.
 */
using System.Linq;
using UnityEngine;

namespace TalreLin.AccountServices.Legal
{
    [System.Serializable]
    [CreateAssetMenu(
        menuName = "TalreLin/Account Services/Create ThirdPartyComponent",
        fileName = "ThirdPartyComponent.asset")]
    public class ThirdPartyComponent : ScriptableObject
    {
        public string componentName;
        public TextAsset licenseText;
        public RuntimePlatform[] runtimePlatforms;

        /// <summary>
        /// An empty platform list means the component applies to every platform.
        /// </summary>
        public bool Targets(RuntimePlatform platform)
        {
            return runtimePlatforms.Length == 0 || runtimePlatforms.Contains(platform);
        }
    }
}
