/*
 * Registers and unregisters handlers of the application's pause and focus events.
 */
namespace TalreLin.ApplicationEvents
{
    public interface IApplicationEventManager
    {
        void Add(IApplicationEventHandler handler);

        void Remove(IApplicationEventHandler handler);
    }
}
