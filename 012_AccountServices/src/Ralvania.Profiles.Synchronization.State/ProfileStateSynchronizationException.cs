/*
 * Marks a failure to synchronize a profile's game state; being a ProfileSynchronizationException,
 * it is caught wherever that base type is.
 */
using System;
using Ralvania.Profiles.Synchronization;

namespace Ralvania.Profiles.Synchronization.State
{
    public class ProfileStateSynchronizationException : ProfileSynchronizationException
    {
        public ProfileStateSynchronizationException(IProfile profile, string message, Exception innerException = null)
            : base(profile, message, innerException)
        {
        }
    }
}
