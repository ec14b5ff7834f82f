/*
 * Supplies the AppConfig that store links use for the running app.
 */
namespace com.talrelin.store
{
    public interface IAppConfigService
    {
        AppConfig GetCurrentAppConfig();
    }
}
