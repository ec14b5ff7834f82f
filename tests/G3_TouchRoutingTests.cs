/*
 * Checks which events the touch manager sends to a Touchable. Listen subscribes to its down, drag
 * start, up and click events and records their names in arrival order. The tests show that a drag
 * gives no click, that a mouse counts as dragging only after moving more than two pixels, and that
 * blocked input or certain layers get no events.
 */
using System.Collections.Generic;
using System.Linq;
using TalreLin.BigNumbers.Utilities;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class G3_TouchRoutingTests
    {
        /// <summary>
        /// These are scene paths passed to GameObject.Find and to the Game helpers.
        /// </summary>
        const string Bubble = "MenuBubble/BubbleParents", Other = "MenuBubble/BubblePuzzle", GateLocker = "AgeGate/Locker";

        // What the touch manager tells the touchable at the path, in order (a drag is told once per frame it moves).
        static List<string> Listen(string path)
        {
            var heard = new List<string>();
            // GetComponent assumes the object at path has a Touchable, and the subscriptions stay
            // for the rest of the test.
            var touchable = GameObject.Find(path).GetComponent<Touchable>();
            touchable.OnTouchDownEvent += _ => heard.Add("down");
            touchable.OnDragStart += _ => heard.Add("drag start");
            touchable.OnTouchUpEvent += _ => heard.Add("up");
            touchable.OnClicked += _ => heard.Add("click");
            return heard;
        }

        [Fact]
        public void G3_TouchRouting_AFingerOnATouchable_IsDownDragUp_AndAClickOnlyWithoutDrag()
        {
            Game.Boot();
            List<string> heard = Listen(Bubble), heardByOther = Listen(Other);

            Game.Drag(Bubble, Other);
            // The finger goes down on Bubble and is lifted over Other. Bubble hears down, drag
            // start and up with no click.
            Assert.Equal(new[] { "down", "drag start", "up" }, heard);
            // Other hears nothing even though the finger ends on it.
            Assert.Empty(heardByOther);

            heard.Clear();
            Game.Touch(GateLocker, 1); // the bubble opened the age gate (once it is up, a tap beside it shuts it)
            Game.Touch(Bubble, 1);
            // A tap without movement gives a click, which arrives before up.
            Assert.Equal(new[] { "down", "click", "up" }, heard);
        }
    

        [Fact]
        public void G3_TouchRouting_AMouseWithoutTouches_DragsOnlyBeyondTwoPixels()
        {
            Game.Boot();
            List<string> heard = Listen(Bubble);
            Vector2 at = Game.ScreenPoint(Bubble);

            // The mouse moves 2 pixels and stays there, which still counts as a click.
            Host.Mouse(at, at + new Vector2(2f, 0f), at + new Vector2(2f, 0f));
            Host.RunFrames(60);
            Assert.Equal(new[] { "down", "click", "up" }, heard);

            heard.Clear();
            // The click before this one opened the age gate again, so the locker is tapped to shut
            // it.
            Game.Touch(GateLocker, 1);
            // The mouse moves 3 pixels, just past the threshold, which turns the same gesture into
            // a drag.
            Host.Mouse(at, at + new Vector2(3f, 0f), at + new Vector2(3f, 0f));
            Host.RunFrames(5);
            Assert.Equal(new[] { "down", "drag start", "up" }, heard);
        }

        [Fact]
        public void G3_TouchRouting_BlockedInputOrATouchableOnAnExcludedLayer_HearsNothing()
        {
            Game.Boot();
            List<string> heard = Listen(Bubble);

            // While m_BlockInput is set nothing is heard, and it is cleared again so the layer
            // checks below use normal input.
            TouchableManager.Instance.m_BlockInput = true;
            Game.Touch(Bubble, 1);
            Assert.Empty(heard);
            TouchableManager.Instance.m_BlockInput = false;

            foreach (string layer in new[] { "Puzzle", "Ground", "Ignore Raycast" })
            {
                // Each of the three layers alone must silence the bubble, which stays on the last
                // one after the loop.
                GameObject.Find(Bubble).layer = LayerMask.NameToLayer(layer);
                Game.Touch(Bubble, 1);
                Assert.Empty(heard);
            }
        }
    }
}
