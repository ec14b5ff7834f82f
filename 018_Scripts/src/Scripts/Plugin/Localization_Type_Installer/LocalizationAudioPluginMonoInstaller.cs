/*
 * Scene installer plugin for audio clips that runs LocalizationAudioClipInstaller on its
 * container.
 */
using UnityEngine;
using Zenject;

namespace VALROVIA.Glocalization.Plugin
{
    public class LocalizationAudioPluginMonoInstaller : LocalizationPluginMonoInstaller<AudioClip>
    {
        public override void InstallBindings()
        {
            LocalizationAudioClipInstaller.Install(Container);
        }
    }
}
