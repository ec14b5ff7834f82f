using System;

namespace VALROVIA.RalvaniaSharedLogin
{
    public class SharedLoginStorage : ISharedLoginStorage
    {
        const string iosStorageKey = "login";
        const string accessGroup = "group.com.ralvania.shared";

        /// <summary>
        /// Always returns an empty string and also logs an exception outside the editor.
        /// SetUsersListJson discards its input.
        /// </summary>
        public string GetUsersListJson()
        {
            if (!UnityEngine.Application.isEditor) // if not in editor
            {
                UnityEngine.Debug.LogException(new Exception("Secure Storage not implemented on this platform"));
            }
            return ""; //in editor we dont have persistant memory
        }

        public void SetUsersListJson(string jsonString)
        {
            //Nothing to do
        }
    }
}
