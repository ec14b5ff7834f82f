/*
 * Serializable wrapper for a scene name set in the Inspector, exposed read-only as SceneName.
 */
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Stages
{
    [System.Serializable]
    public class SceneField
    {
        [SerializeField]
        private string sceneName = "";

        public string SceneName
        {
            get { return sceneName; }
        }
    }
}
