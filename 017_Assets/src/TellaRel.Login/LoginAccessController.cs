/*
 * Keeps the backend login state in the manager's Session and reports each change to subscribers of
 * OnAuthenticatorSet. A browser login runs in the background, one cancellable attempt at a time,
 * and its token or error goes out through OnSuccessfulAuthentication or OnFailedAuthentication.
 * SetTokenAndUser and RefreshSession store a token, read its user from the JWT "sub" claim, save
 * the session and raise a new authenticator. Logout clears the session and raises null. The shared
 * keystore is one JSON document read through ISharedLoginStorage, cached in memory and rewritten
 * whole on each change.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Ralvania.OAuth;
using UnityEngine;
using VALROVIA.Backend.Authenticator;
using VALROVIA.RalvaniaSharedLogin;

namespace TellaRel.Login
{
    /// <summary>
    /// The login session of the TellaRel backend, kept in the <see cref="Session"/>: browser OAuth through the backend's
    /// OAuth settings, refresh with the refresh token (or the shared login's id token and device secret through the
    /// backend's token exchange), revoke on logout, and the keystore that the Ralvania apps on the device share.
    /// The user of a token is the "sub" claim of its id token (OpenID Connect), or of its access token.
    /// </summary>
    public class LoginAccessController : ILoginAccessController, IAuthenticatorProvider
    {
        // The session counts as expired this long before its token does.
        private const int ExpirationMarginSeconds = 60;

        private readonly TellaRelManager manager;
        private readonly ISharedLoginStorage sharedLoginStorage;
        /// <summary>
        /// May be null. The OAuthManager property then builds it from the backend's OAuth settings
        /// on first use.
        /// </summary>
        private IOAuthManager oauthManager;

        /// <summary>
        /// The running browser login attempt. A new attempt cancels and replaces it, and
        /// Authenticate clears it only while it still refers to that attempt.
        /// </summary>
        private CancellationTokenSource authenticationAttempt;
        /// <summary>
        /// The last keystore document read or written. It stays null until the first read.
        /// </summary>
        private SharedLoginUsersList sharedUsersCache;
        /// <summary>
        /// Backing delegate of the custom OnAuthenticatorSet accessors.
        /// </summary>
        private Action<IAuthenticator> onAuthenticatorSet;

        public LoginAccessController(TellaRelManager manager, ISharedLoginStorage sharedLoginStorage, IOAuthManager oauthManager = null)
        {
            this.manager = manager;
            this.sharedLoginStorage = sharedLoginStorage;
            this.oauthManager = oauthManager;
        }

        public event Action<AuthorizationToken> OnSuccessfulAuthentication;

        public event Action<string> OnFailedAuthentication;

        // A late subscriber gets the current authenticator at once.
        public event Action<IAuthenticator> OnAuthenticatorSet
        {
            add
            {
                onAuthenticatorSet += value;
                // Only the new handler is invoked here, so earlier subscribers are not told a
                // second time.
                if (LoggedIn)
                {
                    value?.Invoke(new RalvaniaAuthenticator(this));
                }
            }
            remove => onAuthenticatorSet -= value;
        }

        /// <summary>
        /// Read through the manager on each access, so a replaced Session object is picked up.
        /// </summary>
        private Session Session => manager.Session;

        private IOAuthManager OAuthManager => oauthManager ??= new OAuthManager(manager.BackendSettings.OAuthSettings);

        /// <summary>
        /// Only the presence of an access token counts here. Expiry is checked separately by
        /// SessionExpired.
        /// </summary>
        public bool LoggedIn => Session.Data.token != null && !string.IsNullOrEmpty(Session.Data.token.AccessToken);

        public string CurrentUserID => LoggedIn ? Session.Data.userId ?? LastLoggedInUserId : null;

        public bool CurrentUserIsStubUser => LoggedIn && Session.Data.IsStubUser;

        public AuthorizationToken CurrentToken => LoggedIn ? Session.Data.token : null;

        public string LastLoggedInUserId { get; private set; }

        public string PreviousUserID { get; private set; }

        public bool PreviousUserWasStubUser { get; set; }

        /// <summary>
        /// The token's ExpiresAt is compared with the local clock. Example: a token expiring at
        /// 12:00:00 counts as expired from 11:59:00 on.
        /// </summary>
        public bool SessionExpired => LoggedIn && DateTime.Now >= Session.Data.token.ExpiresAt.AddSeconds(-ExpirationMarginSeconds);

        /// <summary>
        /// Restores LastLoggedInUserId from a saved session, so that a later login by another user
        /// can record PreviousUserID.
        /// </summary>
        public void LoadSession()
        {
            if (LoggedIn)
            {
                LastLoggedInUserId = Session.Data.userId ?? UserIdOf(Session.Data.token);
                PreviousUserWasStubUser = Session.Data.IsStubUser;
                RaiseAuthenticatorSet();
            }
        }

        public bool LoggedInAndSessionNotExpired()
        {
            return LoggedIn && !SessionExpired;
        }

        public void SetTokenAndUser(AuthorizationToken token)
        {
            var userId = UserIdOf(token);
            if (string.IsNullOrEmpty(userId))
            {
                throw new LoginException("The token names no user.", false, false);
            }

            // Another user is taking over. The one replaced becomes PreviousUserID.
            if (!string.IsNullOrEmpty(LastLoggedInUserId) && LastLoggedInUserId != userId)
            {
                PreviousUserID = LastLoggedInUserId;
            }

            // Drops user data cached for a different user, so access checks don't read another
            // account's data.
            if (Session.Data.userData?.user?.uuid != userId)
            {
                Session.Data.userData = null;
            }

            LastLoggedInUserId = userId;
            Session.Data.token = token;
            // A token that carries no device secret or id token keeps the stored ones, which
            // RefreshSession needs for the token exchange.
            if (!string.IsNullOrEmpty(token.DeviceSecret))
            {
                Session.Data.deviceSecret = token.DeviceSecret;
            }

            if (!string.IsNullOrEmpty(token.IdToken))
            {
                Session.Data.idToken = token.IdToken;
            }

            // The session is saved before subscribers get the new authenticator.
            Session.Save();
            RaiseAuthenticatorSet();
        }

        public async UniTask RefreshSession(CancellationToken cancellationToken = default)
        {
            if (!LoggedIn)
            {
                throw new InvalidLoginOperationException("Can't refresh the session if not logged in.");
            }

            var token = Session.Data.token;
            AuthorizationToken refreshed;
            // A refresh token is preferred. Without one, the stored id token and device secret go
            // through the shared-login token exchange, which takes no cancellation token.
            if (!string.IsNullOrEmpty(token.RefreshToken))
            {
                refreshed = await OAuthManager.RefreshToken(token.RefreshToken, null, cancellationToken);
            }
            else if (!string.IsNullOrEmpty(Session.IdToken) && !string.IsNullOrEmpty(Session.DeviceSecret))
            {
                refreshed = await manager.Service.SharedLoginTokenExchange(Session.IdToken, Session.DeviceSecret, manager.Settings.OauthClientIdMobile);
            }
            else
            {
                throw new LoginException("The session can't be refreshed: it has neither a refresh token nor a device secret.", false, false);
            }

            if (refreshed == null || string.IsNullOrEmpty(refreshed.AccessToken))
            {
                throw new LoginException("The session refresh granted no token.", false, true);
            }

            // Cancellation is checked after either call and before anything is stored, so a
            // cancelled refresh leaves the session as it was.
            cancellationToken.ThrowIfCancellationRequested();
            // The refreshed values are merged into the stored token. SetTokenAndUser then reads
            // the user again, saves the session and raises the authenticator.
            token.Refresh(refreshed);
            SetTokenAndUser(token);
        }

        public UniTask Logout()
        {
            // The default logout revokes the token on the server and keeps the user in the shared
            // keystore.
            return Logout(logoutServer: true, removeSharedKeystore: false);
        }

        public async UniTask Logout(bool logoutServer, bool removeSharedKeystore)
        {
            // Nothing is cleared or raised when no one is logged in.
            if (!LoggedIn)
            {
                return;
            }

            var token = Session.Data.token;
            // Captured before the token is cleared, because CurrentUserID returns null afterwards.
            var userId = CurrentUserID;
            // Revocation is attempted only when the backend settings give a revoke endpoint.
            if (logoutServer && !string.IsNullOrEmpty(manager.BackendSettings.OAuthSettings.revokeTokenEndpoint))
            {
                try
                {
                    await OAuthManager.RevokeToken(token, null);
                }
                catch (Exception exception)
                {
                    // The tokens are dropped here all the same; the server lets them expire.
                    Debug.LogException(exception);
                }
            }

            if (removeSharedKeystore && !string.IsNullOrEmpty(userId))
            {
                RemoveUserFromSharedKeystore(userId);
            }

            // LastLoggedInUserId is kept, so CurrentUserID can still fall back to it after the
            // next login.
            PreviousUserID = userId;
            PreviousUserWasStubUser = Session.Data.IsStubUser;
            Session.Data.token = null;
            Session.Data.userData = null;
            Session.Data.deviceSecret = null;
            Session.Data.idToken = null;
            Session.Data.cachedStudentPassFeatureCoupon = null;
            Session.Save();
            // Subscribers get null as the authenticator.
            onAuthenticatorSet?.Invoke(null);
        }

        public void AttemptAuthenticate()
        {
            CancelAttempt();
            authenticationAttempt = new CancellationTokenSource();
            // Fire-and-forget: Authenticate handles its own exceptions and reports through the
            // events.
            Authenticate(authenticationAttempt).Forget();
        }

        public void CancelAttempt()
        {
            // The cancelled attempt then ends without raising either event.
            authenticationAttempt?.Cancel();
            authenticationAttempt = null;
        }

        private async UniTaskVoid Authenticate(CancellationTokenSource attempt)
        {
            AuthorizationToken token;
            try
            {
                token = await OAuthManager.LoginWithOAuth(null, attempt.Token);
            }
            catch (OperationCanceledException)
            {
                return;
            }
            catch (Exception exception)
            {
                // An error raised after the attempt was cancelled is not reported.
                if (!attempt.IsCancellationRequested)
                {
                    OnFailedAuthentication?.Invoke(exception.Message);
                }

                return;
            }

            // A login that succeeded after its attempt was cancelled is discarded.
            if (attempt.IsCancellationRequested)
            {
                return;
            }

            // A newer attempt may have replaced this one, and that one must stay cancellable.
            if (authenticationAttempt == attempt)
            {
                authenticationAttempt = null;
            }

            // The token is not stored here. Handlers receive it.
            OnSuccessfulAuthentication?.Invoke(token);
        }

        /// <summary>
        /// Returns a new list with new arrays, so changes to them don't alter the cached document.
        /// </summary>
        public SharedLoginUsersList GetUsersFromSharedKeystore(bool clearCache, bool onlyEnvironment, string environment)
        {
            var stored = ReadSharedKeystore(clearCache);
            return new SharedLoginUsersList
            {
                users = stored.users.Where(user => !onlyEnvironment || user.environment == environment).ToArray(),
                stubUsers = stored.stubUsers.Where(user => !onlyEnvironment || user.environment == environment).ToArray()
            };
        }

        public void AddUserToSharedKeystore(SharedLoginUser user, bool clearCache)
        {
            var stored = ReadSharedKeystore(clearCache);
            // The user goes to stubUsers only when it is the current logged-in stub user. Any
            // other user goes to users.
            var isStub = user.uuid == CurrentUserID && CurrentUserIsStubUser;
            // Entries with the same uuid are removed from both lists before the append, so the
            // user ends up listed once, in one list.
            stored.users = stored.users.Where(u => u.uuid != user.uuid).ToArray();
            stored.stubUsers = stored.stubUsers.Where(u => u.uuid != user.uuid).ToArray();
            if (isStub)
            {
                stored.stubUsers = stored.stubUsers.Append(user).ToArray();
            }
            else
            {
                stored.users = stored.users.Append(user).ToArray();
            }

            WriteSharedKeystore(stored);
        }

        public void RemoveUserFromSharedKeystore(string userId)
        {
            // Always reads the storage again, so changes made by other apps since the last read
            // are not overwritten.
            var stored = ReadSharedKeystore(true);
            stored.users = stored.users.Where(u => u.uuid != userId).ToArray();
            stored.stubUsers = stored.stubUsers.Where(u => u.uuid != userId).ToArray();
            WriteSharedKeystore(stored);
        }

        public void ClearSharedKeystore()
        {
            // An empty document, which ReadSharedKeystore reads back as two empty lists.
            sharedLoginStorage.SetUsersListJson("");
            sharedUsersCache = new SharedLoginUsersList();
        }

        private SharedLoginUsersList ReadSharedKeystore(bool clearCache)
        {
            if (sharedUsersCache != null && !clearCache)
            {
                return sharedUsersCache;
            }

            var json = sharedLoginStorage.GetUsersListJson();
            // Empty storage gives a new list. The next two lines fill arrays that the JSON left
            // out, so callers can filter without null checks.
            var list = string.IsNullOrEmpty(json) ? null : JsonUtility.FromJson<SharedLoginUsersList>(json);
            list ??= new SharedLoginUsersList();
            list.users ??= new SharedLoginUser[0];
            list.stubUsers ??= new SharedLoginUser[0];
            return sharedUsersCache = list;
        }

        private void WriteSharedKeystore(SharedLoginUsersList list)
        {
            // The cache is updated before the storage is written.
            sharedUsersCache = list;
            sharedLoginStorage.SetUsersListJson(JsonUtility.ToJson(list));
        }

        private void RaiseAuthenticatorSet()
        {
            onAuthenticatorSet?.Invoke(new RalvaniaAuthenticator(this));
        }

        private static string UserIdOf(AuthorizationToken token)
        {
            // The id token's subject is preferred. The access token is used when there is no id
            // token or it gives no "sub".
            return SubjectOf(token?.IdToken) ?? SubjectOf(token?.AccessToken);
        }

        private static string SubjectOf(string jwt)
        {
            var parts = jwt?.Split('.');
            // A JWT has three dot-separated parts, and the payload is the middle one. Anything
            // else gives no user.
            if (parts == null || parts.Length != 3)
            {
                return null;
            }

            try
            {
                // The payload is base64url. Its '-' and '_' are mapped back to standard base64.
                var payload = parts[1].Replace('-', '+').Replace('_', '/');
                // Padding goes up to a multiple of 4. Example: length 10 gives (4 - 2) % 4 = 2 '='
                // and length 12, while length 12 gives (4 - 0) % 4 = 0 and no padding.
                payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
                return (string)JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)))["sub"];
            }
            catch (Exception)
            {
                // Any decoding or parsing failure means no user.
                return null;
            }
        }
    }
}
