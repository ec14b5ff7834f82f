/*
 * Turns taps on a closed house's wall into a knock count that opens the house and plays a welcome
 * if it reaches knockTarget within knockingDuration. Start subscribes OnHouseClicked to the wall's
 * Touchable. Each knock while the house is Closed plays a random knock sound and spawns a numbered
 * HouseKnockText scattered around the first knock. Each frame, Update prunes destroyed texts, ends
 * the knock window when time runs out (destroying the texts on a miss), and times the welcome. The
 * elapsed field is shared: it first times the knock window and then the welcome, and each phase
 * resets it on entry.
 */
using TalreLin.BigNumbers.Utilities;
using TalreLin.BigNumbers.Sound;

using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace TalreLin.BigNumbers.Core.House
{
    [RequireComponent(typeof(House))]
    public class HouseKnocker : MonoBehaviour
    {
        [SerializeField]
        private string welcomingSound = "Sound/Characters/NOOM 05_REAC 03";

        [SerializeField]
        private Color knockTextColor = Color.red;

        public string WelcomingSound { get { return welcomingSound; } }

        [SerializeField]
        private int knockTarget;
        [SerializeField]
        private int knockCounter;

        [SerializeField]
        private float knockingDuration;

        [SerializeField]
        private HouseKnockText knockTextPrefab;

        /// <summary>
        /// Destroyed texts compare equal to null under Unity's overloaded equality and are pruned
        /// each frame by UpdateKnockTexts.
        /// </summary>
        private List<HouseKnockText> knockTexts = new List<HouseKnockText>();

        private bool knocking;
        private bool welcoming;

        private House house;
        private HouseNoomState noomStateBeforeWelcoming;

        private float elapsed;

        private Vector3 firstKnockPosition;

        public void Start()
        {
            house = GetComponent<House>();
            house.Wall.GetComponent<Touchable>().OnTouchUpEvent += OnHouseClicked;
        }

        public void Update()
        {
            UpdateKnockTexts();
            UpdateKnocking();
            UpdateWelcoming();
        }

        private void UpdateKnockTexts()
        {
            knockTexts.RemoveAll(k => k == null);
        }

        /// <summary>
        /// Screen width over height, for example 1920 by 1080 gives about 1.78.
        /// </summary>
        public float GetCurrentRatio()
        {
            return ((float)Screen.width / (float)Screen.height);
        }

        private void OnHouseClicked(Touchable touchable)
        {
            // The knock lands at the pointer, converted to world space by the main camera, not at
            // the touchable's position.
            ProcessKnock(Camera.main.ScreenToWorldPoint(Input.mousePosition));
        }

        private void ProcessKnock(Vector3 position)
        {
            // Knocks on a house that is not Closed are ignored.
            if (house.HouseState == HouseState.Closed)
            {
                // Only the first knock starts the window; later knocks do not extend it, so every
                // knock must fall within knockingDuration of the first.
                if (!knocking)
                {
                    knocking = true;
                    elapsed = 0;
                }

                if (knockCounter == 0)
                {
                    firstKnockPosition = position;
                }

                knockCounter++;

                // The int overload excludes the upper bound, so this picks sound 1, 2 or 3.
                int idSound = UnityEngine.Random.Range(1, 4);
                SoundMgr.PlaySoundOnCam("FX/toc" + idSound);

                HouseKnockText text = Instantiate(knockTextPrefab);
                text.transform.parent = house.Wall;

                // Even counts land right of the first knock by 0.25 to 0.5 times the count, and
                // odd counts land left; both get a vertical jitter of up to 0.25 times the count,
                // so knock 4 lands 1 to 2 units to the right.
                if (knockCounter == 1)
                {
                    position.z = -10;
                    // The int overload of Range returns 1 here, so the first text sits one unit
                    // above the tap, at z -10.
                    position.y += UnityEngine.Random.Range(1, 2);

                    firstKnockPosition = position;
                }
                else if (knockCounter % 2 == 0)
                {
                    position = firstKnockPosition;
                    position.x += UnityEngine.Random.Range(knockCounter * 0.25f, knockCounter * 0.5f);
                    position.y += UnityEngine.Random.Range(knockCounter * -0.25f, knockCounter * 0.25f);
                }
                else
                {
                    position = firstKnockPosition;
                    position.x += UnityEngine.Random.Range(knockCounter * -0.25f, knockCounter * -0.5f);
                    position.y += UnityEngine.Random.Range(knockCounter * -0.25f, knockCounter * 0.25f);
                }

                text.transform.position = position;

                // Counts 1 to 10 take their colors from NoomMgr; later counts use knockTextColor.
                text.SetColor(knockCounter <= 10 ? NoomMgr.GetNoomColor(knockCounter) : knockTextColor);
                text.SetNumber(knockCounter);
                // Each text pulses in, then fades over the time left in the window, so all texts
                // finish near its end: with knockingDuration 3 and a knock at 1.2 s, the fade
                // lasts 1.8 s.
                text.SetNextState(KnockTextState.Fading, knockingDuration - elapsed);

                knockTexts.Add(text);

                // Resetting before StartWelcoming leaves knocking false and the counter at 0; the
                // texts stay in the list and switch to Success.
                if (knockCounter >= knockTarget)
                {
                    ResetKnock();
                    StartWelcoming();
                }
            }
        }

        private void UpdateKnocking()
        {
            if (knocking)
            {
                elapsed += Time.deltaTime;
                if (elapsed >= knockingDuration)
                {
                    ResetKnock();

                    if (knockCounter < knockTarget)
                    {
                        knockTexts.ForEach(k => Destroy(k.gameObject));
                        knockTexts.Clear();
                    }
                }
            }
        }

        private void ResetKnock()
        {
            knocking = false;
            elapsed = 0;

            knockCounter = 0;
        }

        private void StartWelcoming()
        {
            // UpdateWelcoming measures from here: between 2 and 5 s it holds the noom at Happy,
            // and after 5 s FinishWelcoming restores the noom state saved below.
            welcoming = true;
            elapsed = 0;

            noomStateBeforeWelcoming = house.NoomState;

            // Stops any earlier welcome coroutine so two never overlap.
            StopAllCoroutines();
            StartCoroutine(StartWelcomingAnimated());

            knockTexts.ForEach(k => k.SetState(KnockTextState.Success, 1));
        }

        private void UpdateWelcoming()
        {
            if (welcoming)
            {
                elapsed += Time.deltaTime;
                if (elapsed > 2f)
                {
                    // Assigned every frame between 2 and 5 s, overriding any other noom state
                    // change in that span.
                    house.NoomState = HouseNoomState.Happy;
                }

                if (elapsed > 5)
                {
                    FinishWelcoming();
                }
            }
        }

        private void FinishWelcoming()
        {
            welcoming = false;
            elapsed = 0;

            house.NoomState = noomStateBeforeWelcoming;
        }

        private IEnumerator StartWelcomingAnimated()
        {
            // Runs before the first yield, so the house opens on the same frame as the final
            // knock.
            house.HouseState = HouseState.Open;
            house.NoomState = HouseNoomState.Idle;

            yield return new WaitForSeconds(1.5f);

            house.NoomState = HouseNoomState.Happy;
            SoundMgr.PlaySoundOnCam(welcomingSound, 0.4f);
        }
    }
}
