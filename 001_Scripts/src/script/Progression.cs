/*
 * Summarises progress and orders progress records by diamonds collected first, then
 * maxCashAndPurchases, currentCash and timeSpentInGame.
 */
using System;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Progression
{
    [Serializable]
    public class Progression : IComparable<Progression>
    {
        public int diamondsCollected;
        public int totalDiamonds;

        /// <summary>
        /// 3 of 12 collected gives 0.25; with totalDiamonds at 0, float division yields NaN or
        /// infinity rather than throwing.
        /// </summary>
        public float Percentage => (float)diamondsCollected / (float)totalDiamonds;

        public float maxCashAndPurchases;
        public float timeSpentInGame;
        public float currentCash;

        public int CompareTo(Progression other)
        {
            var diamondDiff = diamondsCollected.CompareTo(other.diamondsCollected);
            if (diamondDiff != 0)
                return diamondDiff;
            // Floats count as equal when Mathf.Approximately says so, so a near-equal value falls
            // through to the next field; if all fields are equal the result is 0.
            if (!Mathf.Approximately(maxCashAndPurchases, other.maxCashAndPurchases))
            {
                return maxCashAndPurchases.CompareTo(other.maxCashAndPurchases);
            }
            if (!Mathf.Approximately(currentCash, other.currentCash))
            {
                return currentCash.CompareTo(other.currentCash);
            }
            if (!Mathf.Approximately(timeSpentInGame, other.timeSpentInGame))
            {
                return timeSpentInGame.CompareTo(other.timeSpentInGame);
            }
            return 0;
        }
    }
}
