using System;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Views
{
    /// <summary>
    /// Edits a profile's name and avatar. Raises onValidate with the edited profile and onClose
    /// when dismissed.
    /// </summary>
    public class ProfileEditorView : View, IProfileView
    {
        #region Editor fields
        [Header("Dependencies")]
        [SerializeField] private InputField profileName;
        [SerializeField] private Button overlay;
        [SerializeField] private Button validate;
        [SerializeField] private Button close;
        [SerializeField] private ProfileAvatarEditorView avatarEditor;
        [SerializeField] private View spinner;
        [SerializeField] private Transform inline;
        [Header("Parameters")]
        [SerializeField] private bool validateOnClose;
        [SerializeField] private bool randomizeAvatarOnOpen;
        [SerializeField] private ProfileViewData profile;
        [SerializeField, InjectOptional] private ProfileAvatarBundle avatarBundle;
        #endregion
        
        public event ProfileViewDelegate onValidate;
        public event ProfileViewDelegate onClose;

        #region IProfileView impl

        public ProfileViewData Profile
        {
            get => profile;
            set
            {
                profile = value;
                Refresh();
            }
        }

        public bool NameInputEnabled
        {
            get => profileName.interactable;
            set => profileName.interactable = value;
        }   

        public bool Waiting
        {
            get => spinner.Visible;
            set => spinner.SetVisible(value);
        }
        #endregion
        
        #region MonoBehaviour

        public override void Start()
        {
            base.Start();
            Refresh();
            
            overlay.onClick.AddListener(OnHide);
            validate.onClick.AddListener(OnValidate);
            close.onClick.AddListener(OnClose);
            profileName.onValueChanged.AddListener(OnProfileNameChanged);
            avatarEditor.onAvatarChange += OnAvatarChange;

        }

        private void OnDestroy()
        {
            overlay.onClick.RemoveListener(OnHide);
            validate.onClick.RemoveListener(OnValidate);
            close.onClick.RemoveListener(OnClose);
            profileName.onValueChanged.RemoveListener(OnProfileNameChanged);
            avatarEditor.onAvatarChange -= OnAvatarChange;
        }

        private void Update()
        {
            // Enabled only while the name has characters left after trimming, so a name made only
            // of spaces cannot be submitted.
            validate.interactable = !string.IsNullOrEmpty(profile.name) && !string.IsNullOrEmpty(profile.name.Trim());
            // When the inline is disabled and then enabled, the overlay is displayed before the inline
            if (inline.transform.GetSiblingIndex() != 0)
            {
                inline.transform.SetSiblingIndex(0);
            }
            // Return confirms under the same condition as the button.
            if (validate.interactable && Input.GetKeyUp(KeyCode.Return))
            {
                OnValidate();
            }
        }

        #endregion

        /// <summary>
        /// Player changed profile name 
        /// </summary>
        /// <param name="name"></param>
        private void OnProfileNameChanged(string name)
        {
            // Stores the raw text. Trimming and space collapsing happen only in OnValidate.
            profile.name = name;
        }

        /// <summary>
        /// Player selected another avatar
        /// </summary>
        /// <param name="view">avatarEditor</param>
        private void OnAvatarChange(IProfileView view)
        {
            // The view param is the avatarEditor defined in serialized fields
            // The avatarEditor has to make the changes on the profile because it has the realtime value
            profile.avatar = view.Profile.avatar;
        }

        /// <summary>
        /// Player wants to close the view
        /// </summary>
        private void OnClose()
        {
            SetVisible(false);
            // With validateOnClose, onValidate fires before onClose and receives the untrimmed
            // name, because OnValidate is bypassed.
            if (validateOnClose) onValidate?.Invoke(this);
            onClose?.Invoke(this);
        }

        /// <summary>
        /// Playe wants to validate his changes
        /// </summary>
        private void OnValidate()
        {
            // "  Ann   Lee " becomes "Ann Lee" before listeners see it.
            if (profile.name.Length > 0)
            {
                // Few little fixes for the profile name inputfield during edition
                profile.name = profile.name.Trim();
                // Replace multiple spaces with a simple one
                profile.name = Regex.Replace(profile.name, @" {2,}", " ");
                onValidate?.Invoke(this);   
            }
        }

        /// <summary>
        /// Just hide the view
        /// </summary>
        private void OnHide()
        {
            // Unlike OnClose, the overlay never raises onValidate, whatever validateOnClose is set
            // to.
            SetVisible(false);
            onClose?.Invoke(this);
        }


        /// <summary>
        /// Refresh UI according to the Profile to use (called when the profile has been setted)
        /// </summary>
        public void Refresh()
        {
            profileName.text = profile.name;
            // Passes the same profile object to the avatar editor, so its avatar changes land
            // directly on this profile.
            avatarEditor.Profile = profile;
        }

        /// <summary>
        /// Avatar has to be in a good state BEFORE open/close animation to wait a new avatar was picked
        /// </summary>
        /// <param name="visible"></param>
        /// <returns></returns>
        public override IEnumerator SetVisibleAnimation(bool visible)
        {
            // Set new avatar only on open
            if (visible && randomizeAvatarOnOpen)
            {
                // The random avatar is picked and shown before the base animation runs, so the
                // view opens already showing it.
                profile.avatar = avatarBundle.GetRandomAvatar();
                Refresh();
            }
            yield return base.SetVisibleAnimation(visible);
        }
    }
}
