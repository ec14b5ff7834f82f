/*
 * Keeps one login session, a user and its OAuth token, and mirrors it both into the OAuth
 * manager's current token and into the data storage under one key. Login and RefreshSession get a
 * token through Grant, which turns the manager's ready and cancelled events into one awaited
 * result. They then ask the user service whom that token belongs to, and only when both steps
 * succeed does SetState replace the session. LoadSession restores the stored session. A forced
 * Logout during a login bumps a counter, so that the login, when it resumes, drops its token
 * instead of saving it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;
using VALROVIA.Backend.OAuth;
using VALROVIA.Backend.UserBackend;
using VALROVIA.Persistence;

namespace VALROVIA.LoginAccess
{
    /// <summary>
    /// Logs a user in through OAuth, asks the backend who they are, and keeps the session (user and token) in the data storage.
    /// </summary>
    public class LoginAccessController : ILoginAccessController
    {
        [Serializable]
        public class Settings
        {
            // The session counts as expired this long before its token does.
            public int expirationMarginSeconds = 60;
        }

        [Serializable]
        public class State
        {
            public IUserInfo userInfo;
            public AuthorizationToken token;
        }

        /// <summary>
        /// The only storage key of the session: SetState writes or deletes it, and LoadSession
        /// reads it.
        /// </summary>
        private const string StorageKey = "LoginAccess.Save";

        /// <summary>
        /// With TypeNameHandling.Auto the concrete user type is written beside userInfo, because
        /// that field is declared as an interface; the binder limits which types may be named.
        /// </summary>
        private static readonly JsonSerializerSettings StateJsonSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            SerializationBinder = new UserInfoSerializationBinder(),
            ContractResolver = new SerializedFieldsContractResolver(),
        };

        private readonly VALROVIA.Backend.OAuth.IOAuthManager oauthManager;
        private readonly IUserService<IUserInfo> userService;
        private readonly IFullDataStorage storage;
        private readonly Settings settings;

        private State state;
        /// <summary>
        /// True while Grant waits, so that a second grant fails instead of listening to the same
        /// manager events.
        /// </summary>
        private bool granting;
        /// <summary>
        /// Login compares this count with its value at the start to learn that a forced logout ran
        /// while it waited.
        /// </summary>
        private int forcedLogouts;

        public LoginAccessController(VALROVIA.Backend.OAuth.IOAuthManager oauthManager, IUserService<IUserInfo> userService, IFullDataStorage storage, Settings settings)
        {
            this.oauthManager = oauthManager;
            this.userService = userService;
            this.storage = storage;
            // Null settings fall back to the default 60-second margin.
            this.settings = settings ?? new Settings();
        }

        public IUserInfo CurrentUser => state?.userInfo;

        public bool LoggedIn => state != null;

        public bool LoggingIn { get; private set; }

        /// <summary>
        /// False when logged out, so state.token is read only for a session. Example: with a
        /// 60-second margin, a token that expires at 10:00:00 counts as expired from 09:59:00 on.
        /// </summary>
        public bool SessionExpired => LoggedIn && DateTime.Now >= state.token.ExpiresAt.AddSeconds(-settings.expirationMarginSeconds);

        public event LoginAccessUserCallback OnCurrentUserChanged;

        public async UniTask<IUserInfo> Login(CancellationToken cancellationToken = default)
        {
            if (LoggingIn)
                throw new LoginAccessException("A login is already in progress");

            LoggingIn = true;
            var forcedLogoutsAtStart = forcedLogouts;
            try
            {
                var token = await Grant(oauthManager.Authenticate, cancellationToken);
                IUserInfo userInfo;
                try
                {
                    userInfo = await GetUserInfo(cancellationToken);
                }
                catch
                {
                    // A failed user lookup revokes the manager's current token and then puts back
                    // the previous session's token, or null, so the old session stays in force.
                    oauthManager.RevokeToken();
                    oauthManager.CurrentToken = state?.token;
                    throw;
                }
                // A forced Logout ran during the wait: the new token is made current so that
                // RevokeToken acts on it, and the session stays as the logout left it.
                if (forcedLogouts != forcedLogoutsAtStart)
                {
                    oauthManager.CurrentToken = token;
                    oauthManager.RevokeToken();
                    oauthManager.CurrentToken = state?.token;
                    throw new LoginAccessException("The login was ended by a logout");
                }
                // The session is replaced and saved only after both the token and the user have
                // arrived.
                SetState(new State { userInfo = userInfo, token = token });
                return userInfo;
            }
            finally
            {
                // Cleared on every path, including errors and cancellation, so a later Login or a
                // non-forced Logout is not refused.
                LoggingIn = false;
            }
        }

        public async UniTask<IUserInfo> RefreshSession(CancellationToken cancellationToken = default)
        {
            if (!LoggedIn)
                throw new LoginAccessException("No user is logged in");

            // The refresh starts from the saved token, whatever token the manager held.
            oauthManager.CurrentToken = state.token;
            var token = await Grant(oauthManager.RefreshToken, cancellationToken);
            IUserInfo userInfo;
            try
            {
                userInfo = await GetUserInfo(cancellationToken);
            }
            catch
            {
                // On failure the manager goes back to the old token; the saved session is left as
                // it was.
                oauthManager.CurrentToken = state.token;
                throw;
            }
            SetState(new State { userInfo = userInfo, token = token });
            return userInfo;
        }

        public UniTask<IUserInfo> Logout(CancellationToken cancellationToken = default, bool forceLogout = false)
        {
            if (LoggingIn)
            {
                // Without forceLogout, a logout during a login is refused rather than racing with
                // it.
                if (!forceLogout)
                    return UniTask.FromException<IUserInfo>(new LoginAccessException("A login is in progress"));
                forcedLogouts++;
                // Asks the manager to stop the pending authentication; if the login still gets a
                // token, the changed counter makes it drop that token.
                oauthManager.CancelAuthentication();
            }

            var userInfo = CurrentUser;
            if (LoggedIn)
            {
                oauthManager.CurrentToken = state.token;
                oauthManager.RevokeToken();
            }
            SetState(null);
            // The user who was logged in, or null when no one was; the task is already complete,
            // since nothing here awaits.
            return UniTask.FromResult(userInfo);
        }

        public void LoadSession()
        {
            var previousUser = CurrentUser;
            // A stored session missing either its user or its token is treated as no session.
            var loaded = storage.HasKey(StorageKey) ? JsonConvert.DeserializeObject<State>(storage.GetString(StorageKey), StateJsonSettings) : null;
            state = loaded?.userInfo != null && loaded.token != null ? loaded : null;
            oauthManager.CurrentToken = state?.token;
            if (!Equals(previousUser, CurrentUser))
                OnCurrentUserChanged?.Invoke(CurrentUser);
        }

        // Starts a grant at the OAuth manager and waits for its token, one grant at a time.
        private async UniTask<AuthorizationToken> Grant(Action start, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (granting)
                throw new LoginAccessException("An authorization is already in progress");

            var grant = new UniTaskCompletionSource<AuthorizationToken>();
            // Whichever comes first of ready, cancelled or the cancellation token decides the
            // result; the Try methods ignore any later one.
            void OnReady(AuthorizationToken token) => grant.TrySetResult(token);
            void OnCancelled() => grant.TrySetException(new LoginAccessException("The authorization was cancelled or refused"));

            granting = true;
            oauthManager.AuthorizationTokenReady += OnReady;
            oauthManager.AuthenticationCancelled += OnCancelled;
            try
            {
                // The registration ends with this block, so a cancellation after the grant has
                // finished cannot cancel a later authentication.
                using (cancellationToken.Register(() =>
                {
                    grant.TrySetCanceled(cancellationToken);
                    oauthManager.CancelAuthentication();
                }))
                {
                    // The grant starts only after the handlers are attached, so a token that is
                    // reported at once is still caught.
                    start();
                    return await grant.Task;
                }
            }
            finally
            {
                granting = false;
                oauthManager.AuthorizationTokenReady -= OnReady;
                oauthManager.AuthenticationCancelled -= OnCancelled;
            }
        }

        private async UniTask<IUserInfo> GetUserInfo(CancellationToken cancellationToken)
        {
            try
            {
                return await userService.GetUserInfo(cancellationToken);
            }
            catch (Exception e) when (!(e is OperationCanceledException))
            {
                throw new LoginAccessException("The backend did not tell who the user is", e);
            }
        }

        private void SetState(State newState)
        {
            var previousUser = CurrentUser;
            state = newState;
            oauthManager.CurrentToken = newState?.token;

            if (newState == null)
                storage.DeleteKey(StorageKey);
            else
                storage.SetString(StorageKey, JsonConvert.SerializeObject(newState, StateJsonSettings));
            storage.Save();

            // Compared with IUserInfo's Equals, so a refresh that returns a user equal to the
            // current one raises no event.
            if (!Equals(previousUser, CurrentUser))
                OnCurrentUserChanged?.Invoke(CurrentUser);
        }

        // Unity's field rules: public fields and [SerializeField] ones, whatever their properties.
        private class SerializedFieldsContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                // Only fields are listed, the public ones and those marked [SerializeField];
                // properties are never serialized.
                return objectType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField)))
                    .Cast<MemberInfo>()
                    .ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                // Json.NET would skip private fields otherwise, so the [SerializeField] ones could
                // not be filled on load.
                property.Readable = property.Writable = true;
                return property;
            }
        }

        // The saved session names its user's type: only user types may be named.
        private class UserInfoSerializationBinder : DefaultSerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                var type = base.BindToType(assemblyName, typeName);
                // The saved session can create only types that implement IUserInfo; any other type
                // name fails the load.
                if (!typeof(IUserInfo).IsAssignableFrom(type))
                    throw new JsonSerializationException($"{typeName} is not a user type");
                return type;
            }
        }
    }
}
