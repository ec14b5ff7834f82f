namespace com.talrelin.store
{
    // An app's page on the store (Google Play's, which opens in a browser on every platform)
    public class StoreService : IStoreService
    {
        private const string appPageUrl = "https://play.google.com/store/apps/details?id=";

        public string GetAppPageUrl(AppConfig app)
        {
            return appPageUrl + app.GetBundleId();
        }
    }
}
