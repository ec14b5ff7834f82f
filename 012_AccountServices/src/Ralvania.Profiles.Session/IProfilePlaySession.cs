/*
 * A profile's play session, which can be paused and resumed.
 */
namespace Ralvania.Profiles.Session
{
    public interface IProfilePlaySession
    {
        IProfile Profile { get; }

        bool Paused { get; }

        void Pause();

        void Resume();
    }
}
