/*
 * Shows one group's name in a Text and keeps the group data it shows; assigning GroupViewData and
 * calling Refresh do the same thing.
 */
using TalreLin.AccountServices.Profiles.Views;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;

namespace TalreLin.AccountServices.StatusMenu.Views
{
    /// <summary>
    /// A class of a profile, by its name.
    /// </summary>
    public class GroupView : View
    {
        [SerializeField] private Text groupName;
        [SerializeField] private ProfileViewData.Group groupViewData;

        /// <summary>
        /// The cast throws when the view's transform is not a RectTransform.
        /// </summary>
        public RectTransform RectTransform => (RectTransform) transform;

        public ProfileViewData.Group GroupViewData
        {
            get => groupViewData;
            set => Refresh(value);
        }

        public void Refresh(ProfileViewData.Group group)
        {
            groupViewData = group;
            // With no Text assigned, a child named Name is created under the view, keeping its
            // local layout, and it is reused on later refreshes.
            if (!groupName)
            {
                var child = new GameObject("Name", typeof(RectTransform), typeof(Text));
                child.transform.SetParent(transform, false);
                groupName = child.GetComponent<Text>();
            }
            groupName.text = group.name;
        }
    }
}
