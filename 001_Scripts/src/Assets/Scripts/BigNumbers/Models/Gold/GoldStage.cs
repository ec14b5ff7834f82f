/*
 * Runs the gold mine as a vertical stack of GoldSubStage levels that the whole stage object slides
 * past. Initialization, from saved values or from the generation table for the current level,
 * fills the first child sub-stage and appends a new one from the prefab below it. Each frame,
 * Update watches for a sub-stage entering Descending, fills the next one for a higher level and
 * starts an elastic slide to it, and appends another when the last was reached. The index of the
 * sub-stage in view is read back from the stage's y position; only that index and its neighbours
 * stay active, and after each slide all but three live sub-stages are destroyed. LogicUpdate
 * forwards logic ticks and copies the current sub-stage's counts and state into save.
 */
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Progression;
using TalreLin.BigNumbers.Core.Stages;
using TalreLin.BigNumbers.Maths;
using TalreLin.BigNumbers.Sound;
using TalreLin.BigNumbers.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Models.Gold
{
    public class GoldStage : Stage
    {
        /// <summary>
        /// Progress of the sub-stage in view; UpdateSave rewrites it on every logic tick once the
        /// stage is initialized.
        /// </summary>
        [SerializeField]
        public Save save = new Save();
        [Serializable]
        public class Save : PersistantData_Scene
        {
            [SerializeField]
            public int nbRocks;
            [SerializeField]
            public int nbGold;
            [SerializeField]
            public int level;
            [SerializeField]
            public GoldSubStageState state;
            /// <summary>
            /// Tick count of the current sub-stage's StateTimeSpan, held as a float.
            /// </summary>
            [SerializeField]
            public float ticks;
            /// <summary>
            /// Marks that a stage has been built; InitializeFromSave rebuilds from the other fields
            /// only when it is true.
            /// </summary>
            [SerializeField]
            public bool saved;
        }
        private List<GoldSubStage> subStages;
        /// <summary>
        /// State each sub-stage had on the previous frame, used to catch the single frame on which
        /// it switches to Descending.
        /// </summary>
        private Dictionary<GoldSubStage, GoldSubStageState> subStageStateMap = new Dictionary<GoldSubStage, GoldSubStageState>();
        [SerializeField]
        private GoldSubStage subStagePrefab;

        /// <summary>
        /// Vertical distance between sub-stages, and also the unit that turns the stage's y
        /// position into a sub-stage index.
        /// </summary>
        [SerializeField]
        private float subStageOffsetY = 20f;
        /// <summary>
        /// Generation level of the most recently filled sub-stage; it rises by one each time the
        /// next sub-stage is generated.
        /// </summary>
        [SerializeField]
        private int level = 0;
        /// <summary>
        /// Index of the sub-stage in view; -1 is the spot above the first one, where the stage
        /// waits until the door is touched.
        /// </summary>
        [SerializeField]
        private int currentSubStage = 0;
        [SerializeField]
        private float subStageAnimationDuration = 1.4f;

        private bool initialized = false;
        private bool firstTime = true;
        private int currentSubStageLast = 0;
        private float subStageBaseY;

        // We update/save progression whenever it changes
        private void UpdateSave()
        {
            // Bounds check: while currentSubStage is -1 or past the end of the list, nothing is
            // saved.
            GoldSubStage subStage = subStages.Count > currentSubStage && subStages.Count > 0 && currentSubStage >= 0 ?  subStages[currentSubStage] : null;
            if (subStage)
            {
                save.level = level;
                save.nbGold = subStage.GoldItems.Count;
                save.nbRocks = subStage.GoldDigRocks.Count;
                save.state = subStage.State;
                save.ticks = subStage.StateTimeSpan.Ticks;
            }
        }
        /// <summary>
        /// Stores the saved values. The stage is built here only when saved is true; otherwise it
        /// stays uninitialized and LogicStart builds it from the generation table.
        /// </summary>
        public void InitializeFromSave(int level, int nbGold, int nbRocks, GoldSubStageState state, float stateTicks, bool saved)
        {
            this.level = level;
            this.save.saved = saved;
            this.save.nbRocks = nbRocks;
            this.save.nbGold = nbGold;
            this.save.state = state;
            this.save.ticks = stateTicks;
            if (saved)
            {
                Initialize(nbGold, nbRocks, state, stateTicks);
            }
        }
        private GoldSubStage Initialize(int nbGold, int nbRocks, GoldSubStageState state, float stateTicks)
        {
            GoldSubStage firstSubStage = null;
            GoldGenerationLevel genLevel = GetComponent<GoldGenerationProgression>().GetGenerationInfo(level);
            // Sub-stages already under the stage become the list in hierarchy order, and only
            // index 0 receives the saved counts and state.
            this.subStages = new List<GoldSubStage>(GetComponentsInChildren<GoldSubStage>());
            if (this.subStages.Count > 0)
            {
                firstSubStage = this.subStages[0];
                firstSubStage.InitializeElements(nbGold, nbRocks, genLevel.minerDiggingCost, genLevel.minerDiggingCostModel, genLevel.minerDiggingDuration);
                firstSubStage.UpdateStateStart(state, stateTicks);
                this.subStageBaseY = firstSubStage.transform.position.y;
            }
            // The list already holds these, so Register adds nothing to it but records each one's
            // current state, so a sub-stage that is already Descending is not taken for a new
            // transition.
            this.subStages.ForEach(s => this.Register(s));
            // A new sub-stage below gives the next level a place to be generated when the first
            // one starts descending.
            this.CreateSubStage();
            this.initialized = true;
            // If there were no child sub-stages, index 0 is the one CreateSubStage just added.
            return this.subStages[0];
        }
        public override void Start()
        {
            base.Start();
            transform.Find("GoldDoor/Door").GetComponentInChildren<Touchable>().m_TouchUp += this.OnDoorTouched;
        }
        public override void Update()
        {
            base.Update();
            // Nothing exists before Initialize, which InitializeFromSave or LogicStart triggers.
            if (!this.initialized)
            {
                return;
            }
            // Until the door is touched, the stage is snapped to index -1 every frame, and because
            // both indexes are -1 no slide starts.
            if (this.firstTime)
            {
                this.currentSubStage = -1;
                this.currentSubStageLast = -1;
                this.GoToSubStage(this.currentSubStage);
            }
            // Clamp to the range -1 to Count-1; with 3 sub-stages, 5 becomes 2 and -4 becomes -1.
            this.currentSubStage = this.currentSubStage < -1 ? -1 : this.currentSubStage;
            this.currentSubStage = this.currentSubStage > this.subStages.Count - 1 ? this.subStages.Count - 1 : this.currentSubStage;
            // A new target set from outside, such as by the door, restarts the slide;
            // StopAllCoroutines keeps two slides from moving the stage at once.
            if (this.currentSubStage != this.currentSubStageLast)
            {
                this.currentSubStageLast = this.currentSubStage;
                this.StopAllCoroutines();
                this.StartCoroutine(this.GoToSubStageAnim(this.currentSubStage));
            }
            this.UpdateSubStageGeneration();
            this.UpdateCurrentSubStage();
        }
        public override void LogicUpdate(TimeSpan ts)
        {
            base.LogicUpdate(ts);
            foreach (GoldSubStage subStage in subStages)
            {
                // Sub-stages destroyed by CleanUnusedSubStages stay in the list and are skipped
                // here.
                if (subStage) subStage.LogicUpdate(ts);
            }
            if (this.initialized)
            {
                this.UpdateSave();
            }
        }
        public override void LogicStart()
        {
            base.LogicStart();
            // Not initialized means no saved stage was rebuilt, so a new one starts with the
            // current level's gold and rock counts, in Digging, with zero elapsed ticks.
            if (!this.initialized)
            {
                //Case new save
                save.saved = true;
                GoldGenerationLevel genLevel = GetComponent<GoldGenerationProgression>().GetGenerationInfo(level);
                this.Initialize(genLevel.nbGold, genLevel.nbRocks, GoldSubStageState.Digging, 0f);
            }
        }
        public override void EnterStage()
        {
            base.EnterStage();
            BkCounterMgr.Inst.SetCounterVisible(Model.Gold, true);
        }
        /// <summary>
        /// Register can be called repeatedly: the list and the state map each get the sub-stage at
        /// most once.
        /// </summary>
        public void Register(GoldSubStage subStage)
        {
            if (!this.subStages.Contains(subStage))
            {
                this.subStages.Add(subStage);
            }
            if (!this.subStageStateMap.ContainsKey(subStage))
            {
                this.subStageStateMap[subStage] = subStage.State;
            }
        }
        public void Unregister(GoldSubStage subStage)
        {
            if (this.subStages.Contains(subStage))
            {
                this.subStages.Remove(subStage);
            }
            if (this.subStageStateMap.ContainsKey(subStage))
            {
                this.subStageStateMap.Remove(subStage);
            }
        }
        public GoldSubStage CreateSubStage()
        {
            GoldSubStage subStage = Instantiate(this.subStagePrefab);
            // Each new sub-stage sits one offset below the previous. With baseY 0 and offset 20,
            // one registered gives y -20 and two give -40.
            subStage.transform.position = new Vector3(0, this.subStageBaseY - this.subStageOffsetY - this.subStageOffsetY * (this.subStages.Count - 1), 0);
            // Passing false keeps the coordinates just set as local ones, so the sub-stage moves
            // with the stage.
            subStage.transform.SetParent(this.transform, false);
            this.Register(subStage);
            // The count already includes the new sub-stage, so the first one added next to a
            // single child gets the suffix _2.
            subStage.gameObject.name += "_" + this.subStages.Count;
            return subStage;
        }
        private void UpdateSubStageGeneration ()
        {
            int i = 0;
            bool generate = false;
            foreach (GoldSubStage subStage in this.subStages)
            {
                if (subStage)
                {
                    // Fires only on the frame the state becomes Descending, because the map still
                    // holds the previous frame's state.
                    if (subStage.State == GoldSubStageState.Descending && subStage.State != this.subStageStateMap[subStage])
                    {
                        // When no next sub-stage exists, the level stays unchanged and nothing is
                        // generated.
                        if (this.subStages.Count > i + 1)
                        {
                            this.level++;
                            GoldSubStage next = this.subStages[i + 1];
                            GoldGenerationLevel genLevel = GetComponent<GoldGenerationProgression>().GetGenerationInfo(level);
                            next.GenerateElements(genLevel.nbGold, genLevel.nbRocks, genLevel.minerDiggingCost, genLevel.minerDiggingCostModel, genLevel.minerDiggingDuration);
                            next.State = GoldSubStageState.Digging;
                            this.StopAllCoroutines();
                            this.StartCoroutine(this.GoToSubStageAnim(i + 1));
                            // Register adds to subStages, which would break this foreach, so a new
                            // last sub-stage is created after the loop.
                            if (i + 1 == this.subStages.Count - 1)
                            {
                                generate = true;
                            }
                        }
                    }
                    // Updated for every live sub-stage on every frame, so each transition is seen
                    // once.
                    this.subStageStateMap[subStage] = subStage.State;
                }
                // i also advances past destroyed entries, so it stays equal to the list index.
                ++i;
            }
            if (generate)
            {
                this.CreateSubStage();
            }
        }
        private void CleanUnusedSubStages()
        {
            // Destroyed sub-stages compare equal to null, so only live ones are counted.
            int subStagesCount = this.subStages.FindAll(s => s != null && s.gameObject != null).Count;
            // With 5 live sub-stages, 2 are destroyed: the first two live ones in list order.
            int clean = subStagesCount > 3 ? subStagesCount - 3 : 0; // Keep three previous SubStages
            clean = Mathf.Max(0, clean);
            List<GoldSubStage> cleanList = new List<GoldSubStage>();
            for (int i = 0; i < this.subStages.Count && cleanList.Count < clean; ++i)
            {
                var subStage = this.subStages[i];
                if (subStage)
                {
                    cleanList.Add(subStage);
                }
            }
            // The entries remain in subStages, so later indexes do not shift and the
            // index-to-position mapping still holds.
            cleanList.ForEach(s => Destroy(s.gameObject));
        }
        private void UpdateCurrentSubStage ()
        {
            int currentSubStageOld = this.currentSubStage;
            // The index follows the position: y 41 with offset 20 gives 2.05, which rounds to 2.
            this.currentSubStage = Mathf.RoundToInt(transform.position.y / this.subStageOffsetY);
            if (this.currentSubStage != currentSubStageOld)
            {
                // Syncing currentSubStageLast keeps Update from starting a new slide only because
                // the index changed while the stage moved.
                this.currentSubStageLast = this.currentSubStage;
            }
            // Active substages near current
            int i = 0;
            foreach (GoldSubStage subStage in this.subStages)
            {
                // Only the sub-stage in view and the ones directly above and below stay active;
                // the rest are switched off.
                if (i == this.currentSubStage || i == this.currentSubStage - 1 || i == this.currentSubStage + 1)
                {
                    if (subStage && subStage.gameObject && !subStage.gameObject.activeInHierarchy)
                    {
                        subStage.gameObject.SetActive(true);
                    }
                }
                else if (subStage && subStage.gameObject && subStage.gameObject.activeInHierarchy)
                {
                    subStage.gameObject.SetActive(false);
                }
                ++i;
            }
        }
        private void OnDoorTouched()
        {
            // Ends the per-frame snap to -1, so the next Update sees index 0 differ from -1 and
            // slides down.
            this.firstTime = false;
            this.currentSubStage = 0;
            SoundMgr.PlaySoundOnCam("Sound/MineGoDown", 0.4f);
        }
        private IEnumerator GoToSubStageAnim(int index)
        {
            SoundMgr.PlaySoundOnCam("Sound/MineGoDown", 0.4f);

            // Init
            Vector3 origin = transform.position;
            // Target y is offset times index, and baseY is added only for -1: with offset 20,
            // index 2 gives 40, and index -1 with baseY -20 gives -40.
            Vector3 target = new Vector3(origin.x, this.subStageOffsetY * index + (index == -1 ? this.subStageBaseY : 0f), origin.z);
            float elapsed = 0.0f;
            float progress = 0.0f;
            while (progress < 1.0f)
            {
                // Update
                elapsed += Time.deltaTime;
                progress = elapsed / this.subStageAnimationDuration;
                // Elastic easing over the full distance from origin.y; progress passes 1 on the
                // final frame, which ends the loop.
                float y = InterpolateFct.Interpol(InterpolateFct.Equations.ElasticEaseInOut, progress, origin.y, target.y - origin.y, 1.0f);

                Vector3 position = this.transform.position;
                position.y = y;
                this.transform.position = position;

                // Next Frame
                yield return null;
            }
            // Cleanup runs only when a slide finishes, not when StopAllCoroutines cuts it short.
            this.CleanUnusedSubStages();
        }
        /// <summary>
        /// Same target as the animated slide, applied at once without sound or cleanup.
        /// </summary>
        private void GoToSubStage(int index)
        {
            Vector3 origin = transform.position;
            Vector3 target = new Vector3(origin.x, this.subStageOffsetY * index + (index == -1 ? this.subStageBaseY : 0f), origin.z);
            transform.position = target;
        }
    }
}
