/*
 * Shows the name field of a ProfileViewData in a Text; the data comes from injection or the
 * inspector, and the text is redrawn in Start and on each assignment of Profile.
 */
using Ralvania.Profiles;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Views
{
    public class ProfileNameView : valrovia.ViewSystem.View, IProfileView
    {
        [SerializeField] private Text text;
        
        [SerializeField, Inject(Optional = true)]
        private ProfileViewData profileViewData;
        
        public ProfileViewData Profile
        {
            get => profileViewData;
            set
            {
                profileViewData = value;
                Refresh();
            }
        }
        
        public override void Start()
        {
            base.Start();
            Refresh();
        }

        private void Refresh()
        {
            text.text = profileViewData.name;
        }
    }
}
