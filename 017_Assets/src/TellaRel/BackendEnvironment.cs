/*
 * The backend environments a build can target, including a stub.
 */
namespace TellaRel
{
    public enum BackendEnvironment
    {
        production,
        qa,
        experimental,
        stage,
        stub
    }
}
