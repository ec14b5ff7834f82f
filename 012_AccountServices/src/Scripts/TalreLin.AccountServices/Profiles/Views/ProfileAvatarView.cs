/*
 * Shows the avatar sprite of a ProfileViewData and, when a launch button is wired, reports each
 * click through onLaunched with that profile. Refresh copies the sprite both when Profile is
 * assigned and once in Start.
 */
using System;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Views
{
    public class ProfileAvatarView : View, IProfileView
    {
        [SerializeField] private Image image;
        [SerializeField] private Button launch;
        [SerializeField, InjectOptional] private ProfileViewData profile;

        public event Action<ProfileViewData> onLaunched;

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

        private void Refresh()
        {
            image.sprite = profile.avatar;
        }

        public override void Start()
        {
            base.Start();
            // The launch button is optional; AddTo ties the click subscription to this component's
            // lifetime.
            if (launch) launch
                .OnClickAsObservable()
                .Subscribe(_ => OnLaunch())
                .AddTo(this);

            Refresh();
        }
        
        #endregion

        /// <summary>
        /// Player launched the profile
        /// </summary>
        private void OnLaunch()
        {
            // With no listener a click does nothing, not even the punch animation.
            if (onLaunched != null)
            {
                image.transform.DOPunchScale(Vector3.one * .4f, .5f, 2, .3f);
                onLaunched(profile);
            }
        }
    }
}
