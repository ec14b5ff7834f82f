#nullable enable
using System;

namespace TalreLin.AccountServices.UserDialog.Choice
{
    public static class UserChoiceDialogExtensions
    {
        /// <summary>A choice with one answer: the user can only acknowledge the message.</summary>
        public static IObservable<bool> RequestChoice(this IUserDialogManager manager, string? title, string message, string ok)
        {
            return manager.Request<bool>(title!, message, ok, null!);
        }
    }
}
