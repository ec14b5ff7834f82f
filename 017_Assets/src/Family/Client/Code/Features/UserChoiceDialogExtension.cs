/*
 * Builds parameter dictionaries for bool-result dialog requests, using the keys that
 * UserChoiceDialog reads. Every request carries "ok", the alerts leave out "cancel" and the
 * choices add it.
 */
using System;
using TellaRel.UserDialogSystem;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

namespace TellaRel.UserDialogSystem
{
	public static class UserChoiceDialogExtension
	{
		/// <summary>
		/// With no title argument, the "title" key is left out entirely.
		/// </summary>
		public static IObservable<bool> RequestAlert(this IUserDialogManager manager, string message, string ok)
		{
			return manager.Request<bool>(new System.Collections.Generic.Dictionary<string, object>
			{
				{ "message", message },
				{ "ok", ok }
			});
		}

		public static IObservable<bool> RequestAlert(this IUserDialogManager manager, string title, string message, string ok)
		{
			return manager.Request<bool>(new System.Collections.Generic.Dictionary<string, object>
			{
				{ "title", title },
				{ "message", message },
				{ "ok", ok }
			});
		}

		/// <summary>
		/// "closeButton" only needs to be present, and it makes the close button and the overlay
		/// answer false.
		/// </summary>
		public static IObservable<bool> RequestCancellableAlert(this IUserDialogManager manager, string message, string ok)
		{
			return manager.Request<bool>(new System.Collections.Generic.Dictionary<string, object>
			{
				{ "message", message },
				{ "ok", ok },
				{ "closeButton", true }
			});
		}

		/// <summary>
		/// The "cancel" key is added even when cancel is null.
		/// </summary>
		public static IObservable<bool> RequestChoice(this IUserDialogManager manager, string title, string message, string ok, string cancel = null)
		{
			return manager.Request<bool>(new System.Collections.Generic.Dictionary<string, object>
			{
				{ "title", title },
				{ "message", message },
				{ "ok", ok },
				{ "cancel", cancel }
			});
		}

		/// <summary>
		/// Passing progress as true makes the dialog show its Progress object.
		/// </summary>
		public static IObservable<bool> RequestChoice(this IUserDialogManager manager, string title, string message, string ok, string cancel, bool progress)
		{
			return manager.Request<bool>(new System.Collections.Generic.Dictionary<string, object>
			{
				{ "title", title },
				{ "message", message },
				{ "ok", ok },
				{ "cancel", cancel },
				{ "progress", progress }
			});
		}
	}
}
