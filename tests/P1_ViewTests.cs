/*
 * Builds a panel with a View, a ViewAnimator and a ViewToggler wired to a Toggle, then checks both
 * directions of the link: tapping the toggle shows the view and sets the animator's "visible"
 * bool, and hiding the view in code turns the toggle off. Frames are run after each step so the
 * changes propagate before the asserts.
 */
using System.IO;
using Start;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;
using Xunit;

namespace Tests
{
    public class P1_ViewTests
    {
        [Fact]
        public void P1_View_ShowsAndHidesWithItsAnimator_AndFollowsItsToggle()
        {
            View view = null;
            Animator animator = null;
            Toggle toggle = null;
            Play.Scene(() =>
            {
                GameObject panel = Scenes.Object("Panel");
                var viewAnimator = panel.AddComponent<ViewAnimator>();
                view = panel.GetComponent<View>();
                animator = panel.GetComponent<Animator>();
                Scenes.Set(viewAnimator, "animator", animator);
                // The view starts hidden, which the asserts after the first two frames check.
                Scenes.Set(view, "invisibleOnStart", true);
                toggle = Scenes.Object("Toggle").AddComponent<Toggle>();
                var toggler = panel.AddComponent<ViewToggler>();
                Scenes.Set(toggler, "target", view);
                Scenes.Set(toggler, "toggle", toggle);
            });
            Host.RunFrames(2);
            Assert.False(view.Visible);
            Assert.False(animator.GetBool("visible"));

            // The tap goes through the same command runner that handles "tap", with its output
            // discarded.
            new Commands(TextWriter.Null).Run("tap Toggle");
            Host.RunFrames(3);
            Assert.True(view.Visible);
            Assert.True(animator.GetBool("visible"));

            view.SetVisible(false);
            Host.RunFrames(3);
            // Hiding from code must reach back to the toggle, not only to the animator.
            Assert.False(toggle.isOn);
            Assert.False(animator.GetBool("visible"));
        }
    }
}
