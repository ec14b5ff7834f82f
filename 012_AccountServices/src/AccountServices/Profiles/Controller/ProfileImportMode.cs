/*
 * Names two profile import modes, a single profile or multiple profiles.
 */
namespace TalreLin.AccountServices.Profiles.Controller
{
    public enum ProfileImportMode
    {
        Single,
        Multiple
    }
}
