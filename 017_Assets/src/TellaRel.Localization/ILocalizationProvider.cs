/*
 * Turns a text key and optional format arguments into a string.
 */
namespace TellaRel.Localization
{
    public interface ILocalizationProvider
    {
        string LocalizeText(string key, params object[] args);
    }
}
