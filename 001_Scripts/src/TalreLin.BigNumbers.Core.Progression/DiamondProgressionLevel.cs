/*
 * Wraps the list of diamond deals for one progression level. The constructor stores the given list
 * reference as it is, and Deals returns that same list.
 */
using System;
using System.Collections.Generic;
using TalreLin.BigNumbers.Core.Models.Diamonds;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Progression
{
    [Serializable]
    public class DiamondProgressionLevel
    {
        [SerializeField] private List<DiamondDeal> deals;

        public DiamondProgressionLevel(List<DiamondDeal> deals)
        {
            this.deals = deals;
        }

        public List<DiamondDeal> Deals
        {
            get { return deals; }
        }
    }
}
