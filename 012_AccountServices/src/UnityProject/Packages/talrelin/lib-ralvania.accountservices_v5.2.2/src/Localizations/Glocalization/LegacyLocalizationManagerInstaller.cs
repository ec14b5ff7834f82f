/*
 * Two ways to bind LegacyLocalizationManager: one from code and one as a scene component. NonLazy
 * creates it when the container starts, so its static accessors become ready.
 */
using Zenject;

namespace TalreLin.AccountServices.Localization
{
    public class LegacyLocalizationManagerInstaller : Installer<LegacyLocalizationManagerInstaller>
    {
        public override void InstallBindings()
        {
            Container.Bind<LegacyLocalizationManager>().ToSelf().AsSingle().NonLazy();
        }
    }
    
    public class LegacyLocalizationManagerMonoInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<LegacyLocalizationManager>().ToSelf().AsSingle().NonLazy();
        }
    }
}
