/*
 * Both dialogs open an app's store page, built by the store service, through the system's URL
 * handler. The rate dialog uses the running app's config, so the app rates itself.
 */
using UnityEngine;

namespace com.talrelin.store
{
    // The parent zone's store links: rate this app, buy another app of the studio
    public class RateApp
    {
        private readonly IStoreService storeService;
        private readonly IAppConfigService appConfigService;

        public RateApp(IStoreService storeService, IAppConfigService appConfigService)
        {
            this.storeService = storeService;
            this.appConfigService = appConfigService;
        }

        public void OpenRateDialog()
        {
            Application.OpenURL(storeService.GetAppPageUrl(appConfigService.GetCurrentAppConfig()));
        }

        public bool CanBuyApp(AppConfig app)
        {
            // Compares bundle ids, so the running app is never offered for purchase.
            return app.GetBundleId() != appConfigService.GetCurrentAppConfig().GetBundleId();
        }

        public void OpenBuyAppDialog(AppConfig app)
        {
            Application.OpenURL(storeService.GetAppPageUrl(app));
        }
    }
}
