/*
 * Declares an empty settings class with no members or behaviour.
 */
namespace TalreLin.BigNumbers.App
{
    public class AppSettings
    {

    }
}
