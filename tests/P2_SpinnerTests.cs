/*
 * Checks that the spinner counts its requesters: each SetVisible call names an owner object, and
 * the spinner stays shown until every owner that asked for it has released it. The canvas group's
 * alpha is faded, so sixty frames run after each change for the fade to settle; once hidden, the
 * canvas is disabled too.
 */
using TalreLin.Views.Spinners;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class P2_SpinnerTests
    {
        [Fact]
        public void P2_Spinner_StaysVisibleWhileAnyRequesterWaits()
        {
            SpinnerView spinner = null;
            Play.Scene(() =>
            {
                GameObject go = Start.Scenes.Object("Spinner");
                go.AddComponent<Canvas>();
                go.AddComponent<CanvasGroupViewAnimator>();
                spinner = go.AddComponent<SpinnerView>();
                Start.Scenes.Set(spinner, "invisibleOnStart", true);
            });
            Host.RunFrames(2);
            var group = spinner.GetComponent<CanvasGroup>();
            Assert.Equal(0f, group.alpha);

            object login = new object(), sync = new object();
            spinner.SetVisible(true, login);
            spinner.SetVisible(true, sync);
            Host.RunFrames(60);
            Assert.Equal(1f, group.alpha);

            // Releasing login alone leaves sync still waiting, so the spinner stays visible at
            // full alpha.
            spinner.SetVisible(false, login);
            Host.RunFrames(60);
            Assert.True(spinner.Visible);
            Assert.Equal(1f, group.alpha);

            spinner.SetVisible(false, sync);
            Host.RunFrames(60);
            Assert.False(spinner.Visible);
            Assert.Equal(0f, group.alpha);
            // Fully hidden also turns the Canvas off, not only its alpha.
            Assert.False(spinner.GetComponent<Canvas>().enabled);
        }
    }
}
