/*
 * Ties an accessible UI group's activation to a View's visibility. With a real, non-stub manager,
 * Awake subscribes to visibility changes and installs the group's activation callback. Start
 * enables the group when the view is already visible and not marked invisible on start. Visibility
 * changes toggle an internal flag, and the group activates only while the view is visible and that
 * flag is set. Disabling also deactivates the container at once instead of waiting for the next
 * refresh.
 */
using valrovia.ViewSystem;
using UnityEngine;
using Zenject;

namespace TalreLin.Accessibility
{
    public class AccessibleUIGroupRootViewAdapter : MonoBehaviour
    {
        [InjectOptional] private AccessibilityManager manager;
        [SerializeField] private View view;
        [SerializeField] private AccessibleUIGroupRoot groupRoot;

        private bool enableGroup;

        private void Awake()
        {
            if(manager == null)
            {
                return;
            }
            
            if (manager.UseStub)
            {
                return;
            }
            
            view.OnVisibleChange += OnVisibleChange;
            // Plain assignment replaces any callback already set on the group root.
            groupRoot.ShouldActivateContainer = ShouldActivateContainer;
        }

        private void Start()
        {
            if (manager == null || manager.UseStub)
            {
                return;
            }
            
            if (view.Visible && !view.IsInvisibleOnStart)
            {
                EnableGroup(true);
            }
        }

        private void OnDestroy()
        {
            // Runs even in stub mode; removing handlers that were never added has no effect.
            view.OnVisibleChange -= OnVisibleChange;
            groupRoot.ShouldActivateContainer -= ShouldActivateContainer;
        }

        /// <summary>
        /// Awake reads these fields, so values set here drive the subscriptions only if assigned
        /// before Awake runs.
        /// </summary>
        public void Initialize(View view, AccessibleUIGroupRoot groupRoot)
        {
            this.view = view;
            this.groupRoot = groupRoot;
        }

        private bool ShouldActivateContainer()
        {
            return view.Visible && enableGroup;
        }

        private void OnVisibleChange(IView obj)
        {
            EnableGroup(obj.Visible);
        }

        /// <summary>
        /// The flag is set before the refresh request, so the next group update sees the new value
        /// through ShouldActivateContainer.
        /// </summary>
        private void EnableGroup(bool enable)
        {
            enableGroup = enable;
            groupRoot.RefreshNextUpdate();
            
            if (!enable)
            {
                groupRoot.DeactivateContainer_Internal();
            }
        }
    }
}
