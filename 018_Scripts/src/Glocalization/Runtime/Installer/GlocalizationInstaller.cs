/*
 * Binds the locale settings and four managers into a Zenject container, each as a single instance
 * under its own type and interfaces.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace VALROVIA.Glocalization {
	public class GlocalizationInstaller : Installer<LocaleSettings, GlocalizationInstaller> {
		readonly LocaleSettings localeSettings = null;

		public GlocalizationInstaller(LocaleSettings localeSettings) {
			this.localeSettings = localeSettings;
		}

		public override void InstallBindings() {
			// Settings are bound only when none are bound yet and a non-null asset was passed, so
			// a container that already has settings keeps them.
			if (!Container.HasBinding<LocaleSettings>() && localeSettings) {
				Container.Bind<LocaleSettings>().FromInstance(localeSettings);
			}

			Container.BindInterfacesAndSelfTo<LocaleManager>().AsSingle();
			Container.BindInterfacesAndSelfTo<LocalizationModuleManager>().AsSingle();
			Container.BindInterfacesAndSelfTo<LocalizationManager>().AsSingle();
			Container.BindInterfacesAndSelfTo<LocalizerManager>().AsSingle();
		}
	}
}
