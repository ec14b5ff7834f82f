/*
 * Zenject installer that binds the text manager and the properties-file parser, each as one shared
 * instance under every interface it implements.
 */
using UnityEngine;
using Zenject;

namespace VALROVIA.Glocalization.Plugin
{
    public class LocalizationTextInstaller : Installer<LocalizationTextInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesTo<LocalizationTextManager>().AsSingle();
            Container.BindInterfacesTo<LocalizationTextBundleDotPropertiesParser>().AsSingle();
        }
    }
}
