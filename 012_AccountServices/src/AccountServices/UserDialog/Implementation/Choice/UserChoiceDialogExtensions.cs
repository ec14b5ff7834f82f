/*
 * Shorthands that ask an IUserDialogManager for a bool dialog. The second overload passes the
 * progress flag as the extra argument that UserChoiceDialog reads to show its progress view.
 */
#nullable enable
using System;

namespace TalreLin.AccountServices.UserDialog.Choice
{
    public static class UserChoiceDialogExtension
    {
        public static IObservable<bool> RequestChoice(this IUserDialogManager manager, string title, string message, string ok, string cancel)
        {
            return manager.Request<bool>(title, message, ok, cancel);
        }

        public static IObservable<bool> RequestChoice(this IUserDialogManager manager, string title, string message, string ok, string cancel, bool progress)
        {
            return manager.Request<bool>(title, message, ok, cancel, progress);
        }
    }
}
