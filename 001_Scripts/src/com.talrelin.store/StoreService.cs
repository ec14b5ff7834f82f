namespace com.talrelin.store
{
    public class StoreService : IStoreService
    {
        private const string appPageUrl = "https://play.google.com/store/apps/details?id=";

        public string GetAppPageUrl(AppConfig app)
        {
            return appPageUrl + app.GetBundleId();
        }
    }
}
