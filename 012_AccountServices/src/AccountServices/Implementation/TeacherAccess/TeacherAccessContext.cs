/*
 * Ties the lifetime of the injected TeacherModeViewController's context to this GameObject: Start
 * passes this component to StartContext, and OnDestroy passes it to StopContext.
 */
using UnityEngine;
using Zenject;
using Ralvania.Profiles;
using TalreLin.AccountServices.ModeComponents;

namespace TalreLin.AccountServices.TeacherAccess
{
    public class TeacherAccessContext : MonoBehaviour
    {
        [Inject]
        private TeacherModeViewController teacherAccess;

        private void Start()
        {
            teacherAccess.StartContext(this);
        }

        private void OnDestroy()
        {
            teacherAccess.StopContext(this);
        }
    }
}
