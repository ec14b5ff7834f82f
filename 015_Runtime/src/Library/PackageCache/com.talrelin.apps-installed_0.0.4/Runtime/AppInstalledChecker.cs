/*
 * Reports every app as installed; the bundle ID, even null, is never read.
 */
using UnityEngine;

namespace VALROVIA.AppsInstalled
{
    public static class AppInstalledChecker
    {
        public static bool IsAppInstalled(string bundleID)
        {
            return true;
        }
    }
}
