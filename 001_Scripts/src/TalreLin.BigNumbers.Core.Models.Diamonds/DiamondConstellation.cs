/*
 * Drives a row of Diamond objects through their visual states from one achieved count. Callers
 * change the count directly, through the Achieve and Reset methods, or through UpdateState. Update
 * compares achieved with achievedOld every frame and reapplies the states without animation
 * whenever they differ. UpdateState maps each diamond's index to a DiamondState and, only when the
 * count grew by exactly one, starts coroutines that stage the change. Counters and flags track
 * those coroutines so that IsAnimating and UpdateStateAnimated can wait for them.
 */
using static TalreLin.BigNumbers.App.ProfileContextManager;
using TalreLin.BigNumbers.Sound;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Models.Diamonds
{
    public class DiamondConstellation : MonoBehaviour
    {
        [Range(0, 6)]
        private int achievedOld = -1;

        /// <summary>
        /// Extra seconds, on top of the beam lifetime, before the next diamond turns Achievable
        /// during an animated step.
        /// </summary>
        [SerializeField]
        private float achievableDelay = 2;
        [SerializeField]
        private List<Diamond> diamonds;
        public List<Diamond> Diamonds => diamonds;

        [SerializeField]
        private bool animationsEnabled;
        [Range(0, 6)]
        [SerializeField]
        public int achieved;
        public int Achieved => achieved;
        private bool animatingAchieve;
        /// <summary>
        /// Number of running AchieveAnimation coroutines; animatingAchieve is cleared only when
        /// this returns to zero, so overlapping animations keep IsAnimating true.
        /// </summary>
        private int animatingAchieveCount;
        private bool animatingAchievable;
        /// <summary>
        /// Same bookkeeping for AchievableAnimation coroutines.
        /// </summary>
        private int animatingAchievableCount;

        public void OnEnable()
        {
            // If an animation was still marked as running, the diamonds are set straight to their
            // final states. Since OnDisable already cleared animatingAchieve, only a pending
            // achievable animation leads to this re-sync.
            if (animatingAchieve || animatingAchievable)
                UpdateState(false);
            animatingAchievable = false;
            animatingAchieve = false;
            animatingAchievableCount = 0;
            animatingAchieveCount = 0;
        }

        public void OnDisable()
        {
            animatingAchieve = false;
        }

        public void Start()
        {
            // Keeps a list assigned in the inspector; only an empty one is filled from child
            // Diamond components.
            diamonds = diamonds.Count > 0 ? diamonds : GetComponentsInChildren<Diamond>().ToList();
        }

        public void Update()
        {
            // Validate if is needed to update the diamonds
            if (achieved != achievedOld)
            {
                // Runs once per change, because UpdateState then sets achievedOld to achieved.
                // This is why AchieveDiamond, ResetAchieved and AchieveConstellation show their
                // result unanimated.
                UpdateState(false);
            }
        }

        /// <summary>
        /// Coroutine for callers that must wait: it sets the count with animation allowed and ends
        /// only when both animation flags are clear, including animations started earlier.
        /// </summary>
        public IEnumerator UpdateStateAnimated(int achieved)
        {
            UpdateState(achieved);
            yield return new WaitWhile(() => IsAnimating());
        }

        /// <summary>
        /// Update the current diamonds state with animation.
        /// </summary>
        public void UpdateState(int achieved, bool animate = true)
        {
            this.achieved = achieved;
            UpdateState(animate);
        }

        /// <summary>
        /// Update the current diamonds state with animation.
        /// </summary>
        public void UpdateState(bool animate = true)
        {
            // Caps achieved at the number of diamonds; values below zero are left as they are.
            ValidateAchievedValue();

                // Calculates the diamonds state
            int achievedCount = achieved - achievedOld;
            // Example: going from 2 to 3 animates, while 2 to 4 or 3 to 3 sets every state
            // directly.
            animate = animate && achievedCount == 1;

            if (achievedCount < 0)  // reseting achieved
            {
                // A lower count cancels the running coroutines and zeroes the counters, so a late
                // step cannot overwrite the reset states or decrement counters that were already
                // cleared.
                StopAllCoroutines();
                animatingAchieve = false;
                animatingAchievable = false;
                animatingAchieveCount = 0;
                animatingAchievableCount = 0;
            }

            foreach (Diamond diamond in diamonds)
            {
                DiamondState state = GetDiamondState(diamond);
                if (animate)
                {
                    switch (state)
                    {
                        case DiamondState.NextAchieved:
                            diamond.State = DiamondState.NextAchieved;
                            break;
                        case DiamondState.Achieved:
                            // Only the newly reached diamond takes this branch. The last diamond
                            // ends in NextAchieved rather than Achieved, and the first of a
                            // six-diamond set skips waiting for its beam.
                            StartCoroutine(AchieveAnimation(diamond, IsDiamondLast(diamond), !IsDiamondFirst(diamond)));
                            break;
                        case DiamondState.Achievable:
                            // The following diamond turns Achievable only after the beam lifetime
                            // plus achievableDelay.
                            StartCoroutine(AchievableAnimation(diamond));
                            break;
                        case DiamondState.Unachieved:
                            diamond.State = DiamondState.Unachieved;
                            break;
                    }
                }
                else diamond.State = state;
               
            }
            
            // Recording the applied count stops Update from applying it again.
            achievedOld = Achieved;
        }

        /// <summary>
        /// Gets the diamond at the achived position.
        /// </summary>
        public Diamond GetDiamond()
        {
            return GetDiamond(achieved);
        }

        /// <summary>
        /// Gets the diamond at the specified position.
        /// </summary>
        public Diamond GetDiamond(int index)
        {
            // Clamps into the range 0 to Count - 1, so GetDiamond() with every diamond achieved
            // returns the last one. On an empty list the index still ends at 0 and the indexer
            // throws.
            index = Math.Min(diamonds.Count - 1, index);    // Validate max diamonds count
            index = Math.Max(0, index);                     // Validate min diamonds count
            return diamonds[index];
        }

        public bool IsAchievedAndUpToDate()
        {
            // True once every diamond is achieved and that count has already been applied by
            // UpdateState.
            return IsAchieved() && achieved == achievedOld;
        }

        /// <summary>
        /// Check if the diamond constellation is achieved.
        /// </summary>
        public bool IsAchieved()
        {
            return Achieved == diamonds.Count;
        }

        /// <summary>
        /// Check if the penultimate diamond is achieved.
        /// </summary>
        public bool IsNextAchieved()
        {
            return Achieved == diamonds.Count - 1;
        }

        /// <summary>
        /// Achieve the next diamond in the current constellation.
        /// </summary>
        public void AchieveDiamond()
        {
            // Only changes the count; no upper limit is checked until ValidateAchievedValue runs
            // inside UpdateState.
            achieved++;
        }

        /// <summary>
        /// Reset the diamond achieved;
        /// </summary>
        public void ResetAchieved()
        {
            achieved = 0;
        }

        /// <summary>
        /// Achieve all diamonds in the current constellation.
        /// </summary>
        public void AchieveConstellation()
        {
            achieved = diamonds.Count;
        }

        /// <summary>
        /// Achieve all diamonds in the constellation to the specified number.
        /// </summary>
        public void AchieveConstellation(int achieved)
        {
            this.achieved = achieved;
        }

        #region Functions
        private IEnumerator AchieveAnimation(Diamond diamond, bool last, bool waitForBeamToFinish = true)
        {
            animatingAchieveCount++;
            animatingAchieve = true;
            if (waitForBeamToFinish)
                yield return new WaitForSeconds(diamond.Beam.startLifetime);
            if (last)
                diamond.State = DiamondState.NextAchieved;
            else
                diamond.State = DiamondState.Achieved;
            yield return new WaitForSeconds(0.8f);
            diamond.Explode();
            SoundMgr.PlaySoundOnCam("FX/NOOM_REACTION_YEAH_04", 0.4f);
            yield return new WaitForSeconds(diamond.Explosion.startLifetime);

            // The rating request is only considered for the first diamond of a six-diamond set.
            // FinishAchieveAnimation runs after the request reports a result or an error, so
            // IsAnimating stays true while it is pending. AddTo ties the subscription to this
            // component's lifetime.
            if (IsDiamondFirst(diamond) && AppContextService.CanShowRateAppDialog())
            {
                AppContextService.RequestRateApp().Subscribe(
                    x => {
                        Debug.Log("requesting review result:" + x);
                        FinishAchieveAnimation();
                    }, 
                    ex => 
                    {
                        Debug.LogException(new Exception("exception requesting review:" + ex));
                        FinishAchieveAnimation();
                    }).AddTo(this);
            }
            else
            {
                FinishAchieveAnimation();
            }
        }

        private void FinishAchieveAnimation()
        {
            animatingAchieveCount--;
            // The flag clears only when the last overlapping achieve animation finishes.
            if (animatingAchieveCount == 0)
                animatingAchieve = false;
        }

        private IEnumerator AchievableAnimation(Diamond diamond)
        {
            animatingAchievableCount++;
            animatingAchievable = true;
            yield return new WaitForSeconds(diamond.Beam.startLifetime + achievableDelay);   // Wait for the diamond achieved to animate
            diamond.State = DiamondState.Achievable;
            animatingAchievableCount--;
            if (animatingAchievableCount == 0)
                animatingAchievable = false;
        }

        public bool IsAnimating() => animatingAchieve || animatingAchievable;


        #region State condition
        private bool IsDiamondAlreadyAchieved(int index) => index < Achieved - 1;
        private bool IsDiamondPreviousAchieved(int index) => index == Achieved - 2 && index >= 1;
        private bool IsDiamondAchieved(int index) => index == Achieved - 1;
        private bool IsDiamondAchievable(int index) => index == Achieved;
        private bool IsDiamondUnachieved(int index) => index > Achieved;
        private bool IsDiamondLast(int index) => index == diamonds.Count - 1;


        private bool IsDiamondAlreadyAchieved(Diamond diamond) => IsDiamondAlreadyAchieved(GetDiamondIndex(diamond));
        private bool IsDiamondPreviousAchieved(Diamond diamond) => IsDiamondPreviousAchieved(GetDiamondIndex(diamond));
        private bool IsDiamondAchieved(Diamond diamond) => IsDiamondAchieved(GetDiamondIndex(diamond));
        private bool IsDiamondAchievable(Diamond diamond) => IsDiamondAchievable(GetDiamondIndex(diamond));
        private bool IsDiamondUnachieved(Diamond diamond) => IsDiamondUnachieved(GetDiamondIndex(diamond));
        /// <summary>
        /// A diamond counts as first only in a constellation of exactly six.
        /// </summary>
        private bool IsDiamondFirst(Diamond diamond) => diamonds.Count == 6 && diamond == diamonds[0];
        private bool IsDiamondLast(Diamond diamond) => diamonds.Count > 0 && diamond == diamonds[diamonds.Count - 1];

        /// <summary>
        /// Checked in order. With six diamonds and achieved 3, indices 0 and 1 give NextAchieved, 2
        /// gives Achieved, 3 gives Achievable, and 4 and 5 give Unachieved. With achieved 0, index
        /// 0 is Achievable and the rest are Unachieved.
        /// </summary>
        private DiamondState GetDiamondState(int index)
        {
            if (IsDiamondPreviousAchieved(index))
                return DiamondState.NextAchieved;
            if (IsDiamondAlreadyAchieved(index))
                return DiamondState.NextAchieved;
            if (IsDiamondAchieved(index))
                return DiamondState.Achieved;
            if (IsDiamondAchievable(index))
                return DiamondState.Achievable;
            if (IsDiamondUnachieved(index))
                return DiamondState.Unachieved;
            return DiamondState.Unachieved;
        }

        private DiamondState GetDiamondState(Diamond diamond) => GetDiamondState(GetDiamondIndex(diamond));

        /// <summary>
        /// Linear search by equality, returning -1 when the diamond is not in the list.
        /// </summary>
        private int GetDiamondIndex(Diamond diamond)
        {
            int index = 0;
            foreach (Diamond diamond1 in diamonds)
            {
                if (diamond1 == diamond)
                    return index;
                index++;
            }
            return -1;
        }
        #endregion


        #region Validators
        private void ValidateAchievedValue()
        {
            achieved = achieved > diamonds.Count ? diamonds.Count : achieved;
        }
        #endregion


        #endregion
    }
}
