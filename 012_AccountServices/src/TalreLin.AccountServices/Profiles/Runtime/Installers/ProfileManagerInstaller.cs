/*
 * Binds the profile manager as a singleton and also binds its storer unless the optional settings
 * turn storage off; when no settings are injected, storage stays on.
 */
using Ralvania.Profiles;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Installers
{
    public class ProfileManagerInstaller : Installer<ProfileManagerInstaller>
    {
        [System.Serializable]
        public class Settings
        {
            public bool storageEnabled = true;
        }

        [InjectOptional]
        private Settings settings;

        public override void InstallBindings()
        {
            // Falls back to the defaults so the check below never sees null.
            settings = settings ?? new Settings();

            Container.BindInterfacesAndSelfTo<ProfileManager>().AsSingle();

            if (settings.storageEnabled)
            {
                Container.BindInterfacesAndSelfTo<ProfileManagerStorer>().AsSingle();
            }
        }
    }
}
