/*
 * Builds the key/value metadata attached to a diagnostics folder report. It yields the last
 * logged-in user ID, the username, the current profile ID, three access flags and the backend
 * environment, then whatever pairs the base builder yields. Each value is read through
 * null-conditional chains from the TellaRelManager singleton, so a missing manager or sub-object
 * gives "none" or "unknown" instead of throwing. Because the pairs come from an iterator, each
 * value is read when the sequence is enumerated, not when GetMetadata is called.
 */
using Ralvania.Profiles;
using Ralvania.Profiles.Synchronization;
using System.Collections.Generic;

namespace TellaRel
{
    public class DiagnosticsFolderReportBuilder : TalreLin.Diagnostics.Reports.DiagnosticsFolderReportBuilder
    {
        public DiagnosticsFolderReportBuilder(Settings settings) : base(settings)
        {
        }

        public override IEnumerable<KeyValuePair<string, string>> GetMetadata()
        {
            TellaRelManager kfm = TellaRelManager.Instance;

            yield return new KeyValuePair<string, string>("userId", kfm?.LoginAccessController?.LastLoggedInUserId ?? "none");

            string username = kfm?.Session?.Data?.userData?.user?.username ?? "none";
            yield return new KeyValuePair<string, string>("username", username);

            // With no current profile this falls back to a freshly constructed Profile, so
            // profileId is whatever Id a new Profile carries rather than a fixed placeholder.
            IProfile profile = kfm?.ProfileManager?.Current ?? new Profile();
            string profileId = profile.Id;
            yield return new KeyValuePair<string, string>("profileId", profileId);

            // The ?. before HasFreeAccess makes the whole expression null when the service is
            // missing, so ?? supplies "unknown"; with a service present the bool becomes "True" or
            // "False".
            string hasFreeAccess = kfm?.AccessService?.HasFreeAccess.ToString() ?? "unknown";
            yield return new KeyValuePair<string, string>("hasFreeAccess", hasFreeAccess);

            string hasPremiumAccess = kfm?.AccessService?.HasPremiumAccess.ToString() ?? "unknown";
            yield return new KeyValuePair<string, string>("hasPremiumAccess", hasPremiumAccess);

            string hasStudentPassAccessToCurrentApp = kfm?.AccessService?.HasStudentPassAccessToCurrentApp.ToString() ?? "unknown";
            yield return new KeyValuePair<string, string>("hasStudentPassAccessToCurrentApp", hasStudentPassAccessToCurrentApp);

            string backendEnv = kfm?.Settings?.BackendEnvironment.ToString() ?? "unknown";
            yield return new KeyValuePair<string, string>("backendEnv", backendEnv);

            // Base metadata is appended after the app-specific pairs, so consumers see these keys
            // first.
            foreach (KeyValuePair<string, string> kvp in base.GetMetadata())
            {
                yield return kvp;
            }
        }
    }
}
