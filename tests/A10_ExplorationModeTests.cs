/*
 * Checks the exploration mode of the account services end to end. Each test boots on a copy of the
 * seed in which the teacher holds one plan claim, logs in through the Account helper, and reads
 * the mode's Enabled flag from the project container. An "exploration-trial" claim turns the mode
 * on at login and shows its notice, whose Contact and TeacherGuide buttons each open a page. Any
 * other claim leaves the mode off, and it stays off after a relaunch without the backend.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Zenject;

namespace Tests
{
    public class A10_ExplorationModeTests
    {
        /// <summary>
        /// Resolved on every read instead of being held in a field, so it reads whichever project
        /// container is current after a Boot or Relaunch.
        /// </summary>
        static bool ExplorationMode => ProjectContext.Instance.Container.Resolve<TalreLin.AccountServices.ExplorationMode.ExplorationMode>().Enabled;

        // The seed, with the teacher's account holding a claim of this name.
        static string SeedWithTeacherClaim(string claim)
        {
            // The seed file that Account.Seed names is parsed and edited in memory; the file
            // itself is left unchanged.
            JObject seed = JObject.Parse(File.ReadAllText(Account.Seed));
            // Replaces the teacher's whole claims array with one claim of type "plan". First
            // throws if no user has this id.
            seed["users"].First(u => (string)u["id"] == "teacher-lin")["claims"] = new JArray(new JObject { ["name"] = claim, ["type"] = "plan" });
            // GetTempFileName creates an empty file with a unique name, and WriteAllText then
            // overwrites it, so tests running in parallel don't share a seed.
            string path = Path.GetTempFileName();
            File.WriteAllText(path, seed.ToString());
            return path;
        }

        [Fact]
        public void A10_ExplorationMode_TheTeachersClaimTurnsItOnAtLogin()
        {
            Account.Boot(SeedWithTeacherClaim("exploration-trial"));
            // Checked before login, so the claim must only take effect once the teacher is logged
            // in.
            Assert.False(ExplorationMode);
            Account.LogIn("Teacher", "teacher-lin");
            Assert.True(ExplorationMode);
            Assert.Equal("MainMenu", Account.ActiveScene);
        }

        [Fact]
        public void A10_ExplorationMode_TheTeacherSeesItsNotice_WhichOpensTheContactFormAndTheExplorationTeacherGuide()
        {
            Account.Boot(SeedWithTeacherClaim("exploration-trial"));
            Account.LogIn("Teacher", "teacher-lin", 120);
            // The notice's contact button is hidden until the ExplorationMode element is tapped
            // open.
            Assert.False(Account.Shows("Canvas/Exploration/Contact"));

            Account.Tap("Canvas/ExplorationMode", 30);
            Account.Tap("Canvas/Exploration/Contact", 1);
            // OpenedUrls[^1] is the most recently opened URL, so each of these asserts checks only
            // the tap just made.
            Assert.Equal("https://company.example/contact", Application.OpenedUrls[^1]);
            Account.Tap("Canvas/Exploration/TeacherGuide", 1);
            Assert.Equal("https://company.example/exploration-teacher-guide", Application.OpenedUrls[^1]);
        }

        [Fact]
        public void A10_ExplorationMode_AnotherClaimLeavesItOff_AndOfflineTheTeacherGoesOnWithoutIt()
        {
            Account.Boot(SeedWithTeacherClaim("premium"));
            Account.LogIn("Teacher", "teacher-lin", 120);
            Assert.False(ExplorationMode);
            Assert.False(Account.Shows("Canvas/ExplorationMode"));

            // Stopping the backend before Relaunch makes the app start offline. It must still
            // reach MainMenu from the saved session, with the mode off.
            Start.Servers.Backend.Dispose();
            Account.Relaunch();
            Assert.False(ExplorationMode);
            Assert.Equal("MainMenu", Account.ActiveScene);
        }
    }
}
