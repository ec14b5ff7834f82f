/*
 * Clickable action button on a profile list item: a click raises onProfileListItemAction with this
 * view, and listeners read the Action string to tell which action fired. The button is
 * interactable only while the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.AccountServices.Profiles.Views
{
    public class ProfileListItemActionView : valrovia.ViewSystem.View
    {
        public delegate void ProfileListItemActionViewEvent(ProfileListItemActionView action);
        
        /// <summary>
        /// Free-form key that listeners compare against, for example ProfileImportView reacts only
        /// to "import".
        /// </summary>
        [Header("Action")]
        [SerializeField] private string action;
        [SerializeField] private Button button;
        [SerializeField] private Image icon;

        public event ProfileListItemActionViewEvent onProfileListItemAction;

        public Sprite Icon
        {
            get => icon.sprite;
            set => icon.sprite = value;
        }
        public string Action
        {
            get => action;
            set => action = value;
        }
        
        public override void Start()
        {
            base.Start();
            // The listener is added in Start, so clicks before Start raise nothing.
            button.onClick.AddListener(OnClick);
        }
        
        private void OnClick()
        {
            onProfileListItemAction?.Invoke(this);
        }
        
        private void OnEnable()
        {
            button.interactable = true;
        }
        
        private void OnDisable()
        {
            button.interactable = false;
        }
    }
}
