/*
 * Checks local persistence. A teacher's session survives a relaunch and is written into the
 * account data file. The account services' own file storage, installed on its own into a fresh
 * container, warns when its file is missing. When the file holds broken JSON, it logs a "Reset
 * model" error and starts over. It throws an IOException while another handle holds the file
 * exclusively, and reads the file once that lock is released.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using TalreLin.AccountServices.Installers;
using UnityEngine;
using VALROVIA.Persistence;
using Xunit;
using Zenject;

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

        // The account services' own local file storage, which an app without a storage of its own installs with them
        // (the account product keeps their data in the game's app storage instead).
        static FileBaseDataStorage InstallStorage()
        {
            // The installer is created in code with a relative path; the storage is expected to
            // place it under persistentDataPath, as StorageFile spells out.
            var installer = ScriptableObject.CreateInstance<StorageScriptableInstaller>();
            installer.filePath = "data/accountservices.json";
            var container = new DiContainer();
            // Installing into a new DiContainer gives each call a new FileBaseDataStorage that
            // reads the file afresh.
            installer.Install(container);
            return container.Resolve<FileBaseDataStorage>();
        }

        /// <summary>
        /// The absolute path the storage is expected to use: the relative filePath under
        /// Application.persistentDataPath.
        /// </summary>
        static string StorageFile => Path.Combine(Application.persistentDataPath, "data/accountservices.json");

        static void SaveTeacher(FileBaseDataStorage storage)
        {
            storage.SetString("LoginAccess.Save", "{\"userInfo\": {\"id\": \"teacher-lin\"}}");
            // Save writes the entry to disk, and the later file reads and the re-installed storage
            // check for it.
            storage.Save();
        }

        [Fact]
        public void A1_LocalStorage_NoFileWarns_ABadFileIsReportedAndReset()
        {
            var logs = new List<(LogType type, string text)>();
            Application.LogCallback listen = (text, _, type) => logs.Add((type, text));
            Application.logMessageReceived += listen;
            try
            {
                Play.Scene(() => { });
                FileBaseDataStorage storage = InstallStorage();
                // A missing file gives a warning that names its path, and no error.
                Assert.Contains(logs, l => l.type == LogType.Warning && l.text.Contains(StorageFile));
                Assert.DoesNotContain(logs, l => l.type == LogType.Error);

                // Truncated JSON makes the next install fail to parse the file.
                File.WriteAllText(StorageFile, "{\"entries\": [");
                storage = InstallStorage();
                Assert.Contains(logs, l => l.type == LogType.Error && l.text.Contains("Reset model"));
                SaveTeacher(storage);
                // After the reset the storage still works: saving writes JSON that parses and
                // contains the teacher's id.
                Assert.Contains("teacher-lin", JObject.Parse(File.ReadAllText(StorageFile)).ToString());
            }
            finally
            {
                Application.logMessageReceived -= listen;
            }
        }

        [Fact]
        public void A1_LocalStorage_AFileInUseIsReadAgainOnce()
        {
            Play.Scene(() => { });
            SaveTeacher(InstallStorage());

            // While this exclusive handle is open, installing throws; ThrowsAny also accepts
            // subclasses of IOException.
            using (File.Open(StorageFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                Assert.ThrowsAny<IOException>(() => InstallStorage());

            var inUse = File.Open(StorageFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            // The handle is released about a second later on a background task, so the install
            // below starts while the file is still locked and must succeed on a later read.
            Task.Delay(1000).ContinueWith(_ => inUse.Dispose());
            Assert.Contains("teacher-lin", InstallStorage().GetString("LoginAccess.Save"));
        }
    }
}
