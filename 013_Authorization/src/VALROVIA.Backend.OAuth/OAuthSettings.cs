using System;

namespace VALROVIA.Backend.OAuth
{
    /// <summary>
    /// The settings an <see cref="IOAuthManager"/> works with.
    /// </summary>
    [Serializable]
    public class OAuthSettings
    {
    }
}
