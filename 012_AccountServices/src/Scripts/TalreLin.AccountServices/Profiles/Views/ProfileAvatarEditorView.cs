/*
 * Lets the player step through a ProfileAvatarBundle's avatars with next and previous buttons,
 * wrapping at both ends. Every change goes through SetAvatarIndex, which clamps the index, shows
 * the sprite, writes it into the shared ProfileViewData and raises onAvatarChange. Assigning
 * Profile reselects the avatar whose sprite name matches the profile's current one.
 */
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using valrovia.ViewSystem;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Views
{
    public class ProfileAvatarEditorView : View, IProfileView
    {
        #region Editor fields
        [Header("Dependencies")]

        [SerializeField] private Button next;
        [SerializeField] private Button previous;
        [SerializeField] private Image avatar;
        [SerializeField] private ProfileViewData profile;
        [InjectOptional, SerializeField] private ProfileAvatarBundle avatarBundle;

        [SerializeField] private AudioClip switchAvatarAudioClip;
        #endregion
        
        /// <summary>
        /// Position in avatarBundle of the avatar shown; SetAvatarIndex keeps it between 0 and the
        /// last index.
        /// </summary>
        private int avatarIndex;
        /// <summary>
        /// Will trigger when the player select a new avatar
        /// </summary>
        public event ProfileViewDelegate onAvatarChange;
        /// <summary>
        /// Read once in Start, so switch sounds play where the main camera stood at that moment.
        /// </summary>
        private Vector3 cameraPos;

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
        #endregion
        
        #region MonoBehaviour
        public override void Start()
        {
            base.Start();
            
            cameraPos = Camera.main.transform.position;

            next.onClick.AddListener(OnNext);
            previous.onClick.AddListener(OnPrevious);
        }

        private void OnDestroy()
        {
            next.onClick.RemoveListener(OnNext);
            previous.onClick.RemoveListener(OnPrevious);
        }
        #endregion

        /// <summary>
        /// Refresh view according to profile parameters
        /// </summary>
        private void Refresh()
        {
            if (profile.avatar)
            {
                // Matches by sprite name; an unknown name maps to index 0, selecting the first
                // avatar, while a profile without avatar leaves the view as it is.
                SetAvatarIndex(avatarBundle.GetAvatarIndex(profile.avatar.name));
            }
        }
        
        /// <summary>
        /// Switch to previous avatar
        /// </summary>
        private void OnPrevious()
        {
            var index = avatarIndex - 1;
            // Going back from index 0 wraps to the last avatar, e.g. with 4 avatars 0 becomes 3.
            index = index < 0 ? avatarBundle.Avatars.Count() - 1 : index;
            SetAvatarIndex(index);
            AudioSource.PlayClipAtPoint(switchAvatarAudioClip, cameraPos);
        }

        /// <summary>
        /// Select the nth avatar
        /// </summary>
        /// <param name="index"></param>
        public void SetAvatarIndex(int index)
        {
            avatarIndex = index;
            // Clamping covers outside callers: with 4 avatars, 7 becomes 3 and -2 becomes 0.
            avatarIndex = Mathf.Clamp(avatarIndex, 0, avatarBundle.Avatars.Count() - 1);
            avatar.sprite = avatarBundle.GetAvatarAt(avatarIndex);
            // Writes into the profile object itself, so every view sharing that ProfileViewData
            // sees the new sprite.
            profile.avatar = avatar.sprite;
            onAvatarChange?.Invoke(this);
        }

        /// <summary>
        /// Switch to next avatar
        /// </summary>
        private void OnNext()
        {
            var index = avatarIndex + 1;
            // Stepping past the last avatar wraps to 0, e.g. with 4 avatars 3 becomes 0.
            index = index >= avatarBundle.Avatars.Count() ? 0 : index;
            SetAvatarIndex(index);
            AudioSource.PlayClipAtPoint(switchAvatarAudioClip, cameraPos);
        }
    }
}
