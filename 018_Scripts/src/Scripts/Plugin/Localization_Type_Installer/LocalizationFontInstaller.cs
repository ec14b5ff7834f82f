/*
 * Zenject installer that binds every interface of LocalizationFontManager to one shared instance.
 */
using UnityEngine;
using Zenject;

namespace VALROVIA.Glocalization.Plugin
{
    public class LocalizationFontInstaller : Installer<LocalizationFontInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesTo<LocalizationFontManager>().AsSingle();
        }
    }
}
