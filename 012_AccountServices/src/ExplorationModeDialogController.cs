/*
 * Wires the exploration mode dialog's buttons to open the teacher guide and contact form pages
 * from the injected teacher web settings. It also shows the dialog view on request, but only in
 * teacher mode.
 */
using TalreLin.AccountServices.TeacherAccess;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;
using Zenject;

namespace TalreLin.AccountServices.ExplorationMode
{
    public class ExplorationModeDialogController : MonoBehaviour
    {
        [SerializeField]
        private View view;

        [Inject]
        private TeacherMode teacherMode;

        [SerializeField]
        private Button contactButton;

        [Inject]
        private TeacherWeb.Settings teacherWebSettings;

        [SerializeField]
        private Button teacherGuideButton;

        private void Start()
        {
            contactButton.onClick.AddListener(OnContactSelection);
            teacherGuideButton.onClick.AddListener(OnTeacherGuideSelection);
        }

        private void OnTeacherGuideSelection()
        {
            Application.OpenURL(teacherWebSettings.ExplorationTeacherGuide);
        }

        private void OnContactSelection()
        {
            Application.OpenURL(teacherWebSettings.ContactForm);
        }

        /// <summary>
        /// Public entry point for a UI event; it does nothing unless teacher mode is active.
        /// </summary>
        public void OnExplorationModeVisibleComponentSelection()
        {
            if (teacherMode.Active) 
                view.SetVisible(true);
        }

        /// <summary>
        /// Removes the listeners added in Start; RemoveAllListeners also drops any other runtime
        /// listeners on these buttons.
        /// </summary>
        private void OnDestroy()
        {
            teacherGuideButton.onClick.RemoveAllListeners();
            contactButton.onClick.RemoveAllListeners();
        }
    }
}
