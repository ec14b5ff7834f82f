/*
 * Registers the teacher-mode services in the Zenject container of a MonoInstaller. TeacherMode
 * receives the settings set in the inspector, and each service is bound as one shared instance
 * under its own type and its interfaces.
 */
using TalreLin.AccountServices.ModeComponents;
using TalreLin.Views;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.TeacherAccess
{
    public class TeacherAccessInstaller : MonoInstaller
    {
        [SerializeField] private TeacherMode.Settings settings;

        public override void InstallBindings()
        {
            // Scoped to TeacherMode, so other types asking for TeacherMode.Settings do not receive
            // this instance.
            Container.BindInstance(this.settings).WhenInjectedInto<TeacherMode>();

            Container.BindInterfacesAndSelfTo<TeacherMode>().AsSingle();
            Container.BindInterfacesAndSelfTo<TeacherModeEditorInitializer>().AsSingle();
            Container.BindInterfacesAndSelfTo<TeacherModeViewController>().AsSingle();
        }
    }
}
