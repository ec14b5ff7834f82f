/*
 * A user view that exposes its status view, creating it on first access when none is assigned.
 */
using UnityEngine;
using valrovia.ViewSystem;

namespace TalreLin.AccountServices.StatusMenu.Views
{
    /// <summary>
    /// The logged in user, with the status of their synchronization.
    /// </summary>
    public class LoginAccessUserView : View
    {
        [SerializeField] private LoginAccessStatusView status;

        public LoginAccessStatusView Status
        {
            get
            {
                // The created child holds a new LoginAccessStatusView, which makes its own signs
                // when its Start runs.
                if (!status)
                {
                    var child = new GameObject("Status", typeof(RectTransform));
                    child.transform.SetParent(transform, false);
                    status = child.AddComponent<LoginAccessStatusView>();
                }
                return status;
            }
        }
    }
}
