/*
 * Zenject installer that binds every interface of LocalizationSpriteManager to one shared
 * instance.
 */
using UnityEngine;
using Zenject;

namespace VALROVIA.Glocalization.Plugin
{
    public class LocalizationSpriteInstaller : Installer<LocalizationSpriteInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesTo<LocalizationSpriteManager>().AsSingle();
        }
    }
}
