using Zenject;

namespace TalreLin.AccountServices.Profiles.Installers
{
    /// <summary>
    /// Wrapper class for installing <see cref="ProfileSettingsPatcher"/>.
    /// </summary>
    public class ProfileAvatarPatcherInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            // Only interfaces are bound, with a single shared patcher per container.
            Container.BindInterfacesTo<ProfileSettingsPatcher>().AsSingle();
        }
    }
}
