/*
 * Login state and session control. Events report authentication success with a token, or failure
 * with a string. Properties expose the current and previous user and the token. Methods load,
 * refresh and end the session, and read and edit the shared keystore of users.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using Ralvania.OAuth;

namespace TellaRel.Login
{
    public interface ILoginAccessController
    {
        event Action<AuthorizationToken> OnSuccessfulAuthentication;

        event Action<string> OnFailedAuthentication;

        bool LoggedIn { get; }

        string CurrentUserID { get; }

        bool CurrentUserIsStubUser { get; }

        AuthorizationToken CurrentToken { get; }

        string LastLoggedInUserId { get; }

        string PreviousUserID { get; }

        bool PreviousUserWasStubUser { get; set; }

        bool SessionExpired { get; }

        void LoadSession();

        bool LoggedInAndSessionNotExpired();

        void SetTokenAndUser(AuthorizationToken token);

        UniTask RefreshSession(CancellationToken cancellationToken = default);

        UniTask Logout();

        UniTask Logout(bool logoutServer, bool removeSharedKeystore);

        void AttemptAuthenticate();

        void CancelAttempt();

        SharedLoginUsersList GetUsersFromSharedKeystore(bool clearCache, bool onlyEnvironment, string environment);

        void AddUserToSharedKeystore(SharedLoginUser user, bool clearCache);

        void RemoveUserFromSharedKeystore(string userId);

        void ClearSharedKeystore();
    }
}
