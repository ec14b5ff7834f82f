/*
 * Pairs a house with its deal and an ordered list of element deals that are looked up by index.
 */
using System;
using System.Collections.Generic;
using TalreLin.BigNumbers.Core.House;

namespace TalreLin.BigNumbers.Core.Progression
{
    [Serializable]
    public class HouseProgression
    {
        public HouseName houseName;
        public HouseDeal houseDeal;
        public List<HouseElementDeal> elementDeals;

        public HouseProgression(HouseName houseName, HouseDeal houseDeal, List<HouseElementDeal> presentDeals)
        {
            this.houseName = houseName;
            this.houseDeal = houseDeal;
            elementDeals = presentDeals;
        }

        /// <summary>
        /// Clamps the index into range: -3 gives 0, and 10 with seven deals gives 6; an empty list
        /// still leaves -1, and the lookup throws.
        /// </summary>
        public HouseElementDeal GetElementDeal(int index)
        {
            index = Math.Max(0, index);
            index = Math.Min(index, elementDeals.Count - 1);
            return elementDeals[index];
        }
    }
}
