using System;

namespace VALROVIA.Backend.OAuth
{
    /// <summary>
    /// The settings an <see cref="IOAuthManager"/> works with: those of 008's OAuth client.
    /// </summary>
    [Serializable]
    public class OAuthSettings : Ralvania.OAuth.OAuthSettings
    {
    }
}
