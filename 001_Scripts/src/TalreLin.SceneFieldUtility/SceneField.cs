/*
 * Scene looks the serialized name up among the loaded scenes each time it is read, and the
 * implicit operator lets the field pass as a plain name.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TalreLin.SceneFieldUtility
{
    /// <summary>
    /// A scene picked in the inspector, kept by its name.
    /// </summary>
    [Serializable]
    public class SceneField
    {
        [SerializeField]
        private string sceneName = "";

        public string SceneName
        {
            get { return sceneName; }
        }

        public Scene Scene
        {
            get { return SceneManager.GetSceneByName(sceneName); }
        }

        /// <summary>
        /// Reads SceneName, so converting a null SceneField throws NullReferenceException.
        /// </summary>
        public static implicit operator string(SceneField sceneField)
        {
            return sceneField.SceneName;
        }
    }
}
