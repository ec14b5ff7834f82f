/*
 * Asset-based audio clip plugin installer, creatable from the asset menu, whose bindings come from
 * running LocalizationAudioClipInstaller on its container.
 */
using UnityEngine;
using Zenject;

namespace VALROVIA.Glocalization.Plugin
{
    [CreateAssetMenu(fileName = "LocalizationAudioPluginScriptableInstaller", menuName = "TalreLin/Glocalization/Create LocalizationAudioPluginScriptableInstaller", order = 1)]
    public class LocalizationAudioPluginScriptableInstaller : LocalizationPluginScriptableInstaller<AudioClip>
    {
        public override void InstallBindings()
        {
            LocalizationAudioClipInstaller.Install(Container);
        }
    }
}
