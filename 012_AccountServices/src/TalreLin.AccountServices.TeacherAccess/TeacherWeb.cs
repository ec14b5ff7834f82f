using System;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.TeacherAccess
{
    /// <summary>
    /// The teachers' web pages that a scene links to (contact form, teacher guide), installed into that scene.
    /// </summary>
    [CreateAssetMenu(menuName = "TalreLin/Account Services/Create TeacherWeb", fileName = "TeacherWeb")]
    public class TeacherWeb : ScriptableObjectInstaller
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

        [SerializeField] private Settings settings;

        public override void InstallBindings()
        {
            Container.BindInstance(settings);
        }
    }
}
