/*
 * Drives the OAuth manager through login, refresh and revoke against a local sign-in server on a
 * free loopback port, checking each step's token outcome. The manager's tasks finish on other
 * threads, so Run pumps game frames with short sleeps until a task completes or ten seconds pass,
 * then surfaces its exception. A second server then checks that a code issued by one server is
 * refused at the other's token endpoint.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using Ralvania.OAuth;
using Servers.SignIn;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class P10_OAuthTests
    {
        [Fact]
        public void P10_OAuth_LogsInRefreshesAndRevokesAtTheSignInServer()
        {
            Play.Scene(() => { });
            using var server = new SignInServer(FreePort(), "bignumbers");
            var settings = new OAuthSettings
            {
                authorizationEndpoint = server.Url + "authorize",
                tokenEndpoint = server.Url + "token",
                revokeTokenEndpoint = server.Url + "revoke",
                clientId = "bignumbers",
            };
            var manager = new OAuthManager(settings);

            AuthorizationToken token = Run(manager.LoginWithOAuth(null).AsTask());
            // Login opens the authorization URL through Application.OpenURL, which records it in
            // OpenedUrls; the URL must ask for the S256 code challenge method.
            Assert.Contains("code_challenge_method=S256", Application.OpenedUrls[0]);
            Assert.False(string.IsNullOrEmpty(token.AccessToken));

            AuthorizationToken refreshed = Run(manager.RefreshToken(token.RefreshToken, null).AsTask());
            // A refresh must return a new access token, not the one it replaced.
            Assert.NotEqual(token.AccessToken, refreshed.AccessToken);

            Run(manager.RevokeToken(refreshed, null).AsTask());
            // Once revoked, the refresh token is refused, and the thrown OAuthException carries
            // the OAuth error code invalid_grant in its message.
            Assert.Contains("invalid_grant", Assert.Throws<OAuthException>(() => Run(manager.RefreshToken(refreshed.RefreshToken, null).AsTask())).Message);

            // A code that the token endpoint's server did not issue (another server's) is refused.
            using var other = new SignInServer(FreePort(), "bignumbers");
            // Only the authorization endpoint moves to the other server; the token endpoint stays
            // on the first, so the code presented there was issued elsewhere.
            settings.authorizationEndpoint = other.Url + "authorize";
            Assert.Contains("invalid_grant", Assert.Throws<OAuthException>(() => Run(manager.LoginWithOAuth(null).AsTask())).Message);
        }

        // The HTTP calls and the listeners finish on other threads: frames run until the task is done, in wall-clock time.
        static void Run(Task task)
        {
            var clock = Stopwatch.StartNew();
            // The loop ends on completion or after ten seconds of wall-clock time; each pass runs
            // one frame so continuations waiting on the main thread can resume, then sleeps a
            // millisecond.
            while (!task.IsCompleted && clock.Elapsed < TimeSpan.FromSeconds(10))
            {
                Host.RunFrame();
                Thread.Sleep(1);
            }
            Assert.True(task.IsCompleted);
            // GetResult rethrows the task's own exception rather than an AggregateException, which
            // is what lets Assert.Throws<OAuthException> match.
            task.GetAwaiter().GetResult();
        }

        static T Run<T>(Task<T> task)
        {
            Run((Task)task);
            // The task is already complete here, so Result does not block.
            return task.Result;
        }

        static int FreePort()
        {
            // Port 0 makes the OS pick an unused port; the probe is stopped at once so the sign-in
            // server can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
