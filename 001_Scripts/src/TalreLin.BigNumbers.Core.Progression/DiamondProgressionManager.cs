/*
 * Drives diamond progression: each level is a constellation with one deal per diamond, and paying
 * deals lights diamonds until the constellation is full and the next level and map area open.
 * Awake sets the singleton, SetDiamondStage and SetMapDiamondSubStage supply the scene objects,
 * and Update compares level, achieved and state with their last seen copies, reacting only to
 * changes. A deal moves from WaitForDeal to DealAgreed, where the diamond is generated, then to
 * DealAcknowledged, where DealConclusion runs, and back to WaitForDeal. The Save object mirrors
 * level, achieved and state through UpdateSave.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TalreLin.BigNumbers.Core.Animation;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Market;
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Core.Models.Diamonds;
using TalreLin.BigNumbers.Core.UI;
using TalreLin.BigNumbers.Core.Utility;
using TalreLin.BigNumbers.Sound;
using UnityEngine;
using TalreLin.BigNumbers.Core.Map;
using TalreLin.BigNumbers.App;

namespace TalreLin.BigNumbers.Core.Progression
{
    public class DiamondProgressionManager :
        MonoBehaviour
    {

        /// <summary>
        /// Singleton set in Awake; BasketProgression reads Level through it.
        /// </summary>
        public static DiamondProgressionManager Inst;

        public int Level
        {
            get { return level; }
        }

        public DiamondStage Stage { get; private set; }

        public int Achieved
        {
            get { return achieved; }
        }

        /// <summary>
        /// Snapshot kept in step by UpdateSave and InitializeLevel; ConstellationFinishedAnimation
        /// refreshes it just before calling ScTreasure.Inst.Save().
        /// </summary>
        public Save save = new Save();

        [Serializable]
        public class Save : PersistantData_Base
        {
            public int level;
            public int achieved;
            public bool aubergineDiamond;
            public State state;
            public bool gameFinished;
        }

        public enum State
        {
            None,
            WaitForDeal,
            DealAgreed,
            DealAcknowledged,
        }

        /// <summary>
        /// Update compares state with stateOld, so setting state (as DealAgreed and
        /// DealAcknowledged do) takes effect on the next frame. UpdateStateStart then copies the
        /// state into stateOld.
        /// </summary>
        private State state;
        private State stateOld;
        [SerializeField] public bool animationEnabled = true;

        /// <summary>
        /// Deal offered in place of the level's deals once save.gameFinished is set; it is built in
        /// Start.
        /// </summary>
        [SerializeField] private DiamondDeal postDeal;
        [SerializeField] private List<DiamondProgressionLevel> levels;
        /// <summary>
        /// Starts at -1, so the first Update after Stage is set runs UpdateLevel, unless
        /// UpdateLevel has already run.
        /// </summary>
        private int levelOld = -1;

        /// <summary>
        /// The code itself advances achievedCache (in DealConclusion and UpdateLevel), and Update
        /// copies it into achieved whenever achieved hasn't changed since the last frame. A direct
        /// change to achieved goes through UpdateManualConstellationState instead. The 0–6 ranges
        /// match the largest default level of six deals, and level's 0–5 range matches the six
        /// default levels.
        /// </summary>
        [UnityEngine.Range(0, 6)]
        [SerializeField] private int achievedCache;
        [UnityEngine.Range(0, 6)]
        [SerializeField] private int achieved;
        [UnityEngine.Range(0, 5)]
        [SerializeField] private int level;
        private int achievedOld;
        private MapDiamondSubStage mapSubStage;
        /// <summary>
        /// True while DealConclusion or ConstellationFinishedAnimation runs;
        /// UpdateButtonsVisibility hides the map button, counters and deal bubble during that time.
        /// </summary>
        private bool animating = false;

        public State GetState()
        {
            return state;
        }

        public void Awake()
        {
            Inst = this;
        }

        public void Start()
        {
            postDeal = new DiamondDeal(1, Model.Coin, MarketBubbleManager.IconEnum.Diamond1);
            // Levels set in the Inspector are kept. Otherwise six default levels with 6, 5, 4, 3,
            // 2 and 1 deals are used. Each level's deal count also selects the constellation size
            // on the stage and on the map sub-stage.
            levels = levels.Count > 0
                ? levels
                : new List<DiamondProgressionLevel>()
                {
                    // 00
                    new DiamondProgressionLevel(new List<DiamondDeal>()
                    {
                        new DiamondDeal(5,   Model.Apple, MarketBubbleManager.IconEnum.Diamond6),
                        new DiamondDeal(6,   Model.Apple, MarketBubbleManager.IconEnum.Diamond6),
                        new DiamondDeal(7,   Model.Apple, MarketBubbleManager.IconEnum.Diamond6),
                        new DiamondDeal(8,   Model.Apple, MarketBubbleManager.IconEnum.Diamond6),
                        new DiamondDeal(9,   Model.Apple, MarketBubbleManager.IconEnum.Diamond6),
                        new DiamondDeal(15,  Model.Apple, MarketBubbleManager.IconEnum.Diamond6),
                    }),
            	    // 01
                    new DiamondProgressionLevel(new List<DiamondDeal>()
                    {
                        new DiamondDeal(60,  Model.Apple, MarketBubbleManager.IconEnum.Diamond5),
                        new DiamondDeal(5,   Model.Stone, MarketBubbleManager.IconEnum.Diamond5),
                        new DiamondDeal(1,   Model.Coin, MarketBubbleManager.IconEnum.Diamond5),
                        new DiamondDeal(70,  Model.Stone, MarketBubbleManager.IconEnum.Diamond5),
                        new DiamondDeal(6,  Model.Coin, MarketBubbleManager.IconEnum.Diamond5),
                    }),
            	    // 02
                    new DiamondProgressionLevel(new List<DiamondDeal>()
                    {
                        new DiamondDeal(6,   Model.Fish, MarketBubbleManager.IconEnum.Diamond4),
                        new DiamondDeal(8,   Model.Coin, MarketBubbleManager.IconEnum.Diamond4),
                        new DiamondDeal(225, Model.Apple, MarketBubbleManager.IconEnum.Diamond4),
                        new DiamondDeal(10,  Model.Coin, MarketBubbleManager.IconEnum.Diamond4),
                    }),
                    // 03
                    new DiamondProgressionLevel(new List<DiamondDeal>()
                    {
                        new DiamondDeal(4,   Model.FoodA, MarketBubbleManager.IconEnum.Diamond3),
                        new DiamondDeal(30,  Model.Coin, MarketBubbleManager.IconEnum.Diamond3),
                        new DiamondDeal(3,   Model.FoodB, MarketBubbleManager.IconEnum.Diamond3),
                    }),
                    // 04
                    new DiamondProgressionLevel(new List<DiamondDeal>()
                    {
                        new DiamondDeal(30,  Model.Gold, MarketBubbleManager.IconEnum.Diamond2),
                        new DiamondDeal(10,  Model.FoodB, MarketBubbleManager.IconEnum.Diamond2),
                    }),
                    // 05
                    new DiamondProgressionLevel(new List<DiamondDeal>()
                    {
                        new DiamondDeal(54321,Model.Coin, MarketBubbleManager.IconEnum.Diamond1),
                    }),
                };
        }

        public void Update()
        {
            // Nothing runs until the stage has been supplied and the game has started. The change
            // checks below are simply repeated on later frames.
            if (!Stage || !ScTreasure.Inst.m_GameIsStarted)
                return;

            // A direct change to achieved, as made by InitializeLevel or the Inspector, is applied
            // to both constellations. If the stage has no current constellation yet, achievedOld
            // stays stale, so the next frame tries again.
            if (achieved != achievedOld)
            {
                if (GetDiamondStage().GetConstellation())
                {
                    UpdateManualConstellationState(achieved);
                    achievedOld = achieved;
                }
            }
            else
            {
                // Otherwise achieved follows achievedCache, so a DealConclusion step from 2 to 3
                // reaches achieved on the next frame without being treated as a manual change.
                achieved = achievedCache;
                achievedOld = achieved;
            }

            // Rebuilds the level without animation when level changed without going through
            // UpdateLevel.
            if (level != levelOld)
            {
                UpdateLevel(false);
            }

            if (state != stateOld)
            {
                // Runs the entry work once for each state change. DealAgreed and DealAcknowledged
                // only set the field, so their effects start here.
                UpdateStateStart(animationEnabled);
            }

            // update Diamond Shop Elements based on DiamondStage state
            UpdateButtonsVisibility();
            UpdateBasketButtonVisibility();
        }

        private void UpdateSave()
        {
            save.state = state;
            save.level = level;
            // Saves the larger of the two counts, so a cache that DealConclusion already advanced
            // (for example 4 while achieved is still 3) is not lost.
            save.achieved = achieved > achievedCache ? achieved : achievedCache;
        }

        /// <summary>
        /// Sets the state and runs its entry work at once, instead of waiting for Update.
        /// </summary>
        private void UpdateStateStart(State state, bool animated)
        {
            this.state = state;
            UpdateStateStart(animated);
        }

        private void UpdateStateStart(bool animated)
        {
            switch (state)
            {
                // Entering WaitForDeal only persists progress.
                case State.WaitForDeal:
                    UpdateSave();
                    break;
                case State.DealAgreed:
                    UpdateSave();
                    // Generation is animated only when the stage is active in the hierarchy and
                    // animation is requested; otherwise the immediate version runs. Both versions
                    // get DealAcknowledged as their completion callback.
                    if (Stage.gameObject.activeInHierarchy && animated)
                    {
                        StartCoroutine(Stage.GenerateNewDiamondAnimated(DealAcknowledged));
                    }
                    else
                    {
                        Stage.GenerateNewDiamond(DealAcknowledged);
                    }
                    break;
                case State.DealAcknowledged:
                    // While the stage is inactive nothing starts here. Because stateOld still
                    // takes the new state below, Update won't call this again for the same state.
                    if (Stage.gameObject.activeInHierarchy)
                    {
                        StartCoroutine(DealConclusion());
                    }
                    break;
            }
            // Marks the current state as handled, so Update won't re-enter until the state
            // changes.
            stateOld = this.state;
        }

        private int ValidateLevel(int level)
        {
            // Clamps into the levels list: with the six default levels, 7 becomes 5 and -1 becomes
            // 0.
            level = level > levels.Count - 1 ? levels.Count - 1 : level;
            level = level < 0 ? 0 : level;
            return level;
        }


        /// <summary>
        /// Restores progress from saved values. It writes them to both the save and the live
        /// fields, sets the diamond counter and rebuilds the level. achievedOld and stateOld are
        /// left unchanged, so the next Update may still see achieved and state as changed and run
        /// their handlers.
        /// </summary>
        public void InitializeLevel(int level, int achieved, State state, bool gameFinished)
        {
            save.level = level;
            save.achieved = achieved;
            save.state = state;
            this.level = level;
            this.achieved = achieved;
            this.state = state;
            save.gameFinished = gameFinished;
            BkCounterMgr.Inst.GetCounter(Model.Diamond).SetNb(achieved);
            UpdateLevel(false);
        }


        public void UpdateLevel(int level, bool animate, bool updateStarConstellation = true, bool updateMap = true)
        {
            // Sets the level and then rebuilds it; the overload clamps values that fall outside
            // the levels list.
            this.level = level;
            UpdateLevel(animate, updateStarConstellation, updateMap);
        }

        public void UpdateLevel(bool animate, bool updateStarConstellation = true, bool updateMap = true)
        {
            level = ValidateLevel(level);
            DiamondProgressionLevel dpLevel = levels[level];
            // The stage and the map sub-stage each keep one constellation per deal count, so the
            // level's deal count picks them: six deals at level 0, one at level 5.
            var constellation = Stage.GetConstellation(dpLevel.Deals.Count);
            var starConstellation = mapSubStage.GetConstellation(dpLevel.Deals.Count);

            constellation.ResetAchieved();

            // The count after the reset seeds achievedCache and picks the opening deal below.
            // Deals[constellation.Achieved] needs it to be less than the level's deal count.
            achievedCache = constellation.Achieved;

            Stage.SetCurrentConstellation(constellation, animate);

            if (save.gameFinished)
                Stage.SetDeal(postDeal);
            else
                Stage.SetDeal(dpLevel.Deals[constellation.Achieved]);

            // ConstellationFinishedAnimation passes false for both flags so it can update the map
            // itself after moving there.
            if (updateMap)
                UpdateMapLevel(animate);

            if (updateStarConstellation)
                UpdateMapStarConstellationsState(achievedCache);

            Stage.UpdateStarConstellations();

            // Matching levelOld stops Update from rebuilding the same level again.
            levelOld = level;
        }

        public void DealAgreed()
        {
            // Only sets the state; Update picks it up on the next frame and starts diamond
            // generation.
            state = State.DealAgreed;
        }

        public void DealAcknowledged()
        {
            // Passed to the stage as the generation callback; Update then starts DealConclusion.
            state = State.DealAcknowledged;
        }


        /// <summary>
        /// Finishes an acknowledged deal: it advances the cached count by one and reports it. It
        /// then either plays the constellation ending, or offers the next deal and lights a map
        /// star, and finally returns to WaitForDeal. For example, level 0 with 2 achieved sets the
        /// cache to 3 and offers Deals[3], 8 apples.
        /// </summary>
        private IEnumerator DealConclusion()
        {
            animating = true;

            DiamondProgressionLevel dpLevel = levels[level];
            var constellation = Stage.GetConstellation(dpLevel.Deals.Count);
            var starConstellation = mapSubStage.GetConstellation(dpLevel.Deals.Count);

            achievedCache = constellation.Achieved + 1;
            if (!save.gameFinished)
                ProfileContextManager.Instance.m_AnalyticsMgr.AchieveStar(level, achieved);

            // Either check ends the constellation. The other branch indexes Deals with the new
            // cache, which is only valid while the cache is less than the deal count.
            if (Stage.GetConstellation().IsNextAchieved() || Stage.GetConstellation().IsAchieved())
            {
                yield return StartCoroutine(ConstellationFinishedAnimation());
            }
            else
            {
                Stage.SetDeal(dpLevel.Deals[achievedCache]);
                starConstellation.AchieveStar();
                yield return StartCoroutine(Stage.AnimateAchieveDiamond());
            }

            // This state change makes the next Update save progress.
            state = State.WaitForDeal;

            animating = false;
        }

        /// <summary>
        /// Plays the end of a constellation. Unless the game is over, it fills the map stars, moves
        /// to the next level without touching the map, goes to the map, navigates to the newly
        /// opened area and lets the map manager update its level. On the last level it plays the
        /// finale and switches to the post-game deal. Map music and bubbles are suspended
        /// throughout, and the save is written at the end.
        /// </summary>
        private IEnumerator ConstellationFinishedAnimation()
        {
            animating = true;
            ScTreasure inst = ScTreasure.Inst;
            MapProgressionManager mapManager = inst.MapProgressionManager;
            // The target map level is fetched before UpdateLevel changes level, and is clamped so
            // the last level doesn't read past the list.
            MapProgressionManager.MapProgressionLevel mapProgressionLevel = mapManager.GetMapProgressionLevel(ValidateLevel(level + 1));
            MapStage mapStage = inst.GetStage<MapStage>();
            DiamondConstellation constel = Stage.GetConstellation();
            MapMusicManager mapMusicManager = inst.MapMusicManager;
            mapMusicManager.shutDownMusic = true;

            ButGoToMap.SetVisible(false);

            yield return StartCoroutine(Stage.AnimateAchieveDiamond());

            yield return new WaitForSeconds(1f);

            SetMapBubblesActive(false);

            if (!IsGameFinished())
            {
                UpdateMapStarConstellationsState(constel.Diamonds.Count);
                UpdateLevel(level + 1, true, false, false);
                yield return new WaitForSeconds(.5f);

                Transition.GoTo(ScTreasure.StageChoice.Map);

                yield return new WaitForSeconds(.5f);
                SoundMgr.PlaySoundOnCam("Sound/SuperWinEnding#04", 0.4f);

                yield return new WaitForSeconds(1.2f);

                NavigateToUnblockedArea(mapProgressionLevel, mapStage);
                SetMapBubblesActive(false);
                yield return new WaitForSeconds(1f);

                // Runs the map's own level update as a nested coroutine, now that the map is
                // shown.
                yield return StartCoroutine(mapManager.UpdateLevel(level));

                // Clears the map stars for the new level's fresh constellation.
                UpdateMapStarConstellationsState(0);
            }
            else
            {
                save.gameFinished = true;
                Animator an = Stage.transform.Find("DiamondDecor").GetComponent<Animator>();
                an.SetBool("launch", true);
                animating = true;
                AudioSource audiosource = SoundMgr.PlayMusic("Musique/DB5 - PARTY", 1f);
                // Waits until two seconds before the music ends, then the decor stops over the
                // remaining two seconds.
                yield return new WaitForSeconds(audiosource.clip.length - 2f);
                an.SetBool("launch", false);
                yield return new WaitForSeconds(2f);
                animating = false;
                // save.gameFinished is now set, so this rebuild shows the post-game deal.
                UpdateLevel(level, true);
            }

            SetMapBubblesActive(true);
            mapMusicManager.shutDownMusic = false;
            animating = false;
            UpdateSave();
            ScTreasure.Inst.Save();
        }

        /// <summary>
        /// Non-animated counterpart used when achieved is set directly. It advances a level,
        /// navigates to the newly unlocked area unless the game is over, and sets the map stars.
        /// </summary>
        private void ConstellationFinished()
        {
            ScTreasure inst = ScTreasure.Inst;
            MapProgressionManager.MapProgressionLevel mapProgressionLevel = inst.MapProgressionManager.GetMapProgressionLevel(level + 1);
            MapStage mapStage = inst.GetStage<MapStage>();

            UpdateLevel(level + 1, false);

            if (!IsGameFinished())
            {
                NavigateToUnblockedArea(mapProgressionLevel, mapStage);
            }

            UpdateMapStarConstellationsState(achieved);
        }

        private void UpdateMapLevel(bool animate)
        {
            ScTreasure.Inst.MapProgressionManager.UpdateLevel(level, animate);
        }

        /// <summary>
        /// Lights the first achieved stars of the map constellation that matches the current
        /// level's deal count, and makes it current.
        /// </summary>
        private void UpdateMapStarConstellationsState(int achieved)
        {
            level = ValidateLevel(level);
            DiamondProgressionLevel dpLevel = levels[level];
            var starConstellation = mapSubStage.GetConstellation(dpLevel.Deals.Count);
            starConstellation.AchieveStar(achieved);
            mapSubStage.SetCurrentConstellation(starConstellation);
        }

        /// <summary>
        /// Forces both constellations to the given count. A full constellation goes through
        /// ConstellationFinished; otherwise the matching deal is offered, and the cache and old
        /// value are synced so Update doesn't react again. For example, at level 3 (three deals) an
        /// achieved count of 2 offers Deals[2], 3 FoodB.
        /// </summary>
        private void UpdateManualConstellationState(int achieved)
        {
            level = ValidateLevel(level);
            DiamondProgressionLevel dpLevel = levels[level];
            var manualConstel = Stage.GetConstellation(dpLevel.Deals.Count);
            var starConstellation = mapSubStage.GetConstellation(dpLevel.Deals.Count);
            manualConstel.UpdateState(achieved, false);
            starConstellation.UpdateState(achieved, false);
            if (Stage.GetConstellation().IsAchieved())
            {
                ConstellationFinished();
                Stage.UpdateStarConstellations();
            }
            else
            {
                Stage.SetDeal(dpLevel.Deals[achieved]);
                Stage.UpdateDiamondCounter();
                Stage.UpdateStarConstellations();
                achievedCache = achieved;
                achievedOld = achieved;
            }
        }

        /// <summary>
        /// Runs every frame while the stage is active. During any animation or an agreed deal, the
        /// map button, counters and deal bubble are hidden. Otherwise, when the basket is fully
        /// closed, they reappear once the diamond counter has settled and the camera is inside the
        /// playable area.
        /// </summary>
        private void UpdateButtonsVisibility()
        {
            if (Stage.gameObject.activeInHierarchy)
            {
                if (animating || Stage.GetAnimating() || state == State.DealAgreed)
                {
                    ButGoToMap.SetVisible(false);
                    BkCounterMgr.Inst.HideAllCounters();
                    if (Stage.GetDeal() != null)
                    {
                        BkCounterMgr.Inst.SetCounterVisible(Model.Diamond, false);
                        BkCounterMgr.Inst.SetCounterVisible(Stage.GetDeal().m_ModelNameCost, false);
                        Stage.UpdateDealBubble(false);
                    }
                }
                // case no animation no lock
                else
                {
                    if (BkBasket.Inst.m_IsOpen == false &&
                        BkBasket.Inst.m_IsClosing == false)
                    {
                        var count = BkCounterMgr.Inst.GetCounter(Model.Diamond);
                        if (!ButGoToMap.IsVisible())
                            ButGoToMap.SetVisible(IsDiamondCounterDoneAnimating());

                        // The counters are switched on only while the diamond counter is hidden;
                        // after that only the bubble is refreshed.
                        if (Stage.GetDeal() != null && !BkCounterMgr.Inst.IsCounterVisible(Model.Diamond))
                        {
                            BkCounterMgr.Inst.SetCounterVisible(Stage.GetDeal().m_ModelNameCost, true);
                            BkCounterMgr.Inst.SetCounterVisible(Model.Diamond, true);
                            Stage.UpdateDealBubble(IsDiamondCounterDoneAnimating());
                        }
                        else
                        {
                            Stage.UpdateDealBubble(state != State.DealAgreed && IsCameraInPlayableArea() && IsDiamondCounterDoneAnimating());
                        }
                        // if camera is not in position we should not show it
                        if (!IsCameraInPlayableArea())
                        {
                            // Outside the playable area the counters and bubble are hidden again,
                            // overriding the branch above.
                            BkCounterMgr.Inst.SetCounterVisible(Stage.GetDeal().m_ModelNameCost, false);
                            BkCounterMgr.Inst.SetCounterVisible(Model.Diamond, false);
                            Stage.UpdateDealBubble(false);
                        }
                    }
                }
            }
        }

        private void UpdateBasketButtonVisibility()
        {
            // The basket's visu mode button appears from level 3 onward.
            BkBasket.Inst.m_ButtonVisuModeIsVisible = (level >= 3);
        }

        private void SetMapBubblesActive(bool active)
        {
            ScTreasure.Inst.MapBubbleManager.BubblesEnabled = active;
        }

        private DiamondStage GetDiamondStage()
        {
            return Stage;
        }

        public void SetDiamondStage(DiamondStage stage)
        {
            Stage = stage;
        }

        public void SetMapDiamondSubStage(MapDiamondSubStage mapSubStage)
        {
            this.mapSubStage = mapSubStage;
        }

        public bool IsCameraInPlayableArea()
        {
            // The playable area means the main camera sits left of the stage's bubble target on
            // the x axis, in local coordinates.
            return UnityEngine.Camera.main.transform.localPosition.x <
                   Stage.AnimationCameraBubbleTargetPosition.x;
        }

        public bool IsDiamondCounterDoneAnimating()
        {
            var c = BkCounterMgr.Inst.GetCounter(Model.Diamond);
            // Returns false only when the counter still differs from achieved and is both blinking
            // and bouncing; if any one of those three conditions fails, the counter counts as
            // done.
            return c.GetNb() == achieved || !c.IsBlinking() || !c.IsBouncing();
        }

        public bool IsAnimating()
        {
            return animating;
        }

        public bool IsGameFinished()
        {
            // True only on the last level, with its constellation achieved and up to date.
            return level == levels.Count - 1 &&
                   Stage.GetConstellation().IsAchievedAndUpToDate();
        }

        public bool IsGameJustFinished()
        {
            // Also requires levelOld to be the previous level: level has moved to the last one,
            // but UpdateLevel hasn't yet recorded it. For example, level 5 with levelOld 4.
            return level == levels.Count - 1 &&
                   Stage.GetConstellation().IsAchievedAndUpToDate() &&
                   level - 1 == levelOld;
        }

        private void NavigateToUnblockedArea(MapProgressionManager.MapProgressionLevel mapProgressionLevel, MapStage mapStage)
        {
            // Prefers the level's first stage, then its first shop; if it has neither, the map's
            // current choice stays as it is.
            if (mapProgressionLevel.Stages.Count > 0)
            {
                mapStage.StageChoice = mapProgressionLevel.Stages[0];
            }
            else if (mapProgressionLevel.Shops.Count > 0)
            {
                mapStage.StageChoice = mapStage.GetShopStage(mapProgressionLevel.Shops[0]);
            }
        }
    }
}
