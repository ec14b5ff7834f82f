/*
 * Scene installer plugin for fonts that runs LocalizationFontInstaller on its container.
 */
using UnityEngine;
using Zenject;

namespace VALROVIA.Glocalization.Plugin
{
    public class LocalizationFontPluginMonoInstaller : LocalizationPluginMonoInstaller<Font>
    {
        public override void InstallBindings()
        {
            LocalizationFontInstaller.Install(Container);
        }
    }
}
