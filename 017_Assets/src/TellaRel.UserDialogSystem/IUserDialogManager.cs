/*
 * Requests a dialog whose answer has type T, configured by named parameters.
 */
using System;
using System.Collections.Generic;

namespace TellaRel.UserDialogSystem
{
    public interface IUserDialogManager
    {
        IObservable<T> Request<T>(Dictionary<string, object> parameters);
    }
}
