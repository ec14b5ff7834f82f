/*
 * When the scene starts, builds one button for each configured app. On close it unloads its own
 * scene, then closes the student pass modal through the manager, then raises
 * StudentPassMenuClosed.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace TellaRel.StudentPass
{
    // The student pass menu (scene RalvaniaStudentPassMenu, loaded additively): the apps the pass opens
    public class RalvaniaStudentPassViewController : MonoBehaviour
    {
        [SerializeField] private List<AppStudentPassItem> apps = new List<AppStudentPassItem>();
        [SerializeField] private AppButton appButtonPrefab;
        [SerializeField] private Transform appButtonContainer;
        [SerializeField] private Button closeButton;
        [SerializeField] private bool useParentGate;

        private TellaRelManager manager;

        private void Start()
        {
            manager = TellaRelManager.Instance;

            // Each button receives this view, the manager, its app entry and the parent-gate flag.
            // SetActive(true) runs on every copy, so the prefab can be kept inactive.
            foreach (var app in apps)
            {
                var appButton = Instantiate(appButtonPrefab, appButtonContainer);
                appButton.gameObject.SetActive(true);
                appButton.Initalize(this, manager, app, useParentGate);
            }

            if (closeButton != null)
            {
                closeButton.onClick.AddListener(CloseView);
            }
        }

        /// <summary>
        /// Removes the listener first, so a second click during the unload does not start another
        /// close.
        /// </summary>
        public void CloseView()
        {
            if (closeButton != null)
            {
                closeButton.onClick.RemoveListener(CloseView);
            }

            CloseViewAsync().Forget();
        }

        private async UniTask CloseViewAsync()
        {
            // Kept in a local variable so the rest of the method does not depend on this
            // component, which is destroyed along with the scene being unloaded.
            var manager = this.manager;
            await SceneManager.UnloadSceneAsync(gameObject.scene).ToUniTask();

            if (manager.StudentPassController != null)
            {
                await manager.CloseUIModal(manager.StudentPassController);
            }

            // Raised last, after the scene is gone and the modal is closed; skipped when nothing
            // is subscribed.
            manager.StudentPassMenuClosed?.Invoke();
        }
    }
}
