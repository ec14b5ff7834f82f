using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using TellaRel;

namespace TellaRel
{
    /// <summary>
    /// Handles launching Quick Game Menu when focus is shown again and adults are supported to select a different profile.
    /// </summary>
    [RequireComponent(typeof(TellaRelManager))]
    public class QuickGameProfileMenuLauncher : MonoBehaviour
    {
        /// <summary>
        /// List of scenes where Quick Game Menu Should not be launched when focus returns.
        /// </summary>
        [SerializeField]
        QuickMenuLauncherUnaffectedScenes tellaRelUnaffectedScenes;

        /// <summary>
        /// List of all scenes where Quick Game Profile Menu should not be launched when focus is returned. 
        /// This is used to combine the unaffected scenes from the inspector and those loaded with tellarelmanager.
        /// </summary>
        private List<string> allUnaffectedScenes = new List<string>();

        /// <summary>
        /// Built-in scenes that are always excluded, in addition to the inspector and settings
        /// lists.
        /// </summary>
        private IEnumerable<string> allUnaffectedTellaRelScenes
        {
            get
            {
                yield return "TellaRelIntro";
                yield return "TellaRelGameMenu";
                yield return "TellaRelQuickGameMenu";
                yield return "TellaRelLaunchpad";
                yield return "TellaRelPurchaseMenu";
                yield return "TellaRelLoginMenu";
            }
        }

        /// <summary>
        /// Reference to TellaRelManager that holds QuickMenuLauncherUnaffectedScenes (Excluded scenes to Launch Quick Game Menu when ApplicationFocus is returned)
        /// </summary>
        TellaRelManager tellaRelManager;

        [SerializeField]
        bool test;
        
        /// <summary>
        /// Start is called before the first frame update.
        /// </summary>
        void Start()
        {
            tellaRelManager = GetComponent<TellaRelManager>();

            //Concatenate the unaffected scenes from the inspector with the unaffected scenes from the TellaRelManager config.
            allUnaffectedScenes.AddRange(tellaRelUnaffectedScenes.scenes);
            // Both lists are copied once at Start, so later changes to them are not seen. The
            // inspector asset must be assigned or this method throws.
            allUnaffectedScenes.AddRange(tellaRelManager.Settings.QuickMenuLauncherUnaffectedScenes);

            // AddTo(this) disposes the subscription together with this GameObject.
            Observable.EveryApplicationPause().Subscribe(OnApplicationPaused).AddTo(this);
        }

        /// <summary>
        /// OnApplicationPaused event.
        /// </summary>
        /// <param name="applicationPaused">Is app paused?</param>
        void OnApplicationPaused(bool applicationPaused)
        {
            // Only a resume (false) can launch the menu. A missing manager or a disabled setting
            // stops it first.
            if (tellaRelManager == null || tellaRelManager.Settings.QuickGameProfileOnFocusEnabled == false)
            {
                return;
            }

            if (applicationPaused)
            {
                return;
            }

            if (IsCurrentSceneUnaffected())
            {
                return;
            }

            //Does not launch quickgamemenu if user has less than 2 profiles.
            if (tellaRelManager.ProfileManager.Count < 2)
            {
                return;
            }

            tellaRelManager.GoToQuickGameMenu();
        }

        /// <summary>
        /// Determines if the current open scene is unaffected by quick game menu launch, so we don't launch it accidentally on screens that expect focus to be returned.
        /// </summary>
        /// <returns></returns>
        bool IsCurrentSceneUnaffected()
        {
            // Checks every loaded scene, not just the active one. An additively loaded excluded
            // scene, such as the quick menu itself, therefore blocks a relaunch.
            return SceneManager.GetAllScenes().Any((currentScene) =>
                allUnaffectedScenes.Any(p => p == currentScene.name) ||
                allUnaffectedTellaRelScenes.Any(p => p == currentScene.name));
        }

        private void OnValidate()
        {
            // Editor-only test hook: ticking the checkbox resets it and simulates a resume.
            if (UnityEngine.Application.isEditor && test)
            {
                test = false;
                OnApplicationPaused(false);
            }
        }
    }
}
