/*
 * Opens the first achieved stars of its list and closes the rest, e.g. achieved 2 of 5 opens stars
 * 0 and 1. Changes made through the Achieve methods are picked up by Update and applied with
 * animation next frame.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Map {
    public class StarConstellation : MonoBehaviour {
        [SerializeField] private List<Star> stars;
        [SerializeField] private int achieved;
        private int achievedOld;

        public int Achieved => achieved;

        public List<Star> Stars => stars;

        public void Start() {
            stars = stars.Count > 0 ? stars : GetComponentsInChildren<Star>().ToList();
            UpdateState();
        }

        public void Update() {
            if (achieved != achievedOld) {
                UpdateState();
            }
        }

        /// <summary>
        /// Sets the count and applies it now instead of waiting for Update.
        /// </summary>
        public void UpdateState(int achieved, bool animate = true) {
            AchieveStar(achieved);
            UpdateState(animate);
        }

        public void UpdateState(bool animate = true) {
            int index = 0;

            foreach (Star star in stars) {
                if (index < achieved) {
                    star.State = StarState.Open;
                }
                else {
                    star.State = StarState.Closed;
                }

                // When animating, each star's own Update sees the new State and fades; otherwise
                // the star is applied immediately.
                if (!animate) {
                    star.UpdateState(false);
                }

                index++;
            }

            achievedOld = achieved;
        }

        public void ResetAchieved() {
            achieved = 0;
        }

        public void AchieveStar() {
            achieved += 1;
        }

        public void AchieveStar(int achieved) {
            this.achieved = achieved;
        }

        public void Achieve() {
            achieved = stars.Count;
        }
    }
}
