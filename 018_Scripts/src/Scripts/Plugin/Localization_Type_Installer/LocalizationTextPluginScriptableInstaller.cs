/*
 * Asset-based text plugin installer, creatable from the asset menu, whose bindings come from
 * running LocalizationTextInstaller on its container.
 */
using UnityEngine;
using Zenject;

namespace VALROVIA.Glocalization.Plugin
{
    [CreateAssetMenu(fileName = "LocalizationTextPluginScriptableInstaller", menuName = "TalreLin/Glocalization/Create LocalizationTextPluginScriptableInstaller", order = 1)]
    public class LocalizationTextPluginScriptableInstaller : LocalizationPluginScriptableInstaller<string>
    {
        public override void InstallBindings()
        {
            LocalizationTextInstaller.Install(Container);
        }
    }
}
