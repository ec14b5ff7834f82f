using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace TalreLin.Diagnostics.Logs {
	// Appends the log to filePath/application.log under Application.persistentDataPath. A message that would take the
	// file past maxSize bytes starts a new file; the previous one is kept as application-prev.log.
	public class FileLogger : ILogAppender {
		[Serializable]
		public class Settings {
			public int maxSize;
			public string filePath;
		}

		private readonly Settings settings;
		private string path;

		public FileLogger(Settings settings) {
			this.settings = settings;
		}

		protected void Initialize() {
			if (path != null) {
				return;
			}
			string folder = Path.Combine(Application.persistentDataPath, settings.filePath);
			Directory.CreateDirectory(folder);
			path = Path.Combine(folder, "application.log");
		}

		public void Append(string condition, string stackTrace, LogType type) {
			Initialize();
			string entry = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{type}] {condition}\n";
			if (type == LogType.Exception && !string.IsNullOrEmpty(stackTrace)) {
				entry += stackTrace + "\n";
			}
			var file = new FileInfo(path);
			if (file.Exists && file.Length + Encoding.UTF8.GetByteCount(entry) > settings.maxSize) {
				File.Move(path, Path.Combine(file.DirectoryName, "application-prev.log"), true);
			}
			File.AppendAllText(path, entry);
		}
	}
}
