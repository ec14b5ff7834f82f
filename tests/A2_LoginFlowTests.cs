/*
 * Checks login flows end to end. A student logs in, joins a class by code, validates an avatar and
 * lands in the first puzzle scene. After a relaunch the student is welcomed back by name and
 * continues by tapping the avatar. A teacher with no class is shown the onboarding prompt.
 */
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class A2_LoginFlowTests
    {
        [Fact]
        public void A2_LoginFlow_StudentSignsInJoinsAClassPicksAnAvatarAndPlays()
        {
            Account.Boot();
            Account.LogIn("Student", "student-ada");
            Account.Type("Canvas/JoinClass/Code", "NUM4B");
            Account.Tap("Canvas/JoinClass/Join");
            Account.Tap("Canvas/AvatarSelection/Editor/Validate", 120);
            Assert.Equal("ScIntroPuzzle", Account.ActiveScene);
        }

        [Fact]
        public void A2_LoginFlow_TheStudentIsWelcomedBackByName_AndATeacherWithNoClassIsAskedToCreateOne()
        {
            Account.Boot(SeedWithATeacherWithNoClass());
            Account.PlayAsAda();
            // The relaunch starts from the session saved by PlayAsAda, which makes the
            // welcome-back screen appear.
            Account.Relaunch();
            Assert.Equal("Welcome back, Ada!", GameObject.Find("Canvas/WelcomeBack/Message").GetComponent<Text>().text);
            Account.Tap("Canvas/WelcomeBack/Avatar", 120);
            Assert.Equal("ScIntroPuzzle", Account.ActiveScene);

            // Booting again on a fresh copy of the seed starts the teacher's part from scratch.
            Account.Boot(SeedWithATeacherWithNoClass());
            Account.LogIn("Teacher", "teacher-bo", 120);
            Assert.True(Account.Shows("Canvas/Onboarding/GoToAccount"));
        }

        static string SeedWithATeacherWithNoClass()
        {
            // Copies the default seed and appends a teacher user with no class, written into its
            // own temporary folder.
            JObject seed = JObject.Parse(File.ReadAllText(Account.Seed));
            ((JArray)seed["users"]).Add(new JObject { ["id"] = "teacher-bo", ["userName"] = "Mr Bo", ["type"] = "teacher" });
            string path = Path.Combine(Directory.CreateTempSubdirectory("seed").FullName, "seed.json");
            File.WriteAllText(path, seed.ToString());
            return path;
        }
    }
}
