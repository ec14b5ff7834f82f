using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;
using VALROVIA.Glocalization.Plugin;

namespace VALROVIA.Glocalization {
	/// <summary>
	/// This installer is in charge of setting up glocalization components.
	/// </summary>
	/// <remarks>
	/// Any type of plugin can be bound through this installer.
	/// Additional plugins can be registered by using the <see cref="ILocalizationPlugin"/> interface which defines the common functionality for plugin loading.
	/// Plugins must implement their installer by inheriting from <see cref="ILocalizationPlugin"/> and calling <see cref="ILocalizationPlugin.Install"/> on any <see cref="Installer"/>.
	/// Plugins are installed from the components of the same game object as this installer.
	/// </remarks>
	public class GlocalizationMonoInstaller : MonoInstaller {
		
		/// <summary>
		/// A LocaleSettings injected from the container takes the place of the serialized asset.
		/// Injection is optional, so without a binding this installer falls back to its own field.
		/// </summary>
		[InjectOptional] [SerializeField] LocaleSettings localeSettings = null;


		/// <summary>
		/// The Handles all plugin installation and Glocalization components bindings.
		/// 
		/// Runs at scene context construction.
		/// </summary>
		public override void InstallBindings() {
			// Core bindings are installed before any plugin, so plugins can rely on the managers
			// being bound.
			GlocalizationInstaller.Install(Container, localeSettings);

			// Installing plugins
			foreach(ILocalizationPlugin plugin in GetComponents<ILocalizationPlugin>()) {
				// Plugins come from components on this same GameObject, in component order. A
				// GameObject without plugins installs only the core bindings.
				plugin.Install(Container);
			}
		}
	}
}
