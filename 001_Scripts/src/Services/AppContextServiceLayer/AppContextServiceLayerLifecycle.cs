/*
 * Publishes the container's service layer through the static AppContextLayerHelper.implementation
 * while the container lives. Initialize sets it and Dispose clears it to null, so static readers
 * see null outside that window.
 */
using System;
using Zenject;

namespace TalreLin.BigNumbers.App
{
    public class AppContextServiceLayerLifecycle : IInitializable, IDisposable
    {
        private readonly IAppContextServiceLayer appContextServiceLayer;

        public AppContextServiceLayerLifecycle(IAppContextServiceLayer appContextServiceLayer)
        {
            this.appContextServiceLayer = appContextServiceLayer;
        }

        public void Initialize()
        {
            AppContextLayerHelper.implementation = appContextServiceLayer;
        }

        public void Dispose()
        {
            AppContextLayerHelper.implementation = null;
        }
    }
}
