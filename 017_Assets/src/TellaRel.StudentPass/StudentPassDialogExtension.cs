/*
 * Builds the student pass alerts and the sign-in choice on an IUserDialogManager. Each text is
 * looked up in the TellaRel string table of Unity Localization at the moment the request is built.
 * Every alert has a single ok button, and the sign-in choice also has a cancel button.
 */
using System;
using TellaRel.UserDialogSystem;
using UnityEngine.Localization.Settings;

namespace TellaRel.StudentPass
{
    public static class StudentPassDialogExtension
    {
        const string TableReference = "TellaRel";

        /// <summary>
        /// Looks the key up in the TellaRel table for the currently selected locale on every call,
        /// so texts follow a change of language.
        /// </summary>
        static string Localize(string key)
        {
            return LocalizationSettings.StringDatabase.GetLocalizedString(TableReference, key);
        }

        /// <summary>
        /// The title and message are passed as given and are not localized; only the ok button text
        /// is looked up.
        /// </summary>
        public static IObservable<bool> RequestStudentPassErrorAlert(this IUserDialogManager manager, string title, string message)
        {
            return manager.RequestAlert(title, message, Localize("ok"));
        }

        /// <summary>
        /// A sign-in prompt with a sign-in button and a cancel button, all four texts localized.
        /// </summary>
        public static IObservable<bool> RequestStudentPassSignInChoice(this IUserDialogManager manager)
        {
            return manager.RequestChoice(
                Localize("student_pass_sign_in_title"),
                Localize("student_pass_sign_in_message"),
                Localize("student_pass_sign_in"),
                Localize("cancel"));
        }

        /// <summary>
        /// The keys follow the pattern student_pass_error_&lt;case&gt;_title and _message, the same
        /// suffixes StudentPassException adds to its base key.
        /// </summary>
        public static IObservable<bool> RequestStudentPassMissingAccessToFeatureError(this IUserDialogManager manager)
        {
            return manager.RequestAlert(
                Localize("student_pass_error_missing_feature_title"),
                Localize("student_pass_error_missing_feature_message"),
                Localize("ok"));
        }

        public static IObservable<bool> RequestStudentPassExpiredError(this IUserDialogManager manager)
        {
            return manager.RequestAlert(
                Localize("student_pass_error_expired_title"),
                Localize("student_pass_error_expired_message"),
                Localize("ok"));
        }

        public static IObservable<bool> RequestStudentPassAccessNotFoundError(this IUserDialogManager manager)
        {
            return manager.RequestAlert(
                Localize("student_pass_error_not_found_title"),
                Localize("student_pass_error_not_found_message"),
                Localize("ok"));
        }
    }
}
