/*
 * Builds the store page link for a given app config.
 */
namespace com.talrelin.store
{
    public interface IStoreService
    {
        string GetAppPageUrl(AppConfig app);
    }
}
