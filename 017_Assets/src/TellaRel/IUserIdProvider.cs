/*
 * Gives the user id or a default, and announces changes.
 */
using System;

namespace TellaRel
{
    public interface IUserIdProvider
    {
        event Action<string> OnUserIdModified;

        string GetUserIdOrDefault();
    }
}
