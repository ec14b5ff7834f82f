using System;
using TalreLin.AccountServices.Login.Controllers;
using valrovia.ViewSystem;
using Zenject;
using UnityEngine.UI;

namespace TalreLin.AccountServices.Login.Views
{
    /// <summary>
    /// Prompts the player to select their user type: student, teacher or parent. Also references a view for loading feedback and an overlay to prevent repeated selections until the transition is OK.
    /// </summary>
    public class UserTypeSelectionMenuView : View
    {
        [Inject] private IInstantiator instantiator;
        public event Action<UserType> OnUserTypeSelection;
        
        [UnityEngine.SerializeField] private Button studentButton;
        [UnityEngine.SerializeField] private Button teacherButton;
        [UnityEngine.SerializeField] private Button parentButton;
        [UnityEngine.SerializeField] private View spinner;
        [UnityEngine.SerializeField] private View overlay;
        
        /// <summary>
        /// Each button raises OnUserTypeSelection with a fixed type. Without subscribers a click
        /// does nothing.
        /// </summary>
        private void OnStudentButtonClicked()
        {
            OnUserTypeSelection?.Invoke(UserType.Student);
        }

        private void OnTeacherButtonClicked()
        {
            OnUserTypeSelection?.Invoke(UserType.Teacher);
        }

        private void OnParentButtonClicked()
        {
            OnUserTypeSelection?.Invoke(UserType.Parent);
        }
        
        ///<inheritdoc />
        public override void Start()
        {
            base.Start();
            // Added in Start and removed in OnDestroy. Adding again without removing would raise
            // the event twice per click.
            studentButton.onClick.AddListener(OnStudentButtonClicked);
            teacherButton.onClick.AddListener(OnTeacherButtonClicked);
            parentButton.onClick.AddListener(OnParentButtonClicked);
        }

        private void OnDestroy()
        {
            RemoveListeners();
        }
        
        private void RemoveListeners()
        {
            studentButton.onClick.RemoveListener(OnStudentButtonClicked);
            teacherButton.onClick.RemoveListener(OnTeacherButtonClicked);
            parentButton.onClick.RemoveListener(OnParentButtonClicked);
        }

        ///<summary>
        ///Toggles the <see cref="View">View</see> representing user feedback as to the transition from selection to profile screen being OK
        ///</summary>
        ///<param name="value"> If true, the screen is locked; if false, the lock and the spinner are hidden </param>
        public void ToggleLoading(bool value)
        {
            // Overlay and spinner always share the same visibility, so selections are blocked
            // exactly while the spinner shows.
            overlay.SetVisible(value);
            spinner.SetVisible(value);

        }
    }
}
