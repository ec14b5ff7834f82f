/*
 * Mode condition that passes only when the user type manager's current user type appears in
 * enableMask. The type is read at each Refresh, and an empty mask never passes.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using System.Linq;
using TalreLin.AccountServices.Login;
using TalreLin.AccountServices.Login.Controllers;

namespace TalreLin.AccountServices.ModeComponents
{
    public class UserTypeModeComponent : ModeComponent
    {
        [Inject]
        private IUserTypeManager userTypeManager;

        [SerializeField]
        private List<UserType> enableMask;

        protected override bool ShouldBeActive()
        {
            return enableMask.Contains(userTypeManager.UserType);
        }
    }
}
