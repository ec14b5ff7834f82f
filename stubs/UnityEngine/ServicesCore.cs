// Stand-in for Unity Gaming Services' core package (part of the Unity engine stand-in): initialisation keeps the
// options' environment and succeeds at once; no service is reached.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Unity.Services.Core
{
    public class InitializationOptions
    {
        internal readonly Dictionary<string, object> values = new();

        public InitializationOptions SetOption(string key, string value)
        {
            values[key] = value;
            return this;
        }
    }

    public static class UnityServices
    {
        public static string Environment { get; private set; }

        public static Task InitializeAsync() => InitializeAsync(new InitializationOptions());

        /// <summary>
        /// Completes at once and never reaches any service, unlike Unity's InitializeAsync, which
        /// initializes the registered services and can fail.
        /// </summary>
        public static Task InitializeAsync(InitializationOptions options)
        {
            Environment = options.values.TryGetValue(Environments.EnvironmentsOptionsExtensions.EnvironmentNameKey, out object name) ? (string)name : "production";
            return Task.CompletedTask;
        }
    }
}

namespace Unity.Services.Core.Environments
{
    public static class EnvironmentsOptionsExtensions
    {
        internal const string EnvironmentNameKey = "com.unity.services.core.environment-name";

        public static InitializationOptions SetEnvironmentName(this InitializationOptions self, string environmentName) => self.SetOption(EnvironmentNameKey, environmentName);
    }
}
