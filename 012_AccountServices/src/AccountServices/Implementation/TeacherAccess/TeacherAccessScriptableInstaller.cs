/*
 * Makes the same teacher-mode bindings as TeacherAccessInstaller, but from a ScriptableObject
 * asset created through the Unity asset menu. Its base class is parameterised on TeacherMode.
 */
using TalreLin.AccountServices.Installers;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.TeacherAccess
{
    [CreateAssetMenu(
            menuName = "TalreLin/Account Services/Create TeacherAccessScriptableInstaller",
            fileName = "TeacherAccessScriptableInstaller")]
    public class TeacherAccessScriptableInstaller : StandaloneScriptableInstaller<TeacherMode>
    {
        [SerializeField] private TeacherMode.Settings settings;

        public override void InstallBindings()
        {
            // Scoped with WhenInjectedInto, so the serialized settings reach only TeacherMode's
            // constructor.
            this.Container.BindInstance(this.settings).WhenInjectedInto<TeacherMode>();

            this.Container.BindInterfacesAndSelfTo<TeacherMode>().AsSingle();
            this.Container.BindInterfacesAndSelfTo<TeacherModeEditorInitializer>().AsSingle();
            this.Container.BindInterfacesAndSelfTo<TeacherModeViewController>().AsSingle();
        }
    }
}
