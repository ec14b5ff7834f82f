using System;
using valrovia.ViewSystem;

namespace TalreLin.AccountServices.UserDialog
{
    /// <summary>
    /// An user dialog provide the view part of the asynchronous request made on IUserDialogManager
    /// </summary>
    public interface IUserDialog : IView, IDisposable
    {
        /// <summary>
        /// The interface extends IDisposable, so owners must dispose their dialogs.
        /// </summary>
        bool IsWaitingForUser { get; }
        bool Cancellable { get; }
    }
}
