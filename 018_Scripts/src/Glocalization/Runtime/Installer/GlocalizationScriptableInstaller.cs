using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;
using VALROVIA.Glocalization.Plugin;

namespace VALROVIA.Glocalization {
	/// <summary>
	/// This installer is in charge of setting up Glocalization components.
	/// </summary>
	/// <remarks>
	/// This installer is convenient for managing the installation of plugins. Simply add a plugin installer to the plugin list of this installer.
	/// 
	/// Any plugin can be bound through this installer.
	/// Additional plugins can be registered by using the <see cref="ILocalizationPlugin"/> interface which describes the common functionality for plugin loading.
	/// Plugins must implement their installer by inheriting from <see cref="ILocalizationPlugin"/> and calling <see cref="ILocalizationPlugin.Install"/> on any <see cref="Installer"/>.
	/// </remarks>
	/// <seealso cref="ScriptableObjectInstaller"/>
	/// <seealso cref="LocalizationPluginScriptableInstaller"/>
	[CreateAssetMenu(fileName = "GlocalizationScriptableInstaller", menuName = "TalreLin/Glocalization/Create GlocalizationScriptableInstaller", order = 0)]
	public class GlocalizationScriptableInstaller : ScriptableObjectInstaller<GlocalizationScriptableInstaller> {
		/// <summary>
		/// Optional injection lets a bound LocaleSettings take the place of this serialized one
		/// once Install has injected this asset.
		/// </summary>
		[InjectOptional] [SerializeField] LocaleSettings settings = null;
		/// <summary>
		/// Each entry is installed in list order after the core bindings. An empty list installs
		/// only the core.
		/// </summary>
		[SerializeField] List<LocalizationPluginScriptableInstaller> plugins;
		public override void InstallBindings() {
			GlocalizationInstaller.Install(Container, settings);

			// Installing plugins
			foreach (var plugin in plugins) {
				plugin.Install(Container);
			}
		}

		/// <summary>
		/// Entry point used when this asset is installed by hand rather than by a context.
		/// </summary>
		public void Install(DiContainer container) {
			// Injection must come first: it supplies this asset's Container and any bound
			// LocaleSettings, and InstallBindings reads both.
			container.Inject(this);

			InstallBindings();
		}
	}
}
