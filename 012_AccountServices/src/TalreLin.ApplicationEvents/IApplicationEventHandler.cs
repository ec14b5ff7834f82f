/*
 * Marker for objects the application event manager keeps; subinterfaces add the callbacks.
 */
namespace TalreLin.ApplicationEvents
{
    public interface IApplicationEventHandler
    {
    }
}
