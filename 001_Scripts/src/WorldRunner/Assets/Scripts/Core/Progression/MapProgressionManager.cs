/*
 * Opens and closes map sub-stages, shops and the bee swarm from a progression level index: every
 * progression level at or below the index is unblocked and each one above it is blocked. Two
 * dictionaries remember which stages and shops are unblocked, so a gate, shop or sub-stage is only
 * touched when its state actually changes. Start must run before any level update because it seeds
 * those dictionaries, and SetMapStage must supply the MapStage before Update or OnEnterStage will
 * apply anything. Animated openings run as delayed coroutines that raise a shared animating flag,
 * which the IEnumerator UpdateLevel overload waits on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Map;
using static TalreLin.BigNumbers.Core.Market.MarketDeal;
using TalreLin.BigNumbers.Core.Models.Bees;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Progression
{
    public class MapProgressionManager : MonoBehaviour
    {
        [SerializeField]
        public List<MapProgressionLevel> progressionLevels;

        /// <summary>
        /// True means unblocked. Start seeds every StageChoice with false, and GetUnblocked indexes
        /// the dictionary directly, so a stage not seeded there would throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<ScTreasure.StageChoice, bool> stageUnblockMap =
            new Dictionary<ScTreasure.StageChoice, bool>(); // unblock, lock

        /// <summary>
        /// Same scheme for shops, seeded with every Dealer value in Start.
        /// </summary>
        private readonly Dictionary<Dealer, bool> shopUnblockMap = new Dictionary<Dealer, bool>();

        private MapStage mapStage;

        /// <summary>
        /// Current progression index. Editing it in the inspector is picked up by Update, and
        /// ValidateMapLevel caps it at the last progression level.
        /// </summary>
        [Header("Debug")]
        [Range(0, 10)]
        [SerializeField]
        private int level;

        [SerializeField]
        private bool animationsEnabled;

        /// <summary>
        /// Starts at -1 so the first Update after SetMapStage applies the level even when it is 0.
        /// </summary>
        private int levelOld = -1;
        /// <summary>
        /// Number of OpenMapSubStage coroutines still running; animating is cleared only when this
        /// count returns to zero.
        /// </summary>
        private int animatingCount;
        private bool animating;

        public int Level => level;

        //==========================================================
        // Public Interface
        //==========================================================

        public bool IsAnimating()
        {
            return animating;
        }

        //==========================================================
        // Prefab callbacks
        //==========================================================

        public void Start()
        {
            // Every stage and shop starts blocked, so the first UpdateLevel unblocks levels
            // 0..level as fresh transitions.
            foreach (ScTreasure.StageChoice stageChoice in Enum.GetValues(typeof(ScTreasure.StageChoice)))
            {
                stageUnblockMap[stageChoice] = false;
            }

            foreach (Dealer shopType in Enum.GetValues(typeof(Dealer)))
            {
                shopUnblockMap[shopType] = false;
            }

            // Built-in progression used when the inspector list is empty: index 0 opens the
            // Diamond and Apple stages, and index 2 is the level that turns on the bee swarm.
            if (progressionLevels.Count == 0)
            {
                progressionLevels =
                    new List<MapProgressionLevel>
                    {
                        new MapProgressionLevel(
                            new List<ScTreasure.StageChoice> {ScTreasure.StageChoice.Diamond, ScTreasure.StageChoice.Apple},
                            new List<Dealer> {},
                            new List<MapProgressionLevel.MiscElement> {}
                        ),
                        new MapProgressionLevel(
                            new List<ScTreasure.StageChoice> {ScTreasure.StageChoice.Stone},
                            new List<Dealer> {Dealer.Apple},
                            new List<MapProgressionLevel.MiscElement> {}
                        ),
                        new MapProgressionLevel(
                            new List<ScTreasure.StageChoice> {ScTreasure.StageChoice.Fish},
                            new List<Dealer> {Dealer.Fish},
                            new List<MapProgressionLevel.MiscElement> {MapProgressionLevel.MiscElement.Bees}
                        ),
                        new MapProgressionLevel(
                            new List<ScTreasure.StageChoice> {ScTreasure.StageChoice.Bee},
                            new List<Dealer> {Dealer.Food, Dealer.Alea},
                            new List<MapProgressionLevel.MiscElement> {}
                        ),
                        new MapProgressionLevel(
                            new List<ScTreasure.StageChoice> {ScTreasure.StageChoice.Gold},
                            new List<Dealer> {Dealer.Gold},
                            new List<MapProgressionLevel.MiscElement> {}
                        ),
                        new MapProgressionLevel(
                            new List<ScTreasure.StageChoice> {ScTreasure.StageChoice.Casino},
                            new List<Dealer> {Dealer.Bees, Dealer.Casino},
                            new List<MapProgressionLevel.MiscElement> {}
                        )
                    };
            }

        }

        /// <summary>
        /// Clears the flag so anything waiting on IsAnimating can finish; animatingCount is left
        /// unchanged.
        /// </summary>
        public void OnDisable()
        {
            animating = false;
        }

        public void Update()
        {
            // Polls for a level change, such as an inspector edit, and applies it with the debug
            // animation setting.
            if (mapStage && level != levelOld)
            {
                UpdateLevel(level, animationsEnabled);
            }
        }

        /// <summary>
        /// Caps the level, then walks the list in order. Example: with six levels and level 2,
        /// indices 0–2 are unblocked and 3–5 blocked; a level of 9 is capped to 5. A negative level
        /// passes the cap and blocks every level.
        /// </summary>
        public void UpdateLevel(int level, bool animate)
        {
            this.level = level;

            ValidateMapLevel();

            int i = 0;
            foreach (MapProgressionLevel progressionLevel in progressionLevels)
            {
                if (i <= level)
                {
                    UnblockProgressionLevel(progressionLevel, animate: animate);
                }
                else
                {
                    BlockProgressionLevel(progressionLevel, animate: animate);
                }

                i++;
            }

            // Recording the applied level stops Update from applying it again on the next frame.
            levelOld = this.level;
        }
        
        /// <summary>
        /// Coroutine form that always animates and finishes only once no delayed sub-stage opening
        /// is still running.
        /// </summary>
        public IEnumerator UpdateLevel(int level)
        {
            UpdateLevel(level, true);

            // The wait sees the flag already raised, because StartCoroutine runs OpenMapSubStage
            // up to its first yield, which sets animating, before UpdateLevel returns.
            yield return new WaitWhile(() => IsAnimating());
        }

        //==========================================================
        // Accessors
        //==========================================================

        public MapProgressionLevel GetMapProgressionLevel(int level)
        {
            // An index past the end yields null rather than throwing; a negative index still
            // throws from the list indexer.
            if (level >= progressionLevels.Count)
            {
                return null;
            }

            return progressionLevels[level];
        }

        public MapProgressionLevel GetCurrentMapProgressionLevel()
        {
            return GetMapProgressionLevel(Level);
        }

        //==========================================================
        // External signals
        //==========================================================

        public void SetMapStage(MapStage mapStage)
        {
            this.mapStage = mapStage;
        }

        /// <summary>
        /// Only entering the Diamond stage applies a pending level change, and it does so with
        /// animation.
        /// </summary>
        public void OnEnterStage(ScTreasure.StageChoice stageChoice)
        {
            if (stageChoice == ScTreasure.StageChoice.Diamond && mapStage && Level != levelOld)
            {
                StartCoroutine(UpdateLevel(Level));
                levelOld = Level; // Probably redundant with what's in `UpdateLevel`
            }
        }

        //==========================================================
        // Private Interface
        //==========================================================

        private void UnblockProgressionLevel(MapProgressionLevel progressionLevel, bool animate = true)
        {
            foreach (ScTreasure.StageChoice stage in progressionLevel.Stages)
            {
                // Acting only on a blocked-to-unblocked change keeps a repeated UpdateLevel from
                // replaying gate animations.
                if (!GetUnblocked(stage))
                {
                    SetUnblocked(stage, true);
                    // Needs mapStage, which is set through SetMapStage.
                    MapSubStage mapSubStage = mapStage.GetSubStage(stage);

                    if (mapSubStage)
                    {
                        if (mapSubStage.Gate)
                        {
                            // Animated path: the gate shines while the sub-stage is held closed,
                            // and the opening starts after a 3.5 second delay.
                            if (animate)
                            {
                                mapSubStage.animationsEnabled = true;
                                mapSubStage.Gate.State = MapGate.GateState.Shine;
                                mapSubStage.State = MapSubStage.MapSubStageState.Closed;
                                StartCoroutine(OpenMapSubStage(3.5f, mapSubStage));
                            }
                            else
                            {
                                mapSubStage.animationsEnabled = false;
                                OpenMapSubStage(mapSubStage);
                            }
                        }
                        else
                        {
                            // A sub-stage without a gate opens at once, whatever animate says.
                            OpenMapSubStage(mapSubStage);
                        }
                    }
                    else
                    {
                        // The stage stays marked unblocked even though it has no sub-stage to
                        // open.
                        Debug.LogWarning(
                            "SubStage '" + Enum.GetName(typeof(ScTreasure.StageChoice), stage) + " does not exist",
                            this
                        );
                    }
                }
            }

            foreach (Dealer shop in progressionLevel.Shops)
            {
                if (!GetUnblocked(shop))
                {
                    SetUnblocked(shop, true);
                    // Shops open immediately, with no animated path.
                    mapStage.GetShop(shop).UpdateState(MapShop.ShopState.Open);
                }
            }

            foreach (MapProgressionLevel.MiscElement miscElement in progressionLevel.MiscElements)
            {
                if (miscElement == MapProgressionLevel.MiscElement.Bees)
                {
                    // Expects a BeeSwarmManager on the same GameObject.
                    GetComponent<BeeSwarmManager>().logicEnabled = true;
                }
            }
        }

        /// <summary>
        /// Reverses UnblockProgressionLevel for stages and shops that are currently unblocked;
        /// everything closes at once, with no delayed coroutine.
        /// </summary>
        private void BlockProgressionLevel(MapProgressionLevel progressionLevel, bool animate = true)
        {
            foreach (ScTreasure.StageChoice stage in progressionLevel.Stages)
            {
                if (GetUnblocked(stage))
                {
                    SetUnblocked(stage, false);
                    MapSubStage mapSubStage = mapStage.GetSubStage(stage);

                    if (mapSubStage)
                    {
                        if (mapSubStage.Gate)
                        {
                            // Ends the gate shine along with closing the sub-stage.
                            mapSubStage.Gate.State = MapGate.GateState.Normal;
                            mapSubStage.State = MapSubStage.MapSubStageState.Closed;
                        }
                        else
                        {
                            mapSubStage.State = MapSubStage.MapSubStageState.Closed;
                        }
                    }
                    else
                    {
                        Debug.LogWarning(
                            "SubStage '" + Enum.GetName(typeof(ScTreasure.StageChoice), stage) + " does not exist",
                            this
                        );
                    }
                }
            }

            foreach (Dealer shop in progressionLevel.Shops)
            {
                if (GetUnblocked(shop))
                {
                    SetUnblocked(shop, false);
                    mapStage.GetShop(shop).UpdateState(MapShop.ShopState.Closed);
                }
            }

            foreach (MapProgressionLevel.MiscElement miscElement in progressionLevel.MiscElements)
            {
                if (miscElement == MapProgressionLevel.MiscElement.Bees)
                {
                    GetComponent<BeeSwarmManager>().logicEnabled = false;
                }
            }
        }

        private bool GetUnblocked(ScTreasure.StageChoice stage)
        {
            return stageUnblockMap[stage];
        }

        private bool GetUnblocked(Dealer shop)
        {
            return shopUnblockMap[shop];
        }

        private void SetUnblocked(ScTreasure.StageChoice stage, bool unblocked)
        {
            stageUnblockMap[stage] = unblocked;
        }

        private void SetUnblocked(Dealer shop, bool unblocked)
        {
            shopUnblockMap[shop] = unblocked;
        }

        /// <summary>
        /// Immediate opening, used when animation is off or the sub-stage has no gate.
        /// </summary>
        private void OpenMapSubStage(MapSubStage subStage)
        {
            subStage.State = MapSubStage.MapSubStageState.Open;
            subStage.UpdateState(false);
        }
        
        /// <summary>
        /// Raises the flag and the counter before the first yield, so overlapping openings keep
        /// animating true until the last one finishes.
        /// </summary>
        private IEnumerator OpenMapSubStage(float delay, MapSubStage subStage)
        {
            animating = true;
            animatingCount++;
            yield return new WaitForSeconds(delay);
            // Waits for the sub-stage's own opening coroutine to complete before this opening is
            // counted as done.
            yield return StartCoroutine(subStage.UpdateState(MapSubStage.MapSubStageState.Open));
            
            animatingCount--;
            if (animatingCount == 0)
            {
                animating = false;
            }
        }

        private void ValidateMapLevel()
        {
            // Caps only the upper end. An empty list gives -1, which blocks nothing and unblocks
            // nothing.
            level = level < progressionLevels.Count ? level : progressionLevels.Count - 1;
        }

        //==========================================================
        // Serializable Values
        //==========================================================

        [System.Serializable]
        public class MapProgressionLevel
        {
            /// <summary>
            /// One progression step: the stages, shops and extra elements it unlocks. It is
            /// serializable so levels can be authored in the inspector.
            /// </summary>
            [SerializeField]
            private List<ScTreasure.StageChoice> stages;
            [SerializeField]
            private List<Dealer> shops;
            [SerializeField]
            private List<MiscElement> miscElements;

            public List<ScTreasure.StageChoice> Stages => stages;
            public List<Dealer> Shops => shops;
            public List<MiscElement> MiscElements => miscElements;

            public MapProgressionLevel(List<ScTreasure.StageChoice> stages, List<Dealer> shops, List<MiscElement> miscElements)
            {
                this.stages = stages;
                this.shops = shops;
                this.miscElements = miscElements;
            }

            /// <summary>
            /// Only Bees has an effect in the unblock and block loops; None is ignored.
            /// </summary>
            public enum MiscElement
            {
                None,
                Bees
            }
        }
    }
}
