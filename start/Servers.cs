// The servers' stand-ins that the account services call, on the loopback ports that 012's settings assets name.
using System.Collections.Generic;
using Servers.Analytics;
using Servers.Backend;
using Servers.CloudStorage;
using Servers.SignIn;

namespace Start
{
    public static class Servers
    {
        public static SignInServer SignIn { get; private set; }
        public static BackendServer Backend { get; private set; }
        public static CloudStorageServer CloudStorage { get; private set; }
        public static AnalyticsServer Analytics { get; private set; }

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

        public static void Stop()
        {
            SignIn?.Dispose();
            Backend?.Dispose();
            CloudStorage?.Dispose();
            Analytics?.Dispose();
        }
    }
}
