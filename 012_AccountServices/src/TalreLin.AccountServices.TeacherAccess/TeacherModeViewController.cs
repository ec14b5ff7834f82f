using System;
using System.Collections.Generic;

namespace TalreLin.AccountServices.TeacherAccess
{
    /// <summary>
    /// Shows the teacher access contexts of the loaded scenes while the teacher mode is on, and hides them while it is off.
    /// </summary>
    public class TeacherModeViewController : IDisposable
    {
        private readonly TeacherMode teacherMode;
        private readonly List<TeacherAccessContext> contexts = new List<TeacherAccessContext>();

        public TeacherModeViewController(TeacherMode teacherMode)
        {
            this.teacherMode = teacherMode;
            this.teacherMode.onTeacherModeChanged += OnTeacherModeChanged;
        }

        public void StartContext(TeacherAccessContext context)
        {
            contexts.Add(context);
            context.gameObject.SetActive(teacherMode.Active);
        }

        public void StopContext(TeacherAccessContext context)
        {
            contexts.Remove(context);
        }

        public void Dispose()
        {
            teacherMode.onTeacherModeChanged -= OnTeacherModeChanged;
        }

        private void OnTeacherModeChanged(bool active)
        {
            foreach (var context in contexts)
            {
                if (context) context.gameObject.SetActive(active);
            }
        }
    }
}
