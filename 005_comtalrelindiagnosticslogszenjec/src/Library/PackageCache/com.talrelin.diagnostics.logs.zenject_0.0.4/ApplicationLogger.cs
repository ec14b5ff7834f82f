/*
 * Wraps the base application logger for Zenject, which calls the base Initialize through its
 * initializable pass, passing appenders and settings straight to the base.
 */
using System.Collections.Generic;
using TalreLin.Diagnostics.Logs;
using Zenject;

namespace TalreLin.Diagnostics.Logs.Zenject {
	public class ApplicationLogger : TalreLin.Diagnostics.Logs.ApplicationLogger, IApplicationLogger, global::Zenject.IInitializable {
		public ApplicationLogger(IEnumerable<ILogAppender> logAppenders, Settings settings) : base(logAppenders, settings) {}

		/// <summary>
		/// Explicit, so this Initialize is reachable only through the Zenject interface.
		/// </summary>
		void global::Zenject.IInitializable.Initialize() {
			base.Initialize();
		}
	}
}
