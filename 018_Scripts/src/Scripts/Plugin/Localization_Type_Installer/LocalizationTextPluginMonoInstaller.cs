/*
 * Scene installer plugin for text that runs LocalizationTextInstaller on its container.
 */
using UnityEngine;
using Zenject;

namespace VALROVIA.Glocalization.Plugin
{
    public class LocalizationTextPluginMonoInstaller : LocalizationPluginMonoInstaller<string>
    {
        public override void InstallBindings()
        {
            LocalizationTextInstaller.Install(Container);
        }
    }
}
