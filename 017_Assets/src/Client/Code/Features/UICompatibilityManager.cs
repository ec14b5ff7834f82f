/*
 * Keeps a set of distinct source objects that currently want a UI modal shown. An optional command
 * runs when the set goes from empty to non-empty, and another runs when it becomes empty again.
 * Several callers can therefore overlap their modals while the before and after commands run once
 * around the whole span.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using TalreLin.Commands;
using TalreLin.Core;
using UnityEngine;

namespace TellaRel
{
	public class UICompatibilityManager
	{
		public IEnumerable<object> Sources { get { return sources; } }

		readonly List<object> sources = new List<object>();
		readonly CommandScriptableObject beforeShowUIModalCommand;
		readonly CommandScriptableObject afterClosingUIModalCommand;

		public UICompatibilityManager(CommandScriptableObject beforeShowUIModalCommand, CommandScriptableObject afterClosingUIModalCommand)
		{
			this.beforeShowUIModalCommand = beforeShowUIModalCommand;
			this.afterClosingUIModalCommand = afterClosingUIModalCommand;
		}

		public async UniTask ShowUIModal(object source, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken), IProgress<float> progress = null)
		{
			if(!sources.Contains(source))
			{
				// The before command is awaited before the source is recorded; a source that is
				// already present changes nothing.
				if(sources.Count == 0 && beforeShowUIModalCommand != null)
				{
					await beforeShowUIModalCommand.Execute(cancellationToken, progress);
				}

				sources.Add(source);
				Log($"Added source: {source.ToString()}", Color.green);
			}

			Log($"{nameof(ShowUIModal)} sources: {sources.Count}", Color.cyan);
		}

		public async UniTask CloseUIModal(object source, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken), IProgress<float> progress = null)
		{
			if(sources.Contains(source))
			{
				sources.Remove(source);
				Log($"Removed source: {source.ToString()}", Color.red);
			}

			// This runs whenever the set is empty, even if the given source was never registered.
			if(sources.Count == 0 && afterClosingUIModalCommand != null)
			{
				await afterClosingUIModalCommand.Execute(cancellationToken, progress);
			}

			Log($"{nameof(CloseUIModal)} sources: {sources.Count}", Color.magenta);
		}

		void Log(string message, Color color)
		{
			// Each colour channel becomes two hex digits, so Color.green gives <color=#00FF00>.
			Debug.Log($"<color=#{(byte)(color.r * 255f):X2}{(byte)(color.g * 255f):X2}{(byte)(color.b * 255f):X2}>{message}</color>");
		}
	}
}
