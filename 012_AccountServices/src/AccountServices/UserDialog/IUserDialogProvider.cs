using System;

namespace TalreLin.AccountServices.UserDialog
{
    /// <summary>
    /// An user dialog provider will handle instantiating the view of an user dialog, and provide the
    /// view part of the asynchronous requests made to IUserDialogManager
    /// </summary>
    public interface IUserDialogProvider
    {
        /// <summary>
        /// RequestType exposes T, so the non-generic interface can still be matched by result type.
        /// </summary>
        Type RequestType { get; }
    }

    /// <summary>
    /// The generic form returns a typed observable for the same labels and args.
    /// </summary>
    public interface IUserDialogProvider<T> : IUserDialogProvider
    {
        IObservable<T> Request(string title, string message, string ok, string cancel, params object[] args);
    }

    /// <summary>
    /// A dialog view that displays one typed request and reports its answer.
    /// </summary>
    public interface IUserDialog<T> : IUserDialog
    {
        IObservable<T> DisplayRequest(string title, string message, string ok, string cancel, params object[] args);
    }
}
