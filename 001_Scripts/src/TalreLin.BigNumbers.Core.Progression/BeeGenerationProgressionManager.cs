/*
 * Holds, for each model, a list of bee generation levels, each pairing a cooldown in seconds with
 * an item threshold. Start keeps the map when it already has entries and otherwise replaces it
 * with a new empty dictionary.
 */
using System;
using System.Collections.Generic;
using TalreLin.BigNumbers.Core.Models;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Progression
{
    [Serializable]
    public class BeeGenerationLevel
    {
        public BeeGenerationLevel(float coolDownDuration, int itemThreshold)
        {
            this.coolDownDuration = coolDownDuration;
            this.itemThreshold = itemThreshold;
        }

        public int itemThreshold;
        public float coolDownDuration = 20f;
    }

    public class BeeGenerationProgression : MonoBehaviour
    {
        [SerializeField] private Dictionary<Model, List<BeeGenerationLevel>> progressionMap =
            new Dictionary<Model, List<BeeGenerationLevel>>();

        public void Start()
        {
            progressionMap = progressionMap.Count > 0
                ? progressionMap
                : new Dictionary<Model, List<BeeGenerationLevel>>();
        }
    }
}
