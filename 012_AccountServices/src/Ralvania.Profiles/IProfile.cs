using System.Collections.Generic;

namespace Ralvania.Profiles
{
    public interface IProfile
    {
        string Id { get; }

        string Nickname { get; set; }

        // Free key/value data of the profile (avatar, culture, groups...), stored and synchronized with it
        IDictionary<string, string> Metadata { get; }
    }
}
