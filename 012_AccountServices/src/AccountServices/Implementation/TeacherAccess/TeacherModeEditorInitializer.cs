/*
 * When Zenject initializes it, this turns teacher mode on if the app runs inside the Unity editor.
 * In player builds it does nothing.
 */
using Ralvania.Profiles;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.TeacherAccess
{
    public class TeacherModeEditorInitializer : IInitializable
    {
        public TeacherModeEditorInitializer(TeacherMode teacherMode)
        {
            this.teacherMode = teacherMode;
        }

        public void Initialize()
        {
            if(Application.isEditor) {
                this.teacherMode.ForceActivation();
            }
        }

        private readonly TeacherMode teacherMode;
    }
}
