using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class A1_InstallTests
    {
        [Fact]
        public void A1_Install_TheTeachersSessionIsKeptInTheLocalFileAcrossLaunches()
        {
            Account.Boot();
            Account.LogIn("Teacher", "teacher-lin");
            Assert.Equal("MainMenu", Account.ActiveScene);

            Account.Relaunch();
            Assert.Equal("MainMenu", Account.ActiveScene);
            Assert.Contains("teacher-lin", File.ReadAllText(Account.DataFile));
        }

        [Fact]
        public void A1_LocalStorage_NoFileWarns_ABadFileIsReportedAndReset()
        {
            var logs = new List<(LogType type, string text)>();
            Application.LogCallback listen = (text, _, type) => logs.Add((type, text));
            Application.logMessageReceived += listen;
            try
            {
                Account.Boot();
                Assert.Contains(logs, l => l.type == LogType.Warning && l.text.Contains(Account.DataFile));
                Assert.DoesNotContain(logs, l => l.type == LogType.Error);

                File.WriteAllText(Account.DataFile, "{\"entries\": [");
                Account.Relaunch();
                Assert.Contains(logs, l => l.type == LogType.Error && l.text.Contains("Reset model"));
                Account.LogIn("Teacher", "teacher-lin");
                Assert.Equal("MainMenu", Account.ActiveScene);
                Assert.Contains("teacher-lin", JObject.Parse(File.ReadAllText(Account.DataFile)).ToString());
            }
            finally
            {
                Application.logMessageReceived -= listen;
            }
        }

        [Fact]
        public void A1_LocalStorage_AFileInUseIsReadAgainOnce()
        {
            Account.Boot();
            Account.LogIn("Teacher", "teacher-lin");

            using (File.Open(Account.DataFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                Assert.ThrowsAny<IOException>(() => Account.Relaunch());

            var inUse = File.Open(Account.DataFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            Task.Delay(1000).ContinueWith(_ => inUse.Dispose());
            Account.Relaunch();
            Assert.Equal("MainMenu", Account.ActiveScene);
        }
    }
}
