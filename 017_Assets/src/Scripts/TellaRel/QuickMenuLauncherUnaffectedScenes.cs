using System.Collections.Generic;
using UnityEngine;

namespace TellaRel
{
    /// <summary>
    /// Serializable File for AssetMenu so that the Quick Game Menu can be setup per game. Lists scene names where quick menu latch is not applicable.
    /// </summary>
    [CreateAssetMenu(fileName = "QuickMenuLauncherUnaffectedScenes", menuName = "Ralvania/QuickMenuLauncherUnaffectedScenes")]
    public class QuickMenuLauncherUnaffectedScenes : ScriptableObject
    {
        /// <summary>
        /// List of Scene names to be ignored on Quick Game Profile Launch on Focus.
        /// </summary>
        [SerializeField]
        public List<string> scenes;
    }
}
