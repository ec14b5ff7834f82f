/*
 * Binds one application logger with the given settings unless an outer one is injected, then
 * resolves it at once so it exists during installation.
 */
using UnityEngine;
using Zenject;

namespace TalreLin.Diagnostics.Logs.Zenject {
	public class ApplicationLoggerInstaller : Installer<ApplicationLogger.Settings, ApplicationLoggerInstaller> {
		[InjectOptional] private TalreLin.Diagnostics.Logs.ApplicationLogger applicationLogger;
		private readonly ApplicationLogger.Settings settings;

		public ApplicationLoggerInstaller(ApplicationLogger.Settings settings) {
			this.settings = settings;
		}

		public override void InstallBindings() {
			// An inherited logger wins, and no second one is bound.
			if (applicationLogger != null) {
				Debug.Log("Using outer applicationLogger " + applicationLogger.GetType().FullName);
				return;
			}
			// These settings reach only the logger.
			Container.BindInstance(settings).WhenInjectedInto<ApplicationLogger>();
			Container.BindInterfacesAndSelfTo<ApplicationLogger>().AsSingle().NonLazy();
			Container.Resolve<IApplicationLogger>();
		}
	}
}
