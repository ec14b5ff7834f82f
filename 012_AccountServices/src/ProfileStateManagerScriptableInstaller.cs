/*
 * Binds the factory that creates a profile state manager for each profile session.
 */
using Ralvania.Profiles.Session;
using Ralvania.Profiles.Synchronization.State;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.Installers
{
    /// <summary>
    /// Non-generic base that gives every state installer the same component type, whatever T is.
    /// </summary>
    public abstract class ProfileStateManagerScriptableInstaller : StandaloneScriptableInstaller<IFactory<IProfileSession, IProfileStateManager>>
    {
    }

    public abstract class ProfileStateManagerScriptableInstaller<T> : ProfileStateManagerScriptableInstaller where T : IProfileStateManager
    {
        public override void InstallBindings()
        {
            Container.BindIFactory<IProfileSession, IProfileStateManager>().To<T>().AsSingle();
        }
    }
}
