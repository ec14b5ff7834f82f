// Boots the engine for a test, in a persistent-data folder of its own, on a scene that the test builds.
using System;
using System.IO;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Tests share one engine and static state, hence the assembly attribute that turns off
    /// parallel runs.
    /// </summary>
    public static class Play
    {
        public static void Scene(Action build)
        {
            // A new temporary folder per boot, so files such as logs from earlier tests are not
            // seen.
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory("bignumbers-test").FullName);
            // Provides the ProjectContext resource that Zenject looks for at startup.
            Host.RegisterResource("ProjectContext", Host.Asset(() => new GameObject("ProjectContext", typeof(Zenject.ProjectContext))));
            Host.RegisterScene("Test", build);
            Host.Boot("Test");
        }

        /// <summary>Runs frames until the task ends, as the program's callers await it: its result, or its exception thrown.</summary>
        public static T Await<T>(UniTask<T> task, int maxFrames = 3600)
        {
            var awaiter = task.GetAwaiter();
            Assert.True(Host.RunUntil(() => awaiter.IsCompleted, maxFrames), "the task did not end");
            // Returns the result, or rethrows the task's exception.
            return awaiter.GetResult();
        }
    }
}
