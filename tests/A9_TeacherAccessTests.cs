/*
 * Checks the teacher mode's activation codes through the TeacherMode resolved from the project
 * container. A wrong code is refused and a valid one turns the mode on with a humanized index.
 * Both the mode and its index survive a relaunch. After the first code shown, a second code is
 * refused, while the code whose index shows empty is accepted and lets that refused code work
 * again.
 */
using TalreLin.AccountServices.TeacherAccess;
using Xunit;
using Zenject;

namespace Tests
{
    public class A9_TeacherAccessTests
    {
        static TeacherMode TeacherMode => ProjectContext.Instance.Container.Resolve<TeacherMode>();

        [Fact]
        public void A9_TeacherAccess_TheCodesTurnTheTeacherModeOnInTheirOrder_AndItIsKeptAcrossLaunches()
        {
            Account.Boot();
            Assert.False(TeacherMode.TryToActivate(1234));
            Assert.True(TeacherMode.TryToActivate(1357));
            // The humanized index of this code is ": 2".
            Assert.Equal(": 2", TeacherMode.GetHumanizedCodeIndex());

            Account.Relaunch();
            Assert.True(TeacherMode.Active);
            Assert.Equal(": 2", TeacherMode.GetHumanizedCodeIndex());
        }

        [Fact]
        public void A9_TeacherAccess_AnEarlierCodeIsRefused_TheLastGoesBackToTheFirst()
        {
            Account.Boot();
            Assert.True(TeacherMode.TryToActivate(1357));
            TeacherMode.Quit();
            Assert.False(TeacherMode.TryToActivate(2468));

            Assert.True(TeacherMode.TryToActivate(9999));
            // This code's humanized index is the empty string.
            Assert.Equal("", TeacherMode.GetHumanizedCodeIndex());
            TeacherMode.Quit();
            Assert.True(TeacherMode.TryToActivate(2468));
        }
    }
}
