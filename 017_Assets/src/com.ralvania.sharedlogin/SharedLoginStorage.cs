using System;

namespace VALROVIA.RalvaniaSharedLogin
{
    public class SharedLoginStorage : ISharedLoginStorage
    {
        const string iosStorageKey = "login";
        const string accessGroup = "group.com.ralvania.shared";

        public string GetUsersListJson()
        {
            return UnityEngine.PlayerPrefs.GetString(accessGroup + "." + iosStorageKey, "");
        }

        public void SetUsersListJson(string jsonString)
        {
            UnityEngine.PlayerPrefs.SetString(accessGroup + "." + iosStorageKey, jsonString);
            UnityEngine.PlayerPrefs.Save();
        }
    }
}
