/*
 * Defines per-level mining parameters and derives them from the level number. A cosine of the
 * level picks a cost resource and its weight from a table, the level's position in a cycle of
 * three multiplies that weight, and gold count and digging duration grow with the level up to
 * caps, while the rock count is random.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.BigNumbers.Core.Models;
using UnityEngine;
using Random = UnityEngine.Random;

namespace TalreLin.BigNumbers.Core.Progression
{
    /// <summary>
    /// Range attributes bound only edits made in the Unity inspector; values passed to the
    /// constructor are not clamped.
    /// </summary>
    [Serializable]
    public class GoldGenerationLevel
    {
        [Range(1, 50)] public int nbGold;

        [Range(1, 100)] public int nbRocks;
        [Range(1, 100)] public int minerDiggingCost;
        public Model minerDiggingCostModel;
        public int minerDiggingDuration;

        public GoldGenerationLevel(int nbGold, int nbRocks, int minerDiggingCost, Model minerDiggingCostModel, int minerDiggingDuration)
        {
            this.nbGold = nbGold;
            this.nbRocks = nbRocks;
            this.minerDiggingCost = minerDiggingCost;
            this.minerDiggingCostModel = minerDiggingCostModel;
            this.minerDiggingDuration = minerDiggingDuration;
        }
    }

    public class GoldGenerationProgression : MonoBehaviour
    {
        /// <summary>
        /// Filled in Awake, so GetGenerationInfo must not run before Awake.
        /// </summary>
        private Dictionary<Model, int> resourceEquivalence;

        public void Awake()
        {
            resourceEquivalence = new Dictionary<Model, int>
            {
                { Model.FoodB, 1 },
                { Model.FoodC, 1 },
                { Model.Coin, 1 },
                { Model.Fish, 5 },
                { Model.Bees, 30 },
                { Model.Apple, 50 },
                { Model.FoodA, 2 },
                { Model.Stone, 30 },
            };
        }

        public GoldGenerationLevel GetGenerationInfo(int level)
        {
            // Cos gives -1..1, and multiplying by 7 and taking the ceiling gives -7..7, so Abs
            // keeps a valid index 0..7. Level 1: cos 0.54*7=3.78, ceiling 4. Level 2:
            // -0.42*7=-2.91, ceiling -2, index 2.
            var cost = resourceEquivalence.ElementAt(Mathf.Abs(Mathf.CeilToInt(Mathf.Cos(level) * (resourceEquivalence.Count - 1))));
            var nbGoldMin = 18;
            var nbGoldMax = 25;

            // For non-negative levels this cycles 1, 2, 3 and multiplies the chosen resource's
            // weight to give the digging cost.
            var chunkify = level % 3 + 1;
            return new GoldGenerationLevel(
                Mathf.Min(3 + level, nbGoldMax),
                Random.Range(90, 110),
                chunkify * cost.Value,
                cost.Key,
                Mathf.Min(4 + level, nbGoldMin)
            );
        }
    }
}
