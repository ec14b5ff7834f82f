/*
 * An empty class: it holds no data and defines no behavior.
 */
namespace TellaRel
{
    public class ScreenCompletion
    {
    }
}
