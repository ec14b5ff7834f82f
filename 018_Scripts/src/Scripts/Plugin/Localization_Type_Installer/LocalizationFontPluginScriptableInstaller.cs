/*
 * Asset-based font plugin installer, creatable from the asset menu, whose bindings come from
 * running LocalizationFontInstaller on its container.
 */
using UnityEngine;
using Zenject;

namespace VALROVIA.Glocalization.Plugin
{
    [CreateAssetMenu(fileName = "LocalizationFontPluginScriptableInstaller", menuName = "TalreLin/Glocalization/Create LocalizationFontPluginScriptableInstaller", order = 1)]
    public class LocalizationFontPluginScriptableInstaller : LocalizationPluginScriptableInstaller<Font>
    {
        public override void InstallBindings()
        {
            LocalizationFontInstaller.Install(Container);
        }
    }
}
