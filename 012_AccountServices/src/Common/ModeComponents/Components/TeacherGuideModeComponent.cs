/*
 * Mode condition that passes when the teacher web settings, injected or set in the inspector, have
 * EnableTeacherGuide on.
 */
using UnityEngine;
using Zenject;
using static TalreLin.AccountServices.TeacherAccess.TeacherWeb;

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
