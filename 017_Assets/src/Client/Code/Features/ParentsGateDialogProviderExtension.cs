/*
 * Opens the parental gate dialog through IUserDialogManager with a localized title and message
 * from the TellaRel string table. The cancellable variant also passes a closeButton entry, which
 * makes the dialog show its close button and a clickable overlay.
 */
using System;
using TellaRel.UserDialogSystem;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

namespace TellaRel
{
	public static class ParentsGateDialogProviderExtension
	{
		const string TableReference = "TellaRel";

		static string Localize(string key)
		{
			return LocalizationSettings.StringDatabase.GetLocalizedString(TableReference, key);
		}

		//if localization is changed in runtime we should update rather than store as static
		static string Title => Localize("parents_gate_parents_only");
		static string Message => Localize("parents_gate_year_born");

		public static IObservable<ParentsGateDialogResult> RequestParentsGateDialog(this IUserDialogManager manager)
		{
			return manager.Request<ParentsGateDialogResult>(new System.Collections.Generic.Dictionary<string, object>
            {
                { "title", Title },
                { "message", Message }
            });
		}

		public static IObservable<ParentsGateDialogResult> RequestCancellableParentsGateDialog(this IUserDialogManager manager)
		{
			return manager.Request<ParentsGateDialogResult>(new System.Collections.Generic.Dictionary<string, object>
            {
                { "title", Title },
                { "message", Message },
                { "closeButton", true }
            });
		}
	}
}
