/*
 * Keeps the bubbles that float over a map stage's sub-stages and shops in step with game state,
 * and turns taps on them into navigation. Register takes the MapStage and builds a bubble for each
 * sub-stage and shop that has a bubble container. It stores each pairing in two mirrored
 * dictionaries, so either side can be looked up from the other. Each frame after Register, Update
 * applies the enabled flag and its single stage exception. While bubbles are enabled it also
 * rebuilds the diamond bubble when the deal changes, rebuilds shop bubbles whose open or closed
 * look is stale, and rescales them and refreshes their numbers. Clicks go through
 * NavigateToSubStage, which runs one navigation coroutine at a time.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using TalreLin.BigNumbers.Core.Tutorial.Pages;
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Core.Models.Diamonds;
using TalreLin.BigNumbers.Utilities;
using TalreLin.BigNumbers.Core.Animation;
using TalreLin.BigNumbers.Core.Upgrades;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Market;
using TalreLin.BigNumbers.Managers;
using TalreLin.BigNumbers.Sound;

namespace TalreLin.BigNumbers.Core.Map
{
    public class MapBubbleManager : MonoBehaviour
    {
        /// <summary>
        /// Every live bubble, sub-stage and shop alike, so the enable and disable pass can toggle
        /// them all; rebuilds remove the old entry before adding the new one.
        /// </summary>
        private List<MarketBubble> bubbles = new List<MarketBubble>();
        /// <summary>
        /// Mirrored with bubbleSubStageMap; both are written and removed together in
        /// CreateSubStageBubble so each lookup stays the inverse of the other.
        /// </summary>
        private Dictionary<MapSubStage, MapBubble> subStageBubbleMap = new Dictionary<MapSubStage, MapBubble>();
        private Dictionary<MapBubble, MapSubStage> bubbleSubStageMap = new Dictionary<MapBubble, MapSubStage>();
        /// <summary>
        /// Mirrored with bubbleShopMap; CreateMapShopBubble keeps the pair consistent on every
        /// rebuild.
        /// </summary>
        private Dictionary<MapShop, MarketBubble> shopBubbleMap = new Dictionary<MapShop, MarketBubble>();
        private Dictionary<MarketBubble, MapShop> bubbleShopMap = new Dictionary<MarketBubble, MapShop>();

        private MapStage mapStage;
        [SerializeField]
        private bool bubblesEnabled = true;
        /// <summary>
        /// Previous frame's value of bubblesEnabled, so UpdateBubblesEnabled acts on transitions
        /// only and not every frame.
        /// </summary>
        private bool bubblesEnabledOld = true;
        /// <summary>
        /// Last scale factor applied to the bubbles; starting at 0 makes the first
        /// UpdateBubblesScale rescale everything whenever the map reports a nonzero factor.
        /// </summary>
        private float scaleFactor = 0f;
        [SerializeField]
        private ScTreasure.StageChoice bubbleEnabledException;
        private ScTreasure.StageChoice bubbleEnabledExceptionOld;
        /// <summary>
        /// Scratch list filled while bubbleShopMap is enumerated and processed afterwards, because
        /// CreateMapShopBubble adds and removes entries in that dictionary, which cannot change
        /// during its own foreach.
        /// </summary>
        private List<MapShop> mapShopBubblesToRebuild = new List<MapShop>();
        /// <summary>
        /// The deal the diamond bubble was last built from; a different reference from the diamond
        /// stage triggers a rebuild.
        /// </summary>
        private MarketDeal currentDiamondDeal;

        public bool BubblesEnabled { get => bubblesEnabled; set => bubblesEnabled = value; }
        public ScTreasure.StageChoice BubbleEnabledException { get => bubbleEnabledException; set => bubbleEnabledException = value; }

        public void Update()
        {
            // Nothing runs until Register has supplied a map stage.
            if (this.mapStage)
            {
                UpdateBubblesEnabled();
                // While disabled, rebuilds, counts and scaling pause, and any exception bubbles
                // keep their last state.
                if (bubblesEnabled)
                {
                    UpdateBubbleDiamond();
                    UpdateMapShopBubbles();
                    UpdateBubblesScale();
                }
            }
        }

        private void UpdateBubblesEnabled()
        {
            if (bubblesEnabled && !bubblesEnabledOld)
            {
                this.bubbles.ForEach((b) => b.gameObject.SetActive(true));
            }
            else if (!bubblesEnabled && bubblesEnabledOld)
            {
                this.bubbles.ForEach((b) => b.gameObject.SetActive(false));
            }
            // Runs on the frame bubbles become disabled, or when the exception changes while
            // disabled. It runs after the hide-all above, so it re-shows only matching bubbles.
            // Example: disabling with exception Fish hides everything, then this reactivates the
            // Fish sub-stage bubble and any shop whose Stage is Fish.
            if ((this.bubbleEnabledException != this.bubbleEnabledExceptionOld || this.bubblesEnabledOld) && !this.bubblesEnabled)
            {
                foreach (var bubble in subStageBubbleMap)
                {
                    var mapSubStage = bubble.Key;
                    bubble.Value.gameObject.SetActive(mapSubStage.StageChoice == this.bubbleEnabledException);
                }
                foreach (var bubble in shopBubbleMap)
                {
                    var mapShop = bubble.Key;
                    bubble.Value.gameObject.SetActive(mapShop.Stage == this.bubbleEnabledException);
                }
                this.bubbleEnabledExceptionOld = this.bubbleEnabledException;
            }
            bubblesEnabledOld = bubblesEnabled;
        }

        private void UpdateBubbleDiamond()
        {
            // The diamond stage's current deal, which may be null.
            MarketDeal deal = ScTreasure.Inst.GetStage<DiamondStage>().GetDeal();

            // A new deal object replaces the diamond bubble so its cost and icons match; a null
            // deal leaves the existing bubble in place.
            if (deal != null && deal != currentDiamondDeal)
            {
                currentDiamondDeal = deal;
                CreateSubStageBubble(mapStage.GetSubStage(ScTreasure.StageChoice.Diamond));
            }
            // Requires the diamond sub-stage to already have a bubble from Register; the
            // dictionary indexer throws if it has none.
            var bubble = subStageBubbleMap[mapStage.GetSubStage(ScTreasure.StageChoice.Diamond)];
            bubble.SetDealPossible(true);
            if (deal != null)
            {
                // The bubble levitates only when the player holds enough of the cost item. With
                // cost 5 apples, holding 7 unblocks it and holding 3 blocks it. Without a deal the
                // levitator is left as it was.
                if (BkCounterMgr.Inst.GetNbItem(deal.m_ModelNameCost) >= deal.m_Cost)
                {
                    bubble.m_BlockLevitator = false;
                }
                else
                {
                    bubble.m_BlockLevitator = true;
                }
            }
        }

        private void UpdateMapShopBubbles()
        {
            foreach (var bubble in this.bubbleShopMap)
            {
                // Finds the live market shop by the map shop's Dealer; map shops with no match
                // keep their current bubble.
                var shop = MarketShopManager.Instance.GetShop(bubble.Value.Dealer);
                var mapShop = bubble.Value;
                var marketBubble = bubble.Key;
                if (shop)
                {
                    // The generator state Opened maps to Open, and every other state maps to
                    // Closed.
                    mapShop.UpdateState(shop.m_Logic.m_State == Models.GeneratorBase.State.Opened ? MapShop.ShopState.Open : MapShop.ShopState.Closed);
                    // The Excavator icon marks the closed look. A rebuild is queued when an open
                    // shop still shows it, or when a closed shop does not.
                    if (
                        (mapShop.State == MapShop.ShopState.Open && marketBubble.IconEnum2 == MarketBubbleManager.IconEnum.Excavator) ||
                        (mapShop.State == MapShop.ShopState.Closed && marketBubble.IconEnum2 != MarketBubbleManager.IconEnum.Excavator))
                    {
                        mapShopBubblesToRebuild.Add(mapShop);
                    }
                }
            }
            mapShopBubblesToRebuild.ForEach((MapShop s) => CreateMapShopBubble(s));
            mapShopBubblesToRebuild.Clear();
        }

        private void UpdateBubblesScale()
        {
            bool updateScale = false;
            // The factor is read every frame, but bubbles are rescaled only when it differs from
            // the last one applied.
            if (mapStage.GetCurrentScaleFactor() != this.scaleFactor)
            {
                scaleFactor = mapStage.GetCurrentScaleFactor();
                updateScale = true;
            }
            foreach (KeyValuePair<MapBubble, MapSubStage> bubble in bubbleSubStageMap)
            {
                MapBubble marketBubble = bubble.Key;
                MapSubStage subStage = bubble.Value;
                if (updateScale)
                {
                    // Counter-scales against the map: a factor of 2 gives 0.5 on x and y, while z
                    // stays 1.
                    marketBubble.transform.localScale = new Vector3(1f / scaleFactor, 1f / scaleFactor, 1f);
                }
                // Ordinary resource sub-stages show the player's counter for their model. Diamond
                // and MaxModel ones show the current deal's cost instead, and keep their old
                // number while there is no deal.
                if (bubble.Value.Model != Model.MaxModel && bubble.Value.Model != Model.Diamond)
                {
                    marketBubble.SetInt1(BkCounterMgr.Inst.GetCounter(subStage.Model).GetNb());
                }
                else if (ScTreasure.Inst.GetStage<DiamondStage>().GetDeal() != null)
                {
                    marketBubble.SetInt1(ScTreasure.Inst.GetStage<DiamondStage>().GetDeal().m_Cost);
                }
            }

            foreach (KeyValuePair<MarketBubble, MapShop> bubble in bubbleShopMap)
            {
                MarketBubble marketBubble = bubble.Key;
                MapShop subStage = bubble.Value;
                if (updateScale)
                {
                    marketBubble.transform.localScale = new Vector3(1f / scaleFactor, 1f / scaleFactor, 1f);
                }
                // Shop bubbles always show 0.
                marketBubble.SetInt1(0);
            }
        }

        /// <summary>
        /// Sub-stage bubbles take priority over shop bubbles. Within each dictionary the last match
        /// wins, and null is returned when nothing matches.
        /// </summary>
        public MarketBubble GetBubble(ScTreasure.StageChoice stageChoice)
        {
            MarketBubble bubble = null;
            foreach (var b in subStageBubbleMap)
            {
                if (b.Key.StageChoice == stageChoice)
                {
                    bubble = b.Value;
                }
            }
            if (bubble)
            {
                return bubble;
            }
            foreach (var b in shopBubbleMap)
            {
                if (b.Key.Stage == stageChoice)
                {
                    bubble = b.Value;
                }
            }
            return bubble;
        }

        /// <summary>
        /// Must run before Update does anything. Sub-stages without a bubble container get no
        /// bubble, and the Bee one gets a touch handler for its effect instead. Shops are visited
        /// under every sub-stage, and CreateMapShopBubble skips those without a container.
        /// </summary>
        public void Register(MapStage stage)
        {
            this.mapStage = stage;
            foreach (var subStage in stage.SubStages)
            {
                if (subStage.BubbleContainer)
                {
                    CreateSubStageBubble(subStage);
                }
                else if (subStage.StageChoice == ScTreasure.StageChoice.Bee)
                {
                    subStage.GetComponent<Touchable>().OnTouchUpEvent += OnBeeSubStageClicked;
                }
                foreach (var shop in subStage.Shops)
                {
                    CreateMapShopBubble(shop);
                }
            }
        }

        private void OnBeeSubStageClicked(Touchable touchable)
        {
            // Plays the first particle system under the child path "Stage/Bees" and the bee sound
            // at volume 0.4, the same effect as choosing Bee in NavigateToSubStageAnimation.
            this.mapStage.GetSubStage(ScTreasure.StageChoice.Bee).transform.Find("Stage/Bees").GetComponentInChildren<ParticleSystem>().Play();
            SoundMgr.PlaySoundOnCam("Sound/BeesFizz", 0.4f);
        }

        /// <summary>
        /// Replaces any existing bubble for the sub-stage: the old one is removed from all three
        /// collections and destroyed first, so the maps never hold a dead bubble.
        /// </summary>
        private MapBubble CreateSubStageBubble(MapSubStage subStage)
        {
            if (this.subStageBubbleMap.ContainsKey(subStage))
            {
                var oldBubble = this.subStageBubbleMap[subStage];
                this.subStageBubbleMap.Remove(subStage);
                this.bubbleSubStageMap.Remove(oldBubble);
                this.bubbles.Remove(oldBubble);
                Destroy(oldBubble.gameObject);
            }
            MapBubble newBubble;
            if (subStage.StageChoice == ScTreasure.StageChoice.Diamond)
            {
                if (currentDiamondDeal == null)
                {
                    // Picks up the deal on the first build, so UpdateBubbleDiamond does not
                    // rebuild again for that same deal.
                    currentDiamondDeal = ScTreasure.Inst.GetStage<DiamondStage>().GetDeal();
                }
                if (currentDiamondDeal != null)
                {
                    float scaleFactor = mapStage.GetCurrentScaleFactor();
                    newBubble = MarketBubbleManager.Inst.CreateBubbleMapDiamond(currentDiamondDeal.m_Cost, currentDiamondDeal.m_IconCost, currentDiamondDeal.m_IconGain) as MapBubble;
                    newBubble.transform.localScale = new Vector3(1f / scaleFactor, 1f / scaleFactor, 1f);
                }
                else
                {
                    float scaleFactor = mapStage.GetCurrentScaleFactor();
                    // Without any deal, the bubble shows a fixed cost of 5 with Apple and Diamond6
                    // icons.
                    newBubble = MarketBubbleManager.Inst.CreateBubbleMapDiamond(5, MarketBubbleManager.IconEnum.Apple, MarketBubbleManager.IconEnum.Diamond6) as MapBubble;
                    newBubble.transform.localScale = new Vector3(1f / scaleFactor, 1f / scaleFactor, 1f);
                }
            }
            else
            {
                newBubble = MarketBubbleManager.Inst.CreateBubbleMap(subStage.BubbleIcon) as MapBubble;
                float scaleFactor = mapStage.GetCurrentScaleFactor();
                newBubble.transform.localScale = new Vector3(1f / scaleFactor, 1f / scaleFactor, 1f);
            }
            newBubble.OnClick += OnSubStageBubbleClicked;
            newBubble.OnTouchUpEvent += OnSubStageBubbleTouchUp;
            // Parenting with worldPositionStays false keeps local values relative to the
            // container; the bubble is then placed at its origin.
            newBubble.transform.SetParent(subStage.BubbleContainer, false);
            newBubble.transform.localPosition = default;
            // Every new bubble starts blocked; only the diamond bubble is unblocked later, by
            // UpdateBubbleDiamond when the deal is affordable.
            newBubble.m_BlockLevitator = true;
            this.subStageBubbleMap[subStage] = newBubble;
            this.bubbleSubStageMap[newBubble] = subStage;
            this.bubbles.Add(newBubble);
            // Tapping the sub-stage object itself is routed to its bubble through
            // OnSubStageTouchUp.
            subStage.GetComponent<Touchable>().OnTouchUpEvent += OnSubStageTouchUp;
            return newBubble;
        }

        /// <summary>
        /// Returns null for shops without a bubble container. A live shop that is not Opened gets
        /// the Stone and Excavator look, which UpdateMapShopBubbles checks for. An opened shop, or
        /// a map shop with no live shop, shows its own icons.
        /// </summary>
        private MarketBubble CreateMapShopBubble(MapShop mapShop)
        {
            if (mapShop.BubbleContainer)
            {
                if (this.shopBubbleMap.ContainsKey(mapShop))
                {
                    var oldBubble = this.shopBubbleMap[mapShop];
                    this.shopBubbleMap.Remove(mapShop);
                    this.bubbleShopMap.Remove(oldBubble);
                    this.bubbles.Remove(oldBubble);
                    Destroy(oldBubble.gameObject);
                }
                MarketBubble newBubble;
                var shop = MarketShopManager.Instance.GetShop(mapShop.Dealer);
                if (shop)
                {
                    if (shop.m_Logic.m_State == GeneratorBase.State.Opened)
                    {
                        newBubble = MarketBubbleManager.Inst.CreateBubbleMapShop(mapShop.Icon, mapShop.GetIcon2()) as MarketBubble;
                    }
                    else
                    {
                        newBubble = MarketBubbleManager.Inst.CreateBubbleMapShop(MarketBubbleManager.IconEnum.Stone, MarketBubbleManager.IconEnum.Excavator) as MarketBubble;
                    }
                }
                else
                {
                    newBubble = MarketBubbleManager.Inst.CreateBubbleMapShop(mapShop.Icon, mapShop.GetIcon2()) as MarketBubble;
                }
                this.bubbles.Add(newBubble);
                newBubble.OnClick += OnShopBubbleClicked;
                newBubble.transform.SetParent(mapShop.BubbleContainer, false);
                newBubble.transform.localPosition = default;
                newBubble.m_BlockLevitator = true;
                this.shopBubbleMap[mapShop] = newBubble;
                this.bubbleShopMap[newBubble] = mapShop;
                // Tapping the shop object is routed to the same handler as tapping its bubble.
                mapShop.GetComponent<Touchable>().OnTouchUpEvent += OnShopClicked;

                float scaleFactor = mapStage.GetCurrentScaleFactor();
                newBubble.transform.localScale = new Vector3(1f / scaleFactor, 1f / scaleFactor, 1f);
                return newBubble;
            }
            return null;
        }

        private void OnShopClicked(Touchable touchable)
        {
            // Taps on shops that have no bubble are ignored.
            if (this.shopBubbleMap.ContainsKey(touchable.GetComponent<MapShop>()))
            {
                OnShopBubbleClicked((MarketBubble)this.shopBubbleMap[touchable.GetComponent<MapShop>()]);
            }
        }

        private void OnShopBubbleClicked(MarketBubble bubble)
        {
            // Clicks do nothing while the map stage blocks navigation.
            if (!mapStage.GetBlockNavigation())
            {
                var mapShop = this.bubbleShopMap[bubble];
                var anim = bubble.GetComponentInChildren<Animator>();
                if (anim)
                {
                    anim.SetTrigger("DoClic");
                }
                // Goes to the shop's Stage, switches the map view to the sub-stage that owns the
                // shop, and focuses on FocusInStage inside the target stage.
                NavigateToSubStage(mapShop.Stage, mapShop.GetMapSubStage().StageChoice, mapShop.FocusInStage);
            }
        }

        private void OnSubStageClicked(Touchable touchable)
        {
            if (this.subStageBubbleMap.ContainsKey(touchable.GetComponent<MapSubStage>()))
            {
                OnSubStageBubbleClicked((MarketBubble)this.subStageBubbleMap[touchable.GetComponent<MapSubStage>()]);
            }
        }

        private void OnSubStageTouchUp(Touchable subStage)
        {
            if (this.subStageBubbleMap.ContainsKey(subStage.GetComponent<MapSubStage>()))
            {
                OnSubStageBubbleTouchUp((MarketBubble)this.subStageBubbleMap[subStage.GetComponent<MapSubStage>()]);
            }
        }

        private void OnSubStageBubbleClicked(MarketBubble bubble)
        {
            if (!mapStage.GetBlockNavigation())
            {
                var anim = bubble.GetComponentInChildren<Animator>();
                if(anim)
                {
                    anim.SetTrigger("DoClic");
                }
                var mapSubStage = this.bubbleSubStageMap[bubble as MapBubble];
                // The target stage and the map view are the same choice, and the zero focus skips
                // the focus step.
                NavigateToSubStage(mapSubStage.StageChoice, mapSubStage.StageChoice, Vector3.zero);
            }
        }

        private void OnSubStageBubbleTouchUp(Touchable bubble)
        {
            // The bubble's Touchable is cast back to the MarketBubble it is.
            OnSubStageBubbleClicked(bubble as MarketBubble);
        }

        public void NavigateToSubStage(ScTreasure.StageChoice stageChoice, ScTreasure.StageChoice mapStageChoice, Vector3 focus, bool forceEvenIfBubblesUnabled = false)
        {
            // Navigation is allowed when bubbles are enabled, when forced, or when the target is
            // the exception stage. StopAllCoroutines cancels any navigation still running on this
            // component, so only the latest request proceeds.
            if (this.bubblesEnabled || forceEvenIfBubblesUnabled || (!this.bubblesEnabled && stageChoice == this.bubbleEnabledException))
            {
                StopAllCoroutines();
                StartCoroutine(NavigateToSubStageAnimation(stageChoice, mapStageChoice, focus));
            }
            else
            {
                Debug.Log("Bubbles are unabled");
            }
        }

        /// <summary>
        /// If the map view differs, it waits to the end of the frame, switches the view, and waits
        /// 0.6 s before changing scene. Resource stages also set the basket's model, Bee only plays
        /// its effect, and choices not listed do nothing here.
        /// </summary>
        private IEnumerator NavigateToSubStageAnimation(ScTreasure.StageChoice stageChoice, ScTreasure.StageChoice mapStageChoice, Vector3 focus)
        {
            if (mapStage.StageChoice != mapStageChoice)
            {
                yield return new WaitForEndOfFrame();
                this.mapStage.StageChoice = mapStageChoice;
                yield return new WaitForSeconds(0.6f);
            }

            switch (stageChoice)
            {
                case ScTreasure.StageChoice.Apple:
                    Transition.GoTo(stageChoice);
                    BkBasket.Inst.SetCurrentModel(Model.Apple);
                    break;
                case ScTreasure.StageChoice.Diamond:
                    Transition.GoTo(stageChoice);
                    break;
                case ScTreasure.StageChoice.Fish:
                    Transition.GoTo(stageChoice);
                    BkBasket.Inst.SetCurrentModel(Model.Fish);
                    break;
                case ScTreasure.StageChoice.Gold:
                    Transition.GoTo(stageChoice);
                    BkBasket.Inst.SetCurrentModel(Model.Gold);
                    break;
                case ScTreasure.StageChoice.Stone:
                    Transition.GoTo(stageChoice);
                    BkBasket.Inst.SetCurrentModel(Model.Stone);
                    break;
                case ScTreasure.StageChoice.Bee:
                    this.mapStage.GetSubStage(ScTreasure.StageChoice.Bee).transform.Find("Stage/Bees").GetComponentInChildren<ParticleSystem>().Play();
                    SoundMgr.PlaySoundOnCam("Sound/BeesFizz", 0.4f);
                    break;
                case ScTreasure.StageChoice.Market:
                case ScTreasure.StageChoice.Market2:
                case ScTreasure.StageChoice.Market3:
                case ScTreasure.StageChoice.Market4:
                case ScTreasure.StageChoice.Market5:
                    Transition.GoTo(stageChoice);
                    break;
            }
            // A zero vector means "no focus", so a focus exactly at the origin cannot be
            // requested. Otherwise it waits 0.35 s after the transition and then focuses the
            // target stage.
            if (focus != Vector3.zero)
            {
                yield return new WaitForSeconds(0.35f);
                ScTreasure.Inst.GetStage(stageChoice).Focus(focus);
            }
        }

        private MarketShop GetShop(MapShop shop)
        {
            return MarketShopManager.Instance.GetShop(shop.Stage);
        }
    }
}
