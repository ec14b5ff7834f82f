using Ralvania.Synchronization;

namespace Ralvania.Profiles
{
    // Its metadata is the profile's free key/value data (avatar, culture, groups...), stored and synchronized with it
    public interface IProfile : IMetadataHolder
    {
        string Id { get; }

        string Nickname { get; set; }
    }
}
