/*
 * On Start, begins loading the serialized scene asynchronously without waiting, replacing the open
 * scenes in Single mode.
 */
using TalreLin.SceneFieldUtility;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TalreLin.BigNumbers.App.Services.TellaRel
{
    public class SceneLoader : MonoBehaviour
    {
        [SerializeField] private SceneField scene;

        private void Start()
        {
            SceneManager.LoadSceneAsync(scene);
        }
    }
}
