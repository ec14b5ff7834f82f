// The servers' stand-ins that the account services call, on the loopback ports that 012's settings assets name.
using System.Collections.Generic;
using Servers.Analytics;
using Servers.Backend;
using Servers.CloudStorage;
using Servers.Diagnostics;
using Servers.SignIn;
using Servers.SlackRelay;
using Servers.TellaRel;

namespace Start
{
    public static class Servers
    {
        public static SignInServer SignIn { get; private set; }
        public static BackendServer Backend { get; private set; }
        public static CloudStorageServer CloudStorage { get; private set; }
        public static AnalyticsServer Analytics { get; private set; }
        public static TellaRelServer TellaRel { get; private set; }
        public static SlackRelayServer SlackRelay { get; private set; }
        public static DiagnosticsServer Diagnostics { get; private set; }

        /// <summary>Starts them afresh (the backend empty, or from the seed file), each keeping its state in memory.</summary>
        public static void Start(string seedPath)
        {
            Stop();
            SignIn = new SignInServer(5102, "bignumbers");
            Backend = new BackendServer(5101, SignIn.Url, seedPath);
            CloudStorage = new CloudStorageServer(5103, new Dictionary<string, string>());
            // The profile installer names the cloud storage's address in code: it is pointed at the stand-in here.
            UnityEngine.Host.MapHost("profiles-backend.example", CloudStorage.Url);
            Backend.ProfileTokenIssued += CloudStorage.Accept;
            Analytics = new AnalyticsServer(5104, "bignumbers-account-services");
        }

        /// <summary>The family app's: its backend (empty, or from the seed file), the profiles' cloud storage, the Slack relay
        /// and the diagnostics endpoint.</summary>
        public static void StartFamily(string seedPath)
        {
            Stop();
            TellaRel = new TellaRelServer(5105, new[] { "bignumbers-family" }, seedPath);
            CloudStorage = new CloudStorageServer(5103, new Dictionary<string, string>());
            TellaRel.TokenIssued += CloudStorage.Accept;
            SlackRelay = new SlackRelayServer(5106);
            // The Slack sender names the relay's address in code: it is pointed at the stand-in here.
            UnityEngine.Host.MapHost("slack-relay.example", SlackRelay.Url);
            Diagnostics = new DiagnosticsServer(5107);
        }

        public static void Stop()
        {
            TellaRel?.Dispose();
            SlackRelay?.Dispose();
            Diagnostics?.Dispose();
            SignIn?.Dispose();
            Backend?.Dispose();
            CloudStorage?.Dispose();
            Analytics?.Dispose();
            (SignIn, Backend, CloudStorage, Analytics, TellaRel, SlackRelay, Diagnostics) = (null, null, null, null, null, null, null);
        }
    }
}
