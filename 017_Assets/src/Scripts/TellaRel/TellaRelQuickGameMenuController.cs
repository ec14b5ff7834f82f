using System;
using Cysharp.Threading.Tasks;
using TalreLin.FamilyLauncher;
using TellaRel;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace TellaRel
{
    /// <summary>
    /// Handles when Quick Game menu is shown.
    /// </summary>
    public class TellaRelQuickGameMenuController : MonoBehaviour
    {
        [SerializeField]
        ScreenController gameProfileScreen;
        
        [SerializeField]
        Button goBackButton;

        /// <summary>
        /// Reference to TellaRelManager.
        /// </summary>
        TellaRelManager manager;

        /// <summary>
        /// Reference to Current Profile at the time screen was loaded.
        /// </summary>
        Ralvania.Profiles.IProfile current;

        /// <summary>
        /// Start is called before the first frame update
        /// </summary>
        void Start()
        {
            manager = TellaRelManager.Instance;
            // Captured once so the selection made on the profile screen can be compared with it.
            current = manager.ProfileManager.Current;

            goBackButton.onClick.AddListener(GoBackToGame);
            
            GoToGameProfile();
        }

        /// <summary>
        /// Launches Game Profile Screen.
        /// </summary>
        private void GoToGameProfile()
        {
            // The comparison is by reference. The same profile only unloads this menu scene and
            // leaves the running game as it is. A different profile goes through GoToGame.
            gameProfileScreen.Launch(manager).Subscribe(_ =>
            {
                //Close the QuickMenu when the same Profile is selected.
                if (current == manager.ProfileManager.Current)
                {
                    GoBackToGame();
                }
                else
                {
                    manager.GoToGame().Forget();
                }
            }).AddTo(this);
        }

        /// <summary>
        /// Unloads Quick Game Menu So that user returns to the game.
        /// </summary>
        void GoBackToGame()
        {
            // This name must match the loaded menu scene. The launcher also excludes it, so the
            // menu cannot reopen while it is loaded.
            SceneManager.UnloadSceneAsync("TellaRelQuickGameMenu");
        }
    }
}
