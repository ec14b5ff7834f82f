/*
 * Holds test-run switches and stub purchase data in a ScriptableObject asset. The test
 * configuration screen edits the flags, while stubs, keys and response files are set in the
 * inspector. Reset restores only the flags and enums, and runs again whenever Unity disables the
 * asset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TellaRel.PurchaseMenu;
using TellaRel.Service;
using TellaRel.Profiles;
using UnityEngine;
using UnityEngine.Purchasing;

namespace TellaRel.Testing
{
    [CreateAssetMenu(fileName = "TestSettings", menuName = "TellaRel/TestSettings")]
    public class TestSettings : ScriptableObject
    {
        /// <summary>
        /// This is an auto-property, so Unity does not serialize it and it lives only in memory.
        /// </summary>
        public bool TestEnvironment { get; set; }
        public bool freshStart = false;

        public bool useTestAnalytics = false;

        public string amplitudeTestAPIKey;

        public BackendEnvironment backendEnvironment = BackendEnvironment.production;
        public ProfileSystemInstaller.SyncMode profileSystemInstallationSyncMode = ProfileSystemInstaller.SyncMode.Synchronized;

        public TextAsset sharedLoginJsonUsersList;
        public TextAsset redeemStudentPassJsonResponse;
        public TextAsset studentPassCouponResponse;
        public TextAsset stubUserJsonResponse;
        public IOSBrowserTestSettings iosBrowserSettings = IOSBrowserTestSettings.Default;
        public AndroidBrowserTestSettings androidBrowserSettings = AndroidBrowserTestSettings.Default;

        public IapProductStub[] plans;
        public ProductStub[] products;
        public string[] nonConsumableIDs;

        /// <summary>
        /// Both are deferred LINQ queries, so every enumeration filters by the enabled flag again.
        /// They yield each enabled plan's Clone result and each enabled product's ToProduct result.
        /// </summary>
        public IEnumerable<IapProduct> Plans => plans.Where(p => p.enabled).Select(p => (IapProduct) p.plan.Clone());
        public IEnumerable<UnityEngine.Purchasing.Product> Products => products.Where(p => p.enabled).Select(p => p.ToProduct());

        public void Reset()
        {
            TestEnvironment = false;
            useTestAnalytics = false;
            freshStart = false;
            backendEnvironment = BackendEnvironment.production;
            profileSystemInstallationSyncMode = ProfileSystemInstaller.SyncMode.Synchronized;
            iosBrowserSettings = IOSBrowserTestSettings.Default;
            androidBrowserSettings = AndroidBrowserTestSettings.Default;
        }

        private void OnDisable()
        {
            Reset();
        }
    }

    /// <summary>
    /// Marked Serializable so inspector-edited arrays can pair each plan with an enabled switch.
    /// </summary>
    [Serializable]
    public class IapProductStub
    {
        public bool enabled;
        public IapProduct plan;
    }
}
