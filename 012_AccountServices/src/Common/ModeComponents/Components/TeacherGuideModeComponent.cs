using UnityEngine;
using Zenject;
using TalreLin.AccountServices.TeacherAccess.TeacherWeb;

namespace TalreLin.AccountServices.ModeComponents
{
    public class TeacherGuideModeComponent : ModeComponent
    {
        [SerializeField] [InjectOptional]
        private Settings settings;

        protected override bool ShouldBeActive()
        {
            return settings.EnableTeacherGuide;
        }
    }
}
