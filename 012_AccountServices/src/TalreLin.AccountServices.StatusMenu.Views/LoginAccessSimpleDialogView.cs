/*
 * A dialog view whose three buttons raise events and whose State sets which buttons respond. Start
 * fills each unassigned button with a new, empty child, hooks its click handler and refreshes;
 * OnDestroy unhooks the handlers. Refresh reads state, so setting State before or after Start
 * leaves the buttons and spinner matching it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;

namespace TalreLin.AccountServices.StatusMenu.Views
{
    /// <summary>
    /// A confirmation dialog: validate, cancel or close. While waiting, only closing is possible.
    /// Cancelling or closing hides the dialog; validating leaves it to its caller.
    /// </summary>
    public class LoginAccessSimpleDialogView : View
    {
        public enum ViewState
        {
            Interactive,
            Waiting
        }

        [SerializeField] private Button validateButton;
        [SerializeField] private Button cancelButton;
        [SerializeField] private Button closeButton;
        [SerializeField] private View spinner;
        /// <summary>
        /// Serialized, so a dialog can start in Waiting from its saved value, since Start refreshes
        /// from it.
        /// </summary>
        [SerializeField] private ViewState state;

        public event Action OnValidate;
        public event Action OnCancel;
        public event Action OnClose;

        public ViewState State
        {
            get => state;
            set
            {
                state = value;
                Refresh();
            }
        }

        public override void Start()
        {
            base.Start();
            validateButton = validateButton ? validateButton : CreateButton("Validate");
            cancelButton = cancelButton ? cancelButton : CreateButton("Cancel");
            closeButton = closeButton ? closeButton : CreateButton("Close");

            validateButton.onClick.AddListener(OnValidateClicked);
            cancelButton.onClick.AddListener(OnCancelClicked);
            closeButton.onClick.AddListener(OnCloseClicked);
            Refresh();
        }

        private void OnDestroy()
        {
            if (validateButton) validateButton.onClick.RemoveListener(OnValidateClicked);
            if (cancelButton) cancelButton.onClick.RemoveListener(OnCancelClicked);
            if (closeButton) closeButton.onClick.RemoveListener(OnCloseClicked);
        }

        private Button CreateButton(string buttonName)
        {
            var button = new GameObject(buttonName, typeof(RectTransform), typeof(Button));
            button.transform.SetParent(transform, false);
            return button.GetComponent<Button>();
        }

        /// <summary>
        /// Interactive enables validate and cancel and hides the spinner; Waiting disables both and
        /// shows the spinner. Close is never disabled. The null checks cover State being set before
        /// Start has filled the buttons.
        /// </summary>
        private void Refresh()
        {
            var interactive = state == ViewState.Interactive;
            if (validateButton) validateButton.interactable = interactive;
            if (cancelButton) cancelButton.interactable = interactive;
            if (spinner) spinner.gameObject.SetActive(!interactive);
        }

        private void OnValidateClicked()
        {
            // The dialog stays visible after validating until its listener hides it.
            OnValidate?.Invoke();
        }

        private void OnCancelClicked()
        {
            // The event is raised while the dialog is still visible; it is hidden right after.
            OnCancel?.Invoke();
            SetVisible(false);
        }

        private void OnCloseClicked()
        {
            OnClose?.Invoke();
            SetVisible(false);
        }
    }
}
