/*
 * The constructor subscribes to Application.logMessageReceived. Deferred messages queue in arrival
 * order until Initialize replays them once to every appender and turns on direct appending; a
 * second call does nothing. The queue is also the lock, so a replay and an incoming message cannot
 * interleave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TalreLin.Diagnostics.Logs {
	// Hands every message of Unity's log to its appenders; with defer, it keeps them until Initialize.
	public class ApplicationLogger : IApplicationLogger {
		[Serializable]
		public class Settings {
			public bool defer;
		}

		private readonly List<(string condition, string stackTrace, LogType type)> deferred = new List<(string, string, LogType)>();
		private bool initialized;

		public IEnumerable<ILogAppender> LogAppenders { get; }

		public ApplicationLogger(IEnumerable<ILogAppender> logAppenders, Settings settings) {
			// A copy; null gives no appenders.
			LogAppenders = logAppenders?.ToList() ?? new List<ILogAppender>();
			// Null settings mean no deferring.
			initialized = settings == null || !settings.defer;
			Application.logMessageReceived += OnLogMessageReceived;
		}

		protected void Initialize() {
			lock (deferred) {
				if (initialized) {
					return;
				}
				initialized = true;
				foreach (var (condition, stackTrace, type) in deferred) {
					Append(condition, stackTrace, type);
				}
				deferred.Clear();
			}
		}

		private void OnLogMessageReceived(string condition, string stackTrace, LogType type) {
			lock (deferred) {
				if (initialized) {
					Append(condition, stackTrace, type);
				} else {
					deferred.Add((condition, stackTrace, type));
				}
			}
		}

		private void Append(string condition, string stackTrace, LogType type) {
			foreach (ILogAppender appender in LogAppenders) {
				appender.Append(condition, stackTrace, type);
			}
		}
	}
}
