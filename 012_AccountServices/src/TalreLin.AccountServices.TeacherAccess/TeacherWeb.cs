using System;
using UnityEngine;

namespace TalreLin.AccountServices.TeacherAccess
{
    /// <summary>
    /// The teachers' web pages the app opens.
    /// </summary>
    public static class TeacherWeb
    {
        [Serializable]
        public class Settings
        {
            [SerializeField] private string contactForm;
            [SerializeField] private string explorationTeacherGuide;
            [SerializeField] private bool enableTeacherGuide;

            public string ContactForm => contactForm;
            public string ExplorationTeacherGuide => explorationTeacherGuide;
            public bool EnableTeacherGuide => enableTeacherGuide;
        }
    }
}
