/*
 * Checks the user dialogs. A wrong class code is reported in a dialog that has a single answer,
 * and Escape closes it; after that, a valid code moves on to avatar selection. Through
 * IUserDialogManager, a choice answers true only for Ok, and false for Cancel, Close, a tap on the
 * overlay and Escape. Requesting an answer of type int fails with an ArgumentException.
 */
using System;
using System.Collections.Generic;
using TalreLin.AccountServices.UserDialog;
using TalreLin.AccountServices.UserDialog.Choice;
using UniRx;
using UnityEngine;
using Xunit;
using Zenject;

namespace Tests
{
    public class A11_UserDialogTests
    {
        [Fact]
        public void A11_UserDialogs_AWrongClassCodeIsToldInADialogWithItsOneAnswer_EscapeDismissesIt()
        {
            Account.Boot();
            Account.LogIn("Student", "student-ada");
            Account.Type("Canvas/JoinClass/Code", "NOPE");
            Account.Tap("Canvas/JoinClass/Join");
            Assert.Equal(("Class code", "This class code is not valid : NOPE"), Account.Dialog());
            // The one-answer dialog has no Cancel button.
            Assert.False(Account.Shows("ProjectContext/Dialogs/Choice/ChoiceDialog(Clone)/Cancel"));

            Host.PressKey(KeyCode.Escape);
            Host.RunFrames(60);
            Assert.Null(Account.Dialog());
            Account.Type("Canvas/JoinClass/Code", "NUM4B");
            Account.Tap("Canvas/JoinClass/Join");
            Assert.True(Account.Shows("Canvas/AvatarSelection/Editor/Validate"));
        }

        [Fact]
        public void A11_UserDialogs_AChoiceIsYesOnlyForOk_EscapeSaysNo_AndAnAnswerTypeWithNoDialogFails()
        {
            Account.Boot();
            var dialogs = ProjectContext.Instance.Container.Resolve<IUserDialogManager>();
            var answers = new List<bool>();
            // Each round opens a fresh choice and taps one button, so answers gets one entry per
            // button, in loop order.
            foreach (string button in new[] { "Ok", "Cancel", "Close", "Overlay" })
            {
                dialogs.RequestChoice("Delete", "Delete Ada?", "Yes", "No").Subscribe(answers.Add);
                Account.TapDialog(button);
            }
            dialogs.RequestChoice("Delete", "Delete Ada?", "Yes", "No").Subscribe(answers.Add);
            Host.PressKey(KeyCode.Escape);
            Host.RunFrames(60);
            // Five answers: the four taps and then Escape. Only the first, Ok, is true.
            Assert.Equal(new[] { true, false, false, false, false }, answers);

            Exception error = null;
            // The error is checked right after Subscribe, so it must reach the onError callback
            // synchronously rather than being thrown.
            dialogs.Request<int>("Age", "How old are you?", "OK", null).Subscribe(_ => { }, e => error = e);
            Assert.IsType<ArgumentException>(error);
        }
    }
}
