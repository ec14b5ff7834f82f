/*
 * Adds who is using the app to the base report builder's metadata. GetMetadata yields the base
 * pairs first, then the user's id, name and type, then the current session's profile id and
 * nickname. Being an iterator, it reads these values only as the sequence is enumerated.
 */
using System.Collections.Generic;
using Ralvania.Profiles.Session;
using TalreLin.AccountServices.Login;
using VALROVIA.LoginAccess;

namespace TalreLin.AccountServices.Diagnostics
{
    /// <summary>
    /// A diagnostics report that also tells who was using the app: the user, their type and the profile playing.
    /// </summary>
    public class DiagnosticsFolderReportBuilder : TalreLin.Diagnostics.Reports.DiagnosticsFolderReportBuilder
    {
        private readonly ILoginAccessController loginAccess;
        private readonly IUserTypeManager userTypeManager;
        private readonly IProfileSessionManager profileSessionManager;

        public DiagnosticsFolderReportBuilder(Settings settings, ILoginAccessController loginAccess, IUserTypeManager userTypeManager, IProfileSessionManager profileSessionManager)
            : base(settings)
        {
            this.loginAccess = loginAccess;
            this.userTypeManager = userTypeManager;
            this.profileSessionManager = profileSessionManager;
        }

        public override IEnumerable<KeyValuePair<string, string>> GetMetadata()
        {
            foreach (var pair in base.GetMetadata())
                yield return pair;

            var user = loginAccess.CurrentUser;
            // Missing values become empty strings rather than null, so each key is present in
            // every report. userType is written even when no user is logged in.
            yield return new KeyValuePair<string, string>("userId", user?.Id ?? string.Empty);
            yield return new KeyValuePair<string, string>("userName", user?.UserName ?? string.Empty);
            yield return new KeyValuePair<string, string>("userType", userTypeManager.UserType.ToString());

            // GetCurrent may return no session; the null-conditional then leaves both profile
            // fields empty.
            var profile = profileSessionManager.GetCurrent()?.Profile;
            yield return new KeyValuePair<string, string>("profileId", profile?.Id ?? string.Empty);
            yield return new KeyValuePair<string, string>("profileNickname", profile?.Nickname ?? string.Empty);
        }
    }
}
