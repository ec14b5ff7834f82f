/*
 * Binds a file logger unless an outer one is injected, then installs an application logger with
 * deferred settings into the same container.
 */
using UnityEngine;
using Zenject;

namespace TalreLin.Diagnostics.Logs.Zenject {
	public class FileLoggerInstaller : Installer<FileLogger.Settings, FileLoggerInstaller> {
		[InjectOptional] private TalreLin.Diagnostics.Logs.FileLogger fileLogger;
		private readonly FileLogger.Settings settings;

		public FileLoggerInstaller(FileLogger.Settings settings) {
			this.settings = settings;
		}

		public override void InstallBindings() {
			if (fileLogger != null) {
				Debug.Log("Using outer fileLogger " + fileLogger.GetType().FullName);
				return;
			}
			// The settings go in as constructor arguments.
			Container.BindInterfacesAndSelfTo<FileLogger>().AsSingle().WithArguments(settings);
			// An outer file logger also skips this application logger install.
			ApplicationLoggerInstaller.Install(Container, new ApplicationLogger.Settings {
				defer = true
			});
		}
	}
}
