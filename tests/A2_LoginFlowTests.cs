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
    }
}
