using ModestTree;
using UnityEngine;
using Zenject;
using VALROVIA.Glocalization.Plugin;

namespace VALROVIA.Glocalization {
	/// <summary>
	/// Base class for scriptable plugin installers.
	/// </summary>
	/// <remarks>
	/// Convenient for managing plugin installation in <see cref="GlocalizationScriptableInstaller"/>.
	/// Implementation of this class is an <see cref="ILocalizationPlugin"/>.
	/// </remarks>
	/// <seealso cref="ScriptableObjectInstaller"/>
	/// <seealso cref="LocalizationPluginScriptableInstaller{T}"/>
	public abstract class LocalizationPluginScriptableInstaller : ScriptableObjectInstaller, ILocalizationPlugin {
		/// <summary>
		/// Runs at a local container scope.
		/// </summary>
		/// <param name="container">The scene local container.</param>
		public abstract void Install(DiContainer container);
	}

	/// <summary>
	/// Specialization class for loader plugins.
	/// 
	/// The plugin type T defines common binding of ILocalizationTypeManager for each loader types, thus all implementation of this plugin installer class type must install a corresponding
	/// ILocalizationTypeManager binding, as checked by
	/// <see cref="LocalizationPluginScriptableInstaller{T}.Install(DiContainer)"/>'s assertion.
	/// </summary>
	/// <typeparam name="T">An ILocalizationTypeManager type defintion.</typeparam>
	/// <seealso cref="LocalizationPluginScriptableInstaller"/>
	public abstract class LocalizationPluginScriptableInstaller<T> : LocalizationPluginScriptableInstaller {
		/// <summary>
		/// Redeclared abstract so that every loader plugin must supply its own bindings.
		/// </summary>
		public abstract override void InstallBindings();

		/// <summary>
		/// The order is inject, then install, then verify. Without the injection, InstallBindings
		/// would have no Container to bind into.
		/// </summary>
		public override void Install(DiContainer container) {
			container.Inject(this);

			InstallBindings();

			// Every loader plugin must leave an ILocalizationTypeManager<T> binding behind, or
			// this assertion fails.
			Assert.That(Container.HasBinding(typeof(ILocalizationTypeManager<T>)));
		}
	}
}
