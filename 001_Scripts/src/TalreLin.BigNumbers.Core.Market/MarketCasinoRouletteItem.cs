/*
 * Describes one roulette slot: the gains paid when the wheel stops on it, and whether the casino
 * may steer a spin to it as the big win. Each Gain names a model and a count range that
 * MarketCasino draws from, with the upper bound excluded.
 */
using System;
using System.Collections.Generic;
using TalreLin.BigNumbers.Core.Models;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Market
{
    public class MarketCasinoRouletteItem : MonoBehaviour
    {
        public List<Gain> Gains => gains;

        public bool BigWin => bigWin;

        [SerializeField] private List<Gain> gains;
        [SerializeField] private bool bigWin;

        [Serializable]
        public class Gain
        {
            public int AmountMin => amountMin;
            public int AmountMax => amountMax;
            public Model ModelName => modelName;

            [SerializeField] private Model modelName;
            [SerializeField] private int amountMin;
            [SerializeField] private int amountMax;
        }
    }
}
