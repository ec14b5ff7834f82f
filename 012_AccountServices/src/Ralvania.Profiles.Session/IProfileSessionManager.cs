/*
 * Per-profile sessions: finding or creating a profile's session, the current one, whether a
 * profile is playing, and starting or quitting its play.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;

namespace Ralvania.Profiles.Session
{
    public interface IProfileSessionManager
    {
        IEnumerable<IProfileSession> Sessions { get; }

        IProfileSession GetCurrent();

        IProfileSession GetOrCreate(IProfile profile);

        bool IsPlaying(IProfile profile);

        UniTask<IProfileSession> Start(IProfile profile);

        UniTask<IProfileSession> Quit(IProfile profile);
    }
}
