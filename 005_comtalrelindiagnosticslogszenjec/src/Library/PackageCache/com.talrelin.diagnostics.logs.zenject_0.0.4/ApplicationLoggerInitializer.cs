/*
 * Calls Initialize on the injected application logger immediately, while bindings are being
 * installed.
 */
using Zenject;

namespace TalreLin.Diagnostics.Logs.Zenject {
	public class ApplicationLoggerInitializer : Installer<ApplicationLoggerInitializer> {
		[Inject] private IApplicationLogger applicationLogger;

		public override void InstallBindings() {
			((IInitializable)applicationLogger).Initialize();
		}
	}
}
