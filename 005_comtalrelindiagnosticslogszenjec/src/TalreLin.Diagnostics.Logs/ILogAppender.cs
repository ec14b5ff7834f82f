/*
 * A sink that receives each Unity log message with its stack trace and type.
 */
using UnityEngine;

namespace TalreLin.Diagnostics.Logs {
	public interface ILogAppender {
		void Append(string condition, string stackTrace, LogType type);
	}
}
