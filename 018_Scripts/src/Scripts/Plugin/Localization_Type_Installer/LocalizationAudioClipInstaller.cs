/*
 * Zenject installer that binds every interface of LocalizationAudioClipManager to one shared
 * instance.
 */
using UnityEngine;
using Zenject;

namespace VALROVIA.Glocalization.Plugin
{
    public class LocalizationAudioClipInstaller : Installer<LocalizationAudioClipInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesTo<LocalizationAudioClipManager>().AsSingle();
        }
    }
}
