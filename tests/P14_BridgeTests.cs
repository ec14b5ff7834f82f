/*
 * Boots the family, installs the bridge asset into an empty container, and checks that the
 * container resolves the very same logger the manager holds and the first FileLogger among that
 * logger's appenders.
 */
using System.Linq;
using TalreLin.Diagnostics.Logs;
using TellaRel.Zenject;
using UnityEngine;
using Xunit;
using Zenject;

namespace Tests
{
    public class P14_BridgeTests
    {
        [Fact]
        public void P14_Bridge_BindsTheManagersLoggerAndItsFileLoggerIntoTheGamesContainer()
        {
            Family.Boot();
            var container = new DiContainer(new DiContainer[0]);

            ScriptableObject.CreateInstance<TellaRelBridge>().Install(container);

            Assert.Same(Family.Manager.Logger, container.Resolve<ApplicationLogger>());
            // If the logger has no file appender, FirstOrDefault gives null and the resolved
            // FileLogger must then be null as well.
            Assert.Same(Family.Manager.Logger.LogAppenders.OfType<FileLogger>().FirstOrDefault(), container.Resolve<FileLogger>());
        }
    }
}
