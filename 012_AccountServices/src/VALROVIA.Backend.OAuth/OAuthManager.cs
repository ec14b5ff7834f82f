/*
 * Wraps the library's OAuth manager with events. Authenticate and RefreshToken start a grant;
 * Grant converts the result, stores it as CurrentToken and raises AuthorizationTokenReady, or else
 * raises AuthenticationCancelled. The authentication field ties these together: each start cancels
 * and replaces it, and a grant reports only when the field still holds its own source. RevokeToken
 * drops the current token at once and revokes it in the background.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using Ralvania.OAuth;
using UnityEngine;

namespace VALROVIA.Backend.OAuth
{
    /// <summary>
    /// The event-style OAuth manager over 008's client: login in the browser, refresh and revoke of the current token.
    /// </summary>
    public class OAuthManager : IOAuthManager, IDisposable
    {
        private readonly Ralvania.OAuth.OAuthManager client;
        /// <summary>
        /// Source of the grant in flight; null when none. Its identity, not its state, tells a
        /// grant whether it was superseded.
        /// </summary>
        private CancellationTokenSource authentication;

        public OAuthManager(OAuthSettings settings)
        {
            Settings = settings;
            client = new Ralvania.OAuth.OAuthManager(settings);
        }

        public OAuthSettings Settings { get; }

        public AuthorizationToken CurrentToken { get; set; }

        public event AuthorizationTokenEvent AuthorizationTokenReady;
        public event AuthenticationEvent AuthenticationCancelled;

        public void Authenticate()
        {
            var cancellation = Restart();
            Grant(client.LoginWithOAuth(null, cancellation.Token), cancellation).Forget();
        }

        public void CancelAuthentication()
        {
            authentication?.Cancel();
        }

        public void RefreshToken()
        {
            var cancellation = Restart();
            string refreshToken = CurrentToken?.RefreshToken;
            if (string.IsNullOrEmpty(refreshToken))
            {
                // With no refresh token, the cancellation is reported at once and no grant starts.
                authentication = null;
                AuthenticationCancelled?.Invoke();
                return;
            }
            Grant(client.RefreshToken(refreshToken, null, cancellation.Token), cancellation).Forget();
        }

        public void RevokeToken()
        {
            // A login in flight is cancelled but not superseded, so it reports
            // AuthenticationCancelled.
            CancelAuthentication();
            var token = CurrentToken;
            CurrentToken = null;
            if (token != null)
                Revoke(token).Forget();
        }

        public void Dispose()
        {
            CancelAuthentication();
        }

        private CancellationTokenSource Restart()
        {
            CancelAuthentication();
            return authentication = new CancellationTokenSource();
        }

        // One grant at a time: a cancelled grant reports a cancellation, a superseded one nothing.
        private async UniTaskVoid Grant(UniTask<Ralvania.OAuth.AuthorizationToken> grant, CancellationTokenSource cancellation)
        {
            AuthorizationToken token = null;
            bool superseded;
            try
            {
                // The library token becomes this namespace's AuthorizationToken through a JSON
                // round trip, which matches serialized field names.
                token = JsonUtility.FromJson<AuthorizationToken>(JsonUtility.ToJson(await grant));
            }
            catch (OperationCanceledException)
            {
            }
            catch (OAuthException e)
            {
                Debug.LogWarning($"{nameof(OAuthManager)}: {e.Message}");
            }
            finally
            {
                // Example: when Authenticate is called twice, the first source is cancelled and
                // replaced. The first grant finds another source and returns silently, and only
                // the second grant reports.
                superseded = authentication != cancellation;
                if (!superseded)
                    authentication = null;
                cancellation.Dispose();
            }

            if (superseded)
                return;
            // A token that arrives after CancelAuthentication is still reported as a cancellation
            // and is not stored.
            if (token == null || cancellation.IsCancellationRequested)
            {
                AuthenticationCancelled?.Invoke();
                return;
            }
            CurrentToken = token;
            AuthorizationTokenReady?.Invoke(token);
        }

        private async UniTaskVoid Revoke(AuthorizationToken token)
        {
            try
            {
                await client.RevokeToken(token, null);
            }
            catch (OAuthException e)
            {
                Debug.LogWarning($"{nameof(OAuthManager)}: the token was not revoked: {e.Message}");
            }
        }
    }
}
