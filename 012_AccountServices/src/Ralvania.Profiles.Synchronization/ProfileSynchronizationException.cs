/*
 * Error from profile synchronization, carrying the profile it concerns, or null when it concerns
 * the profiles as a whole.
 */
using System;

namespace Ralvania.Profiles.Synchronization
{
    public class ProfileSynchronizationException : Exception
    {
        public ProfileSynchronizationException(IProfile profile, string message, Exception innerException = null)
            : base(message, innerException)
        {
            Profile = profile;
        }

        public IProfile Profile { get; }
    }
}
