/*
 * Keeps sign-in state in a SessionData object that is stored as JSON under one storage key. The
 * constructor loads any stored copy, Save writes the current data back, and Delete wipes storage
 * and resets the data. OnUserIdModified fires when the user id appears to change.
 * GetUserIdOrDefault falls back to defaultUserId when no signed-in user exists.
 */
using UnityEngine;
using System;
using TalreLin.AppsInstalled;
using TalreLin.GoogleSignIn;
using VALROVIA.Persistence;
using TellaRel.Service;
using TellaRel.StudentPass;
using TellaRel.Synchronization;
using Ralvania.OAuth;
using Service = TellaRel.Service;

namespace TellaRel
{
    [Serializable]
    public class SessionData
    {
        public enum AccessType
        {
            None,
            Subscription,
            OneTimePurchase,
            FreePlayWithoutIntroFlow,
            FreePlayAfterIntroFlow,
            StudentPass
        }

        public bool hadAccessToGameLastTimeOnline;
        public string defaultUserId;
        public AuthorizationToken token;
        public string deviceSecret;
        public string idToken;
        public BackendEnvironment backendEnvironment;
        public int sessionCount;
        public StudentPassFeatureCoupon cachedStudentPassFeatureCoupon;

        /// <summary>
        /// Derived from userData, so it is null until a user with a uuid is set; JsonUtility
        /// serializes only fields, so this and IsStubUser are never stored.
        /// </summary>
        public string userId => userData?.user?.uuid;
        public bool IsStubUser => userData != null && userData.user != null && userData.user.IsStub();

        public UserData userData;
        
        public void GenerateDefaultUserId()
        {
            defaultUserId = "auto_" + Guid.NewGuid();
        }

        public override string ToString()
        {
            return JsonUtility.ToJson(this, true);
        }
    }

    public class Session : IUserIdProvider, IAuthorizationTokenProvider
    {
        const string storageKey = "Session";

        private IDataStorage Storage { get; }
        public SessionData Data { get; private set; } = new SessionData();
        public event Action<string> OnUserIdModified;
        
        public Session(IDataStorage storage)
        {
            Storage = storage;
            
            Initialize();
        }

        public void Initialize()
        {
            Load();
        }

        void Load()
        {
            // With no stored key, the default empty SessionData stays. When Load runs from the
            // constructor, nothing can have subscribed yet, so the event only reaches handlers on
            // later Initialize calls.
            if (Storage.HasKey(storageKey))
            {
                var storedData = Storage.GetString(storageKey, "");
                Data = JsonUtility.FromJson<SessionData>(storedData);

                OnUserIdModified?.Invoke(Data.userId);
            }
        }

        public void Save()
        {
            // Compares the user id in the previously stored JSON with the current one; an empty or
            // missing stored value counts as a change, so the first save always notifies.
            bool hasUserIdChanged = false;
            string storedData = Storage.GetString(storageKey, "");
            if (string.IsNullOrEmpty(storedData))
            {
                hasUserIdChanged = true;
            }
            else
            {
                hasUserIdChanged = JsonUtility.FromJson<SessionData>(storedData).userId != Data.userId;
            }

            if (hasUserIdChanged)
            {
                // Unlike Load and Delete, this passes the fallback id, so listeners get
                // defaultUserId when no user is signed in.
                OnUserIdModified?.Invoke(GetUserIdOrDefault());
            }

            Storage.SetString(storageKey, JsonUtility.ToJson(Data));
            PlayerPrefs.Save();
        }

        public string GetUserIdOrDefault()
        {
            if (!String.IsNullOrEmpty(Data.userId))
            {
                return Data.userId;
            }
            
            return Data.defaultUserId;
        }

        public void Delete()
        {
            Data = new SessionData();
            // DeleteAll clears the whole storage, not just the session key, and the event then
            // carries a null id.
            Storage.DeleteAll();
            OnUserIdModified?.Invoke(Data.userId);
        }

        public AuthorizationToken AuthorizationToken => Data.token;
        public string DeviceSecret => Data.deviceSecret;
        public string IdToken => Data.idToken;

        public override string ToString()
        {
            return Data.ToString();
        }
    }
}
