using System;
using UnityEngine;

namespace com.ralvania.familyapp.productdiscovery
{
    // An app of the family: how to find it on this platform, open it by deep link, or find it in its store
    [Serializable]
    public class AppItem
    {
        public string IOSBundleId;
        public string IOSAppId;
        public string AndroidPackageName;
        public string DeepLink;
        public string Path;
        public string FeatureName;

        public string CurrentPlatformUri => Application.platform == RuntimePlatform.IPhonePlayer ? IOSBundleId : AndroidPackageName;

        // iOS can only tell whether an app is installed from its URL scheme
        public string AppInstalledComparisonString => Application.platform == RuntimePlatform.IPhonePlayer ? DeepLink : AndroidPackageName;
    }
}
