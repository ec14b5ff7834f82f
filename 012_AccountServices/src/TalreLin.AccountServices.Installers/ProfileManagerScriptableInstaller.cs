using Ralvania.Profiles.Synchronization;

namespace TalreLin.AccountServices.Installers
{
    /// <summary>
    /// Installs the profile manager and the manager of the profiles' play sessions.
    /// </summary>
    public abstract class ProfileManagerScriptableInstaller : StandaloneScriptableInstaller<ISyncProfileManager>
    {
        public override void InstallBindings()
        {
            InstallProfileManager();
            InstallProfileSessionManager();
        }

        protected abstract void InstallProfileManager();

        protected abstract void InstallProfileSessionManager();
    }
}
