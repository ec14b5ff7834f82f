/*
 * Checks the parent gate's age rule, with each call reporting whether the gate passed or was
 * closed. It also checks that a gate already passed in a session lets the next one through without
 * input.
 */
using System;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class T8_ParentGateTests
    {
        const string Year = "TellaRelManager/Dialogs/ParentsGateDialogProvider/UserDialogPrefab(Clone)/InputField";

        static (bool passed, bool closed) Gate(int age)
        {
            bool passed = false, closed = false;
            // The first callback runs when the gate passes and the second when it is closed.
            Family.Manager.GoTroughParentGate(() => passed = true, () => closed = true);
            Host.RunFrames(10);
            // The typed year is the current year minus the age, so age 17 gives a year one later
            // than age 18; an age of 0 types nothing.
            if (age > 0) Account.Type(Year, (DateTime.Now.Year - age).ToString());
            Host.RunFrames(60);
            return (passed, closed);
        }

        [Fact]
        public void T8_ParentGate_RefusesAChildsBirthYear_AndLetsAnAdultThrough()
        {
            Family.Boot();

            Assert.Equal((false, true), Gate(9));
            Assert.Equal((true, false), Gate(40));
        }

        [Fact]
        public void T8_ParentGate_AgeBounds_AndNoSecondGateInTheSameSession()
        {
            Family.Boot();

            // Age 17 is refused and 18 passes, while a year 150 back is refused as too old.
            Assert.Equal((false, true), Gate(17));
            Assert.Equal((false, true), Gate(150));
            Assert.Equal((true, false), Gate(18));
            // Nothing is typed here, yet the gate passes because the age-18 pass earlier in this
            // session still holds.
            Assert.Equal((true, false), Gate(0));
        }
    }
}
