/*
 * Serializable configuration for an OAuth client: endpoints, scopes, extra authorization
 * parameters, credentials, redirect settings and a session destruction endpoint. Unity
 * serialization callbacks move an older scheme-plus-path redirect into the single redirectUri
 * field. After loading, the two legacy fields are merged when both are set and redirectUri is
 * empty. Before saving, they are cleared once redirectUri has a value. Clone copies the object
 * through a JSON round trip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Ralvania.OAuth
{
    [Serializable]
    public class OAuthSettings : ISerializationCallbackReceiver
    {
        [Header("OAuth protocol parameters")]

        [SerializeField]
        public string authorizationEndpoint;

        [SerializeField]
        public string tokenEndpoint;

        [SerializeField]
        public string revokeTokenEndpoint;

        [SerializeField]
        public List<string> scope = new List<string> { "public" };

        [SerializeField]
        public List<AdditionalAuthorizationParameter> additionalAuthorizationParameters = new List<AdditionalAuthorizationParameter>();

        [SerializeField]
        public bool disablePKCE = false;

        [Header("Credentials")]

        [SerializeField]
        public string clientId;

        [SerializeField]
        public string clientSecret;

        [Header("HTTP Listener redirection (Android, Editor, Mac & Windows)")]

        [SerializeField]
        public TextAsset redirectHtmlPage;

        [Header("Custom URI redirection")]

        [SerializeField]
        public string redirectUri;

        [Obsolete, SerializeField, HideInInspector]
        public string customUriScheme;

        [Obsolete, SerializeField, HideInInspector]
        public string redirectPath;

        [Header("Browser Session destruction")]

        [SerializeField]
        public string sessionDestructionEndpoint;

        /// <summary>
        /// Projects the serialized key/value entries into pairs lazily, so each enumeration
        /// reflects the list's current contents.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> AdditionalAuthorizationParameters => additionalAuthorizationParameters.Select(p => new KeyValuePair<string, string>(p.key, p.value));

        public void OnBeforeSerialize()
        {
            // Without a redirectUri the legacy fields are left intact so they can still be merged
            // on the next load.
            if ( String.IsNullOrEmpty(redirectUri) )
                return;

            if ( !String.IsNullOrEmpty(customUriScheme) )
                customUriScheme = null;

            if (!String.IsNullOrEmpty(redirectPath))
                redirectPath = null;
        }

        public void OnAfterDeserialize()
        {
            if( String.IsNullOrEmpty(customUriScheme) || String.IsNullOrEmpty(redirectPath) || !String.IsNullOrEmpty(redirectUri) )
                return;

            redirectUri = customUriScheme + "://" + redirectPath;
            customUriScheme = null;
            redirectPath = null;
        }

        public OAuthSettings Clone()
        {
            // The round trip yields a new instance with its own lists, so editing the clone's
            // scope or parameters leaves the original unchanged.
            var json = JsonUtility.ToJson(this);
            return JsonUtility.FromJson<OAuthSettings>(json);
        }

        [Serializable]
        public class AdditionalAuthorizationParameter
        {
            [SerializeField]
            public string key;

            [SerializeField]
            public string value;

            public AdditionalAuthorizationParameter(string key, string value)
            {
                this.key = key;
                this.value = value;
            }
        }
    }
}
