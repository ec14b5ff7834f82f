/*
 * Exposes the configured app catalog string as a read-only property.
 */
namespace TalreLin.AccountServices.AppCatalog
{
    public interface IAppCatalogSettings
    {
        string AppCatalog { get; }
    }
}
