/*
 * A MarketStage whose Start only runs the base startup, adding nothing else.
 */
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Market
    {
    public class Market5Stage : MarketStage
        {
        public override void Start()
            {
            base.Start();
            }
        }
    }
