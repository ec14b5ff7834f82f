/*
 * Binds the login scene's menu controllers, each taken from a component already in the scene
 * hierarchy, and binds the flow controller to its interfaces and its own type. The avatar bundle
 * from this asset is bound only when the container has none, so a bundle bound earlier takes
 * precedence.
 */
using TalreLin.AccountServices.Login.Controllers;
using TalreLin.AccountServices.Profiles.Views;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.Installers
{
    /// <summary>
    /// The login scene's controller: the flow that logs students and teachers in, over the scene's screens.
    /// </summary>
    [CreateAssetMenu(menuName = "TalreLin/Account Services/Create TeacherStudentLoginFlowScriptableInstaller", fileName = "TeacherStudentLoginFlowScriptableInstaller")]
    public class TeacherStudentLoginFlowScriptableInstaller : ScriptableObjectInstaller
    {
        [SerializeField] private ProfileAvatarBundle profileAvatarBundle;

        public override void InstallBindings()
        {
            // A second binding would make resolving a single ProfileAvatarBundle ambiguous.
            if (!Container.HasBinding<ProfileAvatarBundle>())
                Container.BindInstance(profileAvatarBundle);

            Container.Bind<UserTypeSelectionMenuController>().FromComponentInHierarchy().AsSingle();
            Container.Bind<WelcomeBackMenuController>().FromComponentInHierarchy().AsSingle();
            Container.Bind<AvatarSelectionMenuController>().FromComponentInHierarchy().AsSingle();
            Container.Bind<JoinClassMenuController>().FromComponentInHierarchy().AsSingle();
            Container.Bind<UnconventionalOnboardingMenuController>().FromComponentInHierarchy().AsSingle();

            Container.BindInterfacesAndSelfTo<TeacherStudentLoginFlowController>().AsSingle();
        }
    }
}
