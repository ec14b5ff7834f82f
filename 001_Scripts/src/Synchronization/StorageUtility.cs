/*
 * Builds the JSON save paths under Unity's persistent data path: data/app.json for app-wide data
 * and data/profile_<id>.json for each profile id.
 */
using System.IO;
using UnityEngine;

namespace TalreLin.BigNumbers.App.Synchronization
{
    public class StorageUtility
    {
        public static string GetProfileSavePath(string profileId)
        {
            return Path.Combine(Application.persistentDataPath, "data", "profile_" + profileId + ".json");
        }
        
        public static string GetAppSavePath()
        {
            return Path.Combine(Application.persistentDataPath, "data", "app.json");
        }
    }
}
