/*
 * Lists a profile's groups in a scrolling panel, one GroupView per group cloned from a prefab.
 * Refresh destroys the old children, sizes the content and sets the scrollbar step count before
 * building items. A Profile assigned before Start is only stored; Start then draws it.
 */
using System;
using System.Linq;
using TalreLin.AccountServices.StatusMenu.Views;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Views
{
    public class ProfileClassesView : View, IProfileView
    {
        #region Serializable fields
        [SerializeField, InjectOptional] private ProfileViewData profileViewData;
        [SerializeField] private RectTransform viewport;
        [SerializeField] private RectTransform content;
        [SerializeField] private GroupView prefab;
        [SerializeField] private Scrollbar scrollbar;
        [SerializeField] private VerticalLayoutGroup layout;

        #endregion

        #region Private variables
        /// <summary>
        /// Stays false until Start, so assigning Profile earlier does not rebuild the list.
        /// </summary>
        private bool isAvailable;
        #endregion

        public ProfileViewData Profile
        {
            get => profileViewData;
            set
            {
                profileViewData = value;
                if (isAvailable)
                {
                    Refresh();
                }
            }
        }

        public override void Start()
        {
            base.Start();
            isAvailable = true;
            Refresh();
        }

        private void Refresh()
        {
            foreach (Transform child in content)
            {
                Destroy(child.gameObject);
            }
            var padding = layout.padding.bottom + layout.padding.top;
            var spacing = (prefab.RectTransform.sizeDelta.y + layout.spacing);
            // Height grows linearly: with padding 20, item height 100 and spacing 10, three groups
            // give 20 + 110 * 3 = 350.
            content.sizeDelta = new Vector2(content.sizeDelta.x, padding + spacing * profileViewData.groups.Count);
            // Rounded count of groups beyond what the viewport shows, dividing the viewport height
            // minus padding by item height plus twice the spacing.
            scrollbar.numberOfSteps = (int) Math.Round(profileViewData.groups.Count - (viewport.sizeDelta.y - padding) / (spacing + layout.spacing));
            
            foreach (var group in profileViewData.groups)
            {
                var instance = Instantiate(prefab,content);
                instance.gameObject.SetActive(true);
                instance.Refresh(group);
            }
        }
    }
}
