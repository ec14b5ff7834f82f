/*
 * Serializable container with a single user field.
 */
using System;

namespace TellaRel.Service
{
    [Serializable]
    public class AuthenticateData
    {
        public User user;
    }
}
