/*
 * Session persistence tests. A new Session over DataPersistence with the "TellaRel." prefix must
 * read back the user id, stub flag and access token that the booted app saved. A Session with its
 * own "T20." prefix must raise OnUserIdModified once across two saves of the same generated id.
 * GetUserIdOrDefault must then fall back to that id, which starts with "auto_".
 */
using System.Collections.Generic;
using TellaRel;
using VALROVIA.Persistence;
using Xunit;

namespace Tests
{
    public class T20_SettingsSessionTests
    {
        [Fact]
        public void T20_Session_TheNextLaunchReadsTheSignedInUserAndTokenSaved()
        {
            Family.Boot();

            var next = new Session(new DataPersistence("TellaRel."));
            Assert.Equal(Family.Manager.LoginAccessController.CurrentUserID, next.GetUserIdOrDefault());
            Assert.True(next.Data.IsStubUser);
            Assert.Equal(Family.Manager.Session.AuthorizationToken.AccessToken, next.AuthorizationToken.AccessToken);
        }

        [Fact]
        public void T20_Session_TellsOfAUserIdOnlyWhenItChanges_AndFallsBackToTheDefaultId()
        {
            Family.Boot();
            // The "T20." prefix gives this session its own keys, apart from the app's "TellaRel."
            // data.
            var session = new Session(new DataPersistence("T20."));
            var told = new List<string>();
            session.OnUserIdModified += told.Add;
            session.Data.GenerateDefaultUserId();

            // The second Save has no id change and must not notify, so the list holds one entry.
            session.Save();
            session.Save();
            Assert.Equal(new[] { session.Data.defaultUserId }, told);
            Assert.StartsWith("auto_", session.GetUserIdOrDefault());
        }
    }
}
