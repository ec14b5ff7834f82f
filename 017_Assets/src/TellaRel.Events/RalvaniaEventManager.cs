/*
 * Declares a class that has no fields, properties or methods.
 */
namespace TellaRel.Events
{
    public class RalvaniaEventManager
    {
    }
}
