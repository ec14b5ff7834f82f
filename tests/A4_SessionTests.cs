using System.Collections.Generic;
using System.Net.Http;
using UnityEngine;
using VALROVIA.LoginAccess;
using Xunit;
using Zenject;

namespace Tests
{
    public class A4_SessionTests
    {
        // An hour passes: the session counts as expired from now on (the margin covers its tokens' whole life).
        static void ExpireSessions() => ProjectContext.Instance.Container.Resolve<LoginAccessController.Settings>().expirationMarginSeconds = 3600;

        // The app is away longer than the refresh controller's interval, then comes back.
        static void Away(float seconds)
        {
            Host.Pause(true);
            Host.RunFrames((int)(seconds / Host.FrameTime));
            Host.Pause(false);
            Host.RunFrames(60);
        }

        // The sign-in server ends the session, as a logout elsewhere does (RFC 7009 revocation of its refresh token).
        static void EndSession(string refreshToken)
        {
            using var client = new HttpClient();
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["client_id"] = "bignumbers", ["token"] = refreshToken });
            client.PostAsync(Start.Servers.SignIn.Url + "revoke", form).Result.EnsureSuccessStatusCode();
        }

        [Fact]
        public void A4_SessionRefresh_TheTeachersExpiredSessionIsRefreshedOnResume_AndLoggedOutOnceTheServerEndedIt()
        {
            Account.Boot();
            Account.LogIn("Teacher", "teacher-lin");
            var token = Account.SavedToken();
            ExpireSessions();

            Away(11);
            Assert.Equal("MainMenu", Account.ActiveScene);
            Assert.NotEqual((string)token["access_token"], (string)Account.SavedToken()["access_token"]);

            EndSession((string)token["refresh_token"]);
            Away(11);
            Assert.Equal("ScLoginAccess", Account.ActiveScene);
            Assert.True(Account.Shows("Canvas/UserType/Teacher"));
            Assert.Null(Account.SavedToken());
        }
    }
}
