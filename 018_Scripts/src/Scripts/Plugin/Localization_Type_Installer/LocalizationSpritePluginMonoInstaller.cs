/*
 * Scene installer plugin for sprites that runs LocalizationSpriteInstaller on its container.
 */
using UnityEngine;
using Zenject;

namespace VALROVIA.Glocalization.Plugin
{
    public class LocalizationSpritePluginMonoInstaller : LocalizationPluginMonoInstaller<Sprite>
    {
        public override void InstallBindings()
        {
            LocalizationSpriteInstaller.Install(Container);
        }
    }
}
