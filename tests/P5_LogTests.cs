/*
 * Two tests of the file logger. The first installs it through SceneContext's extra binding hooks
 * with a 300-byte cap, then checks that a message logged during install and one logged after both
 * land once in application.log, and that after ten more messages the file stays within the cap,
 * ends with the newest message and has an application-prev.log beside it. The second checks that
 * the installer binds nothing in a container whose parent already holds a file logger, and that
 * with the initializer each message is written once.
 */
using System.IO;
using System.Linq;
using Start;
using TalreLin.Diagnostics.Logs;
using TalreLin.Diagnostics.Logs.Zenject;
using UnityEngine;
using Xunit;
using Zenject;
using FileLogger = TalreLin.Diagnostics.Logs.Zenject.FileLogger;

namespace Tests
{
    public class P5_LogTests
    {
        [Fact]
        public void P5_Log_WritesTheApplicationLogToAFileUnderPersistentDataPath_WithinMaxSize()
        {
            Play.Scene(() =>
            {
                // These static hooks run while the scene's SceneContext installs.
                SceneContext.ExtraBindingsInstallMethod = c => FileLoggerInstaller.Install(c, new FileLogger.Settings { maxSize = 300, filePath = "logs" });
                // The late hook logs while the context is still installing; that line must still
                // reach the file, and only once.
                SceneContext.ExtraBindingsLateInstallMethod = c => Debug.Log("while installing");
                Scenes.Object("Context").AddComponent<SceneContext>();
            });
            Host.RunFrames(1);
            Debug.LogWarning("first");
            // The file sits under the persistent data path, in the folder named by the settings'
            // filePath.
            string file = Path.Combine(Application.persistentDataPath, "logs", "application.log");
            string[] lines = File.ReadAllLines(file);
            Assert.Single(lines, l => l.EndsWith("[Log] while installing"));
            Assert.Single(lines, l => l.EndsWith("[Warning] first"));

            for (int i = 0; i < 10; i++) Debug.Log("message " + i);
            // With a 300-byte cap, ten more lines do not make the file grow past it; the older
            // content moves to application-prev.log.
            Assert.InRange(new FileInfo(file).Length, 1, 300);
            Assert.EndsWith("message 9", File.ReadAllLines(file).Last());
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "logs", "application-prev.log")));
        }

        [Fact]
        public void P5_Log_InstallersKeepOneLoggerAndDeliverEachMessageOnce()
        {
            Play.Scene(() => { });
            var outer = new DiContainer(new DiContainer[0]);
            // The parent's binding is under the base FileLogger type, since the alias names the
            // Zenject one.
            outer.BindInstance<TalreLin.Diagnostics.Logs.FileLogger>(new FileLogger(new FileLogger.Settings { maxSize = 1000, filePath = "outer" }));
            var inner = new DiContainer(new[] { outer });
            FileLoggerInstaller.Install(inner, new FileLogger.Settings { maxSize = 1000, filePath = "inner" });
            // Because the parent already has a file logger, the inner container gets neither an
            // appender nor an application logger binding.
            Assert.False(inner.HasBinding<ILogAppender>());
            Assert.False(inner.HasBinding<TalreLin.Diagnostics.Logs.IApplicationLogger>());

            var container = new DiContainer(new DiContainer[0]);
            FileLoggerInstaller.Install(container, new FileLogger.Settings { maxSize = 1000, filePath = "once" });
            ApplicationLoggerInitializer.Install(container);
            // No context runs the initializables here, so they are started by hand before logging.
            foreach (IInitializable initializable in container.ResolveAll<IInitializable>()) initializable.Initialize();
            Debug.Log("once");
            // Assert.Single fails if the message was delivered to the file twice.
            Assert.Single(File.ReadAllLines(Path.Combine(Application.persistentDataPath, "once", "application.log")), l => l.EndsWith("once"));
        }
    }
}
