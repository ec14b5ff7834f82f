using Cysharp.Threading.Tasks;

namespace Ralvania.Profiles.Session
{
    public interface IProfileSession
    {
        IProfile Profile { get; }

        IProfilePlaySession PlaySession { get; }

        bool IsPlaying();

        // Opens the play session in place, for a scene that is already loaded
        IProfilePlaySession Setup();

        UniTask<IProfilePlaySession> Start();

        UniTask<IProfilePlaySession> Reload();

        UniTask<IProfilePlaySession> Quit();

        UniTask<IProfilePlaySession> TearDown();
    }
}
