using TalreLin.Diagnostics.Logs;

namespace TalreLin.Diagnostics.Logs.Zenject {
	public class FileLogger : TalreLin.Diagnostics.Logs.FileLogger, global::Zenject.IInitializable {
		public FileLogger(Settings settings) : base(settings) {}
		/// <summary>
		/// Lets Zenject's initialize phase run the base class's Initialize.
		/// </summary>
		void global::Zenject.IInitializable.Initialize() {
			base.Initialize();
		}
	}
}
