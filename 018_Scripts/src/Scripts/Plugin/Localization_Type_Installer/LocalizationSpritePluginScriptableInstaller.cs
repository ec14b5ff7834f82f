/*
 * Asset-based sprite plugin installer, creatable from the asset menu, whose bindings come from
 * running LocalizationSpriteInstaller on its container.
 */
using UnityEngine;
using Zenject;

namespace VALROVIA.Glocalization.Plugin
{
    [CreateAssetMenu(fileName = "LocalizationSpritePluginScriptableInstaller", menuName = "TalreLin/Glocalization/Create LocalizationSpritePluginScriptableInstaller", order = 1)]
    public class LocalizationSpritePluginScriptableInstaller : LocalizationPluginScriptableInstaller<Sprite>
    {
        public override void InstallBindings()
        {
            LocalizationSpriteInstaller.Install(Container);
        }
    }
}
