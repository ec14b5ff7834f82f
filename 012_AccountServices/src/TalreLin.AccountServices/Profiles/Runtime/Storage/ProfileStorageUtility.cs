/*
 * Builds a per-profile JSON path under the persistent data folder; for example, product "game" and
 * id "42" give .../game/profile_42.json.
 */
using Ralvania.Profiles;
using System.IO;
using UnityEngine;

namespace TalreLin.AccountServices.Profiles.Storage
{
    public static class ProfileStorageUtility
    {
        public static string ProfileStoragePath(IProfile profile, string product)
        {
            return Path.Combine(Application.persistentDataPath, product, $"profile_{profile.Id}.json");
        }
    }
}
