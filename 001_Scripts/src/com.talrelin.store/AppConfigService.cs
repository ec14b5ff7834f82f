using UnityEngine;

namespace com.talrelin.store
{
    // The running app, as the player settings name it
    public class AppConfigService : IAppConfigService
    {
        private AppConfig current;

        public AppConfig GetCurrentAppConfig()
        {
            if (current == null)
            {
                current = AppConfig.Create(Application.productName, Application.identifier);
            }

            return current;
        }
    }
}
