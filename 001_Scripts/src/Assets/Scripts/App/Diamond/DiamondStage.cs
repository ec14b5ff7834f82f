/*
 * Runs the diamond stage. It chooses which constellation is shown and keeps the diamond counter
 * and the star constellations in step with it. It also drives the camera focus and zoom coroutines
 * and the market deal offered through the aubergine. Update applies a requested constellation
 * switch once the game has started, and puts it off to EnterStage while an animation runs. A deal
 * set through SetDeal shows a bubble; clicking it opens the basket for subtraction. Separately,
 * GenerateNewDiamond or GenerateNewDiamondAnimated puts a diamond in the aubergine's hands, and
 * touching the aubergine flies that diamond into the constellation and calls the stored
 * acknowledgement. The animating flag is shared by all these coroutines and gates ladder
 * navigation, the deal bubble, aubergine taps and constellation switches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TalreLin.BigNumbers.Core.Animation;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Map;
using TalreLin.BigNumbers.Core.Market;
using TalreLin.BigNumbers.Core.Models.Coins;
using TalreLin.BigNumbers.Core.Parallax;
using TalreLin.BigNumbers.Core.Progression;
using TalreLin.BigNumbers.Core.Progression.Deal;
using TalreLin.BigNumbers.Core.Stages;
using TalreLin.BigNumbers.Core.UI;
using TalreLin.BigNumbers.Sound;
using TalreLin.BigNumbers.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.BigNumbers.Core.Models.Diamonds
{
    public class DiamondStage : Stage
    {
        /// <summary>
        /// Filled in the inspector; when it is left empty, Start collects every
        /// DiamondConstellation child instead, inactive ones included.
        /// </summary>
        [SerializeField]
        private List<DiamondConstellation> constellations;
        [SerializeField]
        private DiamondAubergine aubergine;

        /// <summary>
        /// constellation is the one requested and constellationOld the one UpdateConstellation last
        /// showed; while they differ a switch is pending and the deal bubble stays hidden.
        /// </summary>
        private DiamondConstellation constellation;
        private DiamondConstellation constellationOld;

        private MarketDeal deal;

        private Vector3 cameraAnimationStartPosition;

        /// <summary>
        /// Only x and y of these targets are used; the camera keeps its current z during focus and
        /// zoom.
        /// </summary>
        [SerializeField]
        private Vector3 animationCameraTargetPosition = new Vector3(-3.74f, 0.06f, -20f);
        [SerializeField]
        private Vector3 animationCameraBubbleTargetPosition = new Vector3(-1.70f, 0.06f, -20f);

        /// <summary>
        /// IsZoomed compares the camera's orthographic size to this value with exact equality.
        /// </summary>
        [SerializeField]
        private float animationOrthographicSize = 3.8f;

        /// <summary>
        /// Used when FocusAnimation or ZoomInAnimation is passed a duration of 0.
        /// </summary>
        [SerializeField]
        private float animationZoomInDuration  = 2.5f;

        [SerializeField]
        private float animationZoomOutDuration = 4;

        [SerializeField]
        private GameObject m_GOTheEnd;

        /// <summary>
        /// Set while a stage coroutine plays; it blocks the ladder, the aubergine deal tap, the
        /// deal bubble and constellation switches in Update.
        /// </summary>
        private bool animating;

        /// <summary>
        /// Handed to every deal passed to SetDeal.
        /// </summary>
        private readonly DiamondDealManager dealManager = new DiamondDealManager(null);

        /// <summary>
        /// Stored by the diamond generators and invoked by NewDiamondToConstellationAnimation once
        /// the delivered diamond has reached its constellation slot.
        /// </summary>
        private Action dealAcknowledged;

        /// <summary>
        /// Copy held by the aubergine; non-null means a delivered diamond is waiting to be touched.
        /// </summary>
        private Diamond  dealDiamond;
        /// <summary>
        /// Handle of the scale-in coroutine; OnNewDiamondTouched stops it and sets it to null, and
        /// GenerateNewDiamondAnimated reads that null afterwards.
        /// </summary>
        private Coroutine diamondAppearingCoroutine = null;

        /// <summary>
        /// When true, Update leaves a pending constellation switch for EnterStage to apply.
        /// </summary>
        private bool      waitForEnterStage = false;

        public DiamondAubergine Aubergine
        {
            get { return aubergine; }
        }

        public void Awake()
        {
        }

        /// <summary>
        /// Unity stops this object's coroutines when it is disabled, so the flag they would have
        /// cleared is reset here; otherwise the ladder and deal bubble would stay blocked.
        /// </summary>
        public void OnDisable()
        {
            animating = false;
        }

        public override void Start()
        {
            base.Start();

            // An inspector list is kept as is; all constellations start hidden and the first
            // becomes current. constellationOld is still null, so the first Update after the game
            // starts shows it.
            constellations = constellations.Count > 0? constellations : GetComponentsInChildren<DiamondConstellation>(true).ToList();
            constellations.ForEach(c => c.gameObject.SetActive(false));
            // At least one constellation must exist, or indexing the empty list throws.
            constellation = constellations[0];
            transform.Find("DiamondDecor/Ladder").GetComponent<Touchable>().OnTouchUpEvent += OnLadderClicked;
        }

        public override void Update()
        {
            base.Update();

            // Nothing below runs, not even the camera restore, until the game has started.
            if(!ScTreasure.Inst.m_GameIsStarted)
                return;

            UpdateCamera();
            UpdateDealBubble();
            
            // If an animation is running, the switch is deferred by setting waitForEnterStage.
            // After that, Update no longer retries; EnterStage or SetCurrentConstellation has to
            // clear the flag.
            if(constellation != constellationOld && !waitForEnterStage)
            {
                
                if(GetAnimating())
                {
                    waitForEnterStage = true;
                    return;
                }
                
                UpdateConstellation();

            }
        }

        /// <summary>
        /// Hides the previous constellation, shows the current one, and refreshes the counter and
        /// the stars. Recording the current one as shown comes last; that assignment ends the
        /// pending state that UpdateDealBubble checks.
        /// </summary>
        public void UpdateConstellation()
        {
            if(constellationOld)
            {
                constellationOld.gameObject.SetActive(false);
            }
            
            if(constellation)
            {
                constellation.gameObject.SetActive(true);
            }
            
            UpdateDiamondCounter();

            UpdateStarConstellations();
            
            constellationOld = constellation;
        }

        /// <summary>
        /// Sets the current constellation and applies it at once, with no regard for animating or
        /// waitForEnterStage.
        /// </summary>
        public void UpdateConstellation(DiamondConstellation constellation)
        {
            this.constellation = constellation;
            UpdateConstellation();
        }

        private int setCamera = 2;
        /// <summary>
        /// EnterStage resets setCamera to 2, so the next two calls (counter 1 and 0) place the
        /// camera at the position saved in LeaveStage. Later calls only keep decrementing and leave
        /// the camera alone.
        /// </summary>
        public void UpdateCamera()
        {
            --setCamera;
            if(setCamera >= 0)
            {
                UnityEngine.Camera.main.transform.localPosition = cameraPositionOnLeavingStage;
            }
        }

        /// <summary>
        /// Saved by LeaveStage. A positive x also makes EnterStage play the train move; the default
        /// x of 1 does that on the first entry.
        /// </summary>
        private Vector3 cameraPositionOnLeavingStage = new Vector3(1, 0, -20);

        /// <summary>
        /// Each StarConstellation's name must end in a digit, or int.Parse throws. A star group is
        /// shown when that digit exceeds the current constellation's diamond count. For example,
        /// with 3 diamonds, names ending in 4 and 5 are shown and one ending in 2 is hidden.
        /// </summary>
        public void UpdateStarConstellations()
        {
            var starConstellations = GetComponentsInChildren<StarConstellation>(true).ToList();
            var diamondRemainingCount = GetConstellation().Diamonds.Count;
            foreach (var sc in starConstellations)
            {
                var n = int.Parse(sc.name.Substring(sc.name.Length - 1));
                if(n > diamondRemainingCount)
                    sc.gameObject.SetActive(true);
                else
                    sc.gameObject.SetActive(false);
            }
            
            // if game was finished, force all the constellations, to avoid missing simple case
            if(DiamondProgressionManager.Inst.save.gameFinished)
            {
                // Once the game is finished, every star group is shown whatever its digit.
                starConstellations.ForEach(sc => sc.gameObject.SetActive(true));
            }
        }

        /// <summary>
        /// The counter holds one Diamond child per constellation size. The child whose name
        /// contains the current diamond count is shown and the others are hidden; the shown one is
        /// Achievable when nothing is achieved yet and Achieved otherwise. For example, with 4
        /// diamonds and achieved 0, the child whose name contains "4" is shown as Achievable.
        /// </summary>
        public void UpdateDiamondCounter()
        {
            int levelInc    = GetConstellation().Diamonds.Count;
            BkCounter counter = BkCounterMgr.Inst.GetCounter(Model.Diamond);
            List<Diamond> diamonds = counter.GetComponentsInChildren<Diamond>(true).ToList();
            Diamond displayedOnCounter = null;
            foreach (Diamond diamond in diamonds)
            {
                if(diamond.name.Contains(levelInc.ToString()))
                {
                    diamond.gameObject.SetActive(true);
                    displayedOnCounter = diamond;
                }
                else
                {
                    diamond.gameObject.SetActive(false);
                }
                
            }
            
            if(GetConstellation().achieved == 0)
            {
                displayedOnCounter.State = DiamondState.Achievable;
            }
            else
            {
                displayedOnCounter.State = DiamondState.Achieved;
            }
            
            // Set nb should be the last action
            counter.SetNb(GetConstellation().achieved);
        }
        
        /// <summary>
        /// Uses the same name match as UpdateDiamondCounter, but searches only active children and
        /// stops at the first match. It relies on that method having activated the right child, and
        /// returns null when none matches.
        /// </summary>
        public Diamond GetCurrentCounterDiamond()
        {
            int levelInc    = GetConstellation().Diamonds.Count;
            BkCounter counter = BkCounterMgr.Inst.GetCounter(Model.Diamond);
            List<Diamond> diamonds = counter.GetComponentsInChildren<Diamond>().ToList();
            Diamond displayedOnCounter = null;
            foreach (Diamond diamond in diamonds)
            {
                if(diamond.name.Contains(levelInc.ToString()))
                {
                    displayedOnCounter = diamond;
                    break;
                }
            }

            return displayedOnCounter;
        }

        /// <summary>
        /// The map is opened only when no animation runs and the map button is visible.
        /// </summary>
        private void OnLadderClicked(Touchable touchable)
        {
            if(!animating && ButGoToMap.IsVisible())
                Transition.GoTo(ScTreasure.StageChoice.Map);
        }

        /// <summary>
        /// A touch during the scale-in stops it and snaps the copy to its full scale of 2. The hold
        /// animation then plays once and the particles stop. The handler removes itself so a second
        /// touch does nothing, and the flight into the constellation starts.
        /// </summary>
        private void OnNewDiamondTouched(Touchable touchable)
        {
            if(dealDiamond)
            {
                if(diamondAppearingCoroutine != null)
                {
                    StopCoroutine(diamondAppearingCoroutine);
                    diamondAppearingCoroutine = null;
                    dealDiamond.transform.localScale = new Vector3(2, 2, 2);
                }

                var spriteAnimation = aubergine.GetSpriteAnimation(DiamondAubergineState.HoldDiamond);
                spriteAnimation.play = true;
                spriteAnimation.loop = false;

                aubergine.GetComponentInChildren<ParticleSystem>().Stop();
                aubergine.GetComponentInChildren<ParticleSystem>().playOnAwake = false;

                aubergine.GetComponentInChildren<Touchable>().OnTouchDownEvent -= OnNewDiamondTouched;
                StartCoroutine(NewDiamondToConstellationAnimation());
            }
        }

        public bool GetAnimating()
        {
            return animating;
        }

        /// <summary>
        /// Returns the value it was given.
        /// </summary>
        public bool SetAnimating(bool animating)
        {
            this.animating = animating;
            return animating;
        }

        /// <summary>
        /// Zooms in over 1.8 s, raises the constellation's achieved count by one with its own
        /// animation, and celebrates if the constellation is complete. It then zooms out, waits one
        /// second and returns to idle. The counter animation is started without being awaited, so
        /// animating is already false while it plays.
        /// </summary>
        public IEnumerator AnimateAchieveDiamond()
        {
            animating = true;
            
            GetComponentInChildren<ParallaxBackground>().m_MoveOnX = false;
            // ZoomInAnimation turns the parallax back on when it ends, which is why it is switched
            // off again right after.
            yield return StartCoroutine(ZoomInAnimation(1.8f));

            // We stop camera movement after the zoom
            GetComponentInChildren<ParallaxBackground>().m_MoveOnX = false;

            yield return new WaitForEndOfFrame();

            aubergine.State = DiamondAubergineState.VeryHappy;

            // Update constellation and diamond state
            yield return StartCoroutine(GetConstellation().UpdateStateAnimated(GetConstellation().Achieved + 1));

            // We stop camera movement again, adding new diamond shouldn't move the camera
            GetComponentInChildren<ParallaxBackground>().m_MoveOnX = false;

            yield return new WaitForSeconds(0.2f);

            // On completion every diamond of the constellation explodes while two sounds play.
            if(constellation.IsAchieved())
            {
                SoundMgr.PlaySoundOnCam("Sound/SuperWinBegining#01");
                GetConstellation().Diamonds.ForEach(d => d.Explosion.Play());
                SoundMgr.PlaySoundOnCam("FX/NOOM_REACTION_YEAH_06");
                aubergine.State = DiamondAubergineState.VeryHappy;
            }

            yield return StartCoroutine(ZoomOutAnimation());

            yield return new WaitForSeconds(1);

            aubergine.State = DiamondAubergineState.IdleFrontal;
            GetComponentInChildren<ParallaxBackground>().m_MoveOnX = true;
            animating = false;
            StartCoroutine(AnimateDiamondCounter());
        }

        /// <summary>
        /// Waits until some other code makes the diamond counter visible; EnterStage hides all
        /// counters. It then marks the counter's diamond achieved, and blinks and bounces the
        /// counter for two seconds. After one second it writes the new achieved count and explodes
        /// that diamond.
        /// </summary>
        private IEnumerator AnimateDiamondCounter()
        {
            yield return new WaitWhile(() => !BkCounterMgr.Inst.IsCounterVisible(Model.Diamond));
            
            var diamond = GetCurrentCounterDiamond();
            diamond.State = DiamondState.Achieved;
            
            BkCounterMgr.Inst.GetCounter(Model.Diamond).StartBlinking(2f);
            BkCounterMgr.Inst.GetCounter(Model.Diamond).StartBouncing(2);
            yield return new WaitForSeconds(1);
            BkCounterMgr.Inst.GetCounter(Model.Diamond).SetNb(GetConstellation().achieved);

            diamond.Explode();
        }

        /// <summary>
        /// Instant delivery: a copy of the constellation's diamond appears at scale 2 in the
        /// aubergine's container. The hold animation waits paused on frame 0, and particles play
        /// until the touch.
        /// </summary>
        public void GenerateNewDiamond(Action dealAcknowledged)
        {
            Diamond diamondDeal = Instantiate(constellation.GetDiamond()); 
            diamondDeal.gameObject.SetActive(false);
            diamondDeal.animatePulsion  = true;
            diamondDeal.StateOld = DiamondState.Unachieved;
            diamondDeal.State    = DiamondState.Achievable;
            // Passing true to SetParent keeps the world position; the local position is then reset
            // to the container's origin.
            diamondDeal.transform.SetParent(aubergine.DiamondContainer, true);
            diamondDeal.transform.localScale = new Vector3(2, 2, 2);
            diamondDeal.transform.localPosition = new Vector3(0, 0, 0);
            diamondDeal.unachievedAlphaMax = 0;
            diamondDeal.unachievedAlphaMin = 0;
            diamondDeal.gameObject.SetActive(true);

            aubergine.State = DiamondAubergineState.HoldDiamond;
            var anim = aubergine.GetSpriteAnimation(DiamondAubergineState.HoldDiamond);
            anim.Frame = 0;
            anim.play = false;
            anim.loop = false;
            aubergine.GetComponentInChildren<ParticleSystem>().Play();
            aubergine.GetComponentInChildren<ParticleSystem>().playOnAwake = true;

            // OnNewDiamondTouched removes this handler on the first touch, so the delivery is
            // taken once.
            Aubergine.GetComponentInChildren<Touchable>().OnTouchDownEvent += OnNewDiamondTouched;
            
            this.dealAcknowledged = dealAcknowledged;
            this.dealDiamond      = diamondDeal;

            // Levitator and Pulsor give the floating and pulsing motion while the diamond waits;
            // NewDiamondToConstellationAnimation destroys them before the flight.
            var levitator = diamondDeal.gameObject.AddComponent<Levitator>();
            levitator.amplitude = 0.280f;
            levitator.speed     = 2.270f;
            levitator.enabled   = true;

            var pulsor = diamondDeal.gameObject.AddComponent<Pulsor>();
            pulsor.amplitude = 0.600f;
            pulsor.speed     = 2.270f;
            pulsor.enabled   = true;
        }

        /// <summary>
        /// Animated delivery: a sound plays, then after one second the copy is set up as in
        /// GenerateNewDiamond but at scale 0, and it scales elastically to 2 over 0.6 s.
        /// </summary>
        public IEnumerator GenerateNewDiamondAnimated(Action dealAcknowledged)
        {
            animating = true;

            SoundMgr.PlaySoundOnCam("Sound/TransfoDoOnes");
            yield return new WaitForSeconds(1.0f);

            var pref = constellation.GetDiamond();
            Diamond diamondDeal = Instantiate(pref); 
            diamondDeal.gameObject.SetActive(false);
            diamondDeal.animatePulsion  = true;
            diamondDeal.StateOld = DiamondState.Unachieved;
            diamondDeal.State    = DiamondState.Achievable;
            diamondDeal.transform.SetParent(aubergine.DiamondContainer, true);
            diamondDeal.transform.localScale = new Vector3(0, 0, 0);
            diamondDeal.transform.localPosition = new Vector3(0, 0, 0);
            diamondDeal.unachievedAlphaMax = 0;
            diamondDeal.unachievedAlphaMin = 0;
            diamondDeal.gameObject.SetActive(true);

            aubergine.State = DiamondAubergineState.HoldDiamond;
            var anim = aubergine.GetSpriteAnimation(DiamondAubergineState.HoldDiamond);
            anim.Frame = 0;
            anim.play  = false;
            anim.loop = false;

            aubergine.GetComponentInChildren<ParticleSystem>().Play();
            aubergine.GetComponentInChildren<ParticleSystem>().playOnAwake = true;
            aubergine.GetComponentInChildren<Touchable>().OnTouchDownEvent += OnNewDiamondTouched;

            diamondAppearingCoroutine = StartCoroutine(AnimationUtils.Scale(diamondDeal.transform, 0, 2, 0.6f, Maths.InterpolateFct.Equations.ElasticEaseOut, Maths.InterpolateFct.Equations.ElasticEaseOut, Maths.InterpolateFct.Equations.ElasticEaseOut));
            this.dealAcknowledged = dealAcknowledged;
            this.dealDiamond      = diamondDeal;
            
            yield return diamondAppearingCoroutine;

            // The handle is null here only when a touch stopped the scale-in; in that case no
            // Levitator or Pulsor is added, since the flight has already begun.
            if(diamondAppearingCoroutine != null)
            {
                var levitator = diamondDeal.gameObject.AddComponent<Levitator>();
                levitator.amplitude = 0.280f;
                levitator.speed     = 2.270f;
                levitator.enabled   = true;

                var pulsor = diamondDeal.gameObject.AddComponent<Pulsor>();
                pulsor.amplitude = 0.600f;
                pulsor.speed     = 2.270f;
                pulsor.enabled   = true;
            }
            animating = false;
        }

         /// <summary>
         /// The delivered copy is moved under the target diamond's parent; passing true keeps its
         /// world position. It is given scale 1 and a z of -2, and moved over one second onto the
         /// target's local position. The target then takes the settings the copy had been given in
         /// the generators, the copy is destroyed and the callback runs. dealAcknowledged must be
         /// set, or the call throws.
         /// </summary>
         public IEnumerator NewDiamondToConstellationAnimation()
        {
            animating = true;
            
            var diamond = constellation.GetDiamond();
            dealDiamond.transform.SetParent(diamond.transform.parent, true);

            dealDiamond.transform.localScale = new Vector3(1, 1, 1);

            var pos = dealDiamond.transform.localPosition;
            pos.z = -2;
            dealDiamond.transform.localPosition = pos;

            // Levitator and Pulsor are always added together, so checking the Levitator alone
            // decides whether both are present.
            if(dealDiamond.GetComponent<Levitator>())
            {
                Destroy(dealDiamond.GetComponent<Levitator>());
                Destroy(dealDiamond.GetComponent<Pulsor>());
            }
                
            SoundMgr.PlaySoundOnCam("Sound/INGAME_Bonus_Writing_appear 2");
            StartCoroutine(AnimationUtils.Scale(dealDiamond.transform, dealDiamond.transform.localScale.x, 1, 1));
            yield return StartCoroutine(AnimationUtils.Move(dealDiamond.transform, dealDiamond.transform.localPosition, diamond.transform.localPosition, 1f, Maths.InterpolateFct.Equations.BackEaseOut,Maths.InterpolateFct.Equations.CircEaseOut));

            diamond.resetOriginalSize    = false;
            diamond.transform.localScale = new Vector3(1, 1, 1);
            diamond.animatePulsion       = true;
            diamond.unachievedAlphaMin   = 0;
            diamond.unachievedAlphaMax   = 0;
            diamond.StateOld             = DiamondState.Unachieved;

            Destroy(dealDiamond.gameObject);
            dealDiamond = null;

            // Runs before the final three-second wait, so the caller is told before animating is
            // cleared.
            dealAcknowledged();

            yield return new WaitForSeconds(3);
            SoundMgr.PlaySoundOnCam("Sound/CaveConstellation");
            animating = false;
        }

        /// <summary>
        /// Exact float comparison, so it holds only when the size equals animationOrthographicSize
        /// (3.8 by default).
        /// </summary>
        public bool IsZoomed()
        {
            return Camera.main.orthographicSize == animationOrthographicSize;
        }

        /// <summary>
        /// Eases the camera's x and y to the target with ExpoEaseOut and leaves the orthographic
        /// size alone. Interpol takes time, start value, change and duration; for example, an
        /// origin x of 1 with a target x of -3.74 gives a change of -4.74.
        /// </summary>
        public IEnumerator FocusAnimation(float duration = 0)
        {
            GetComponentInChildren<ParallaxBackground>().m_MoveOnX = false;
            duration = duration == 0? animationZoomInDuration : duration;

            float elapsed = 0;
            cameraAnimationStartPosition = Camera.main.transform.localPosition;
            Vector3 origin = cameraAnimationStartPosition;
            Vector3 target  = animationCameraTargetPosition;

            while(elapsed<duration)
            {
                elapsed += Time.deltaTime;
                var newX = Maths.InterpolateFct.Interpol(Maths.InterpolateFct.Equations.ExpoEaseOut, elapsed, origin.x, target.x  - origin.x, duration);
                var newY = Maths.InterpolateFct.Interpol(Maths.InterpolateFct.Equations.ExpoEaseOut, elapsed, origin.y, target.y  - origin.y, duration);
                Camera.main.transform.localPosition  = new Vector3(newX, newY, origin.z);
                yield return null;
            }

            GetComponentInChildren<ParallaxBackground>().m_MoveOnX = true;
        }

        /// <summary>
        /// Same camera path as FocusAnimation, with the orthographic size also easing from 5 to 4
        /// under BackEaseOut. The parallax is re-enabled at the end, so callers that need it off
        /// must switch it off again.
        /// </summary>
        public IEnumerator ZoomInAnimation(float duration = 0)
        {
            GetComponentInChildren<ParallaxBackground>().m_MoveOnX = false;
            
            duration = duration == 0? animationZoomInDuration : duration;

            float elapsed = 0;
            cameraAnimationStartPosition = Camera.main.transform.localPosition;
            Vector3 origin = cameraAnimationStartPosition;
            Vector3 target  = animationCameraTargetPosition;

            var sizeTarget = 4f;
            var sizeOrigin = 5f;
            while(elapsed<duration)
            {
                elapsed += Time.deltaTime;

                var newX = Maths.InterpolateFct.Interpol(Maths.InterpolateFct.Equations.ExpoEaseOut, elapsed, origin.x, target.x  - origin.x, duration);
                var newY = Maths.InterpolateFct.Interpol(Maths.InterpolateFct.Equations.ExpoEaseOut, elapsed, origin.y, target.y  - origin.y, duration);
                Camera.main.transform.localPosition  = new Vector3(newX, newY, origin.z);
                Camera.main.orthographicSize = Maths.InterpolateFct.Interpol(Maths.InterpolateFct.Equations.BackEaseOut, elapsed, sizeOrigin, sizeTarget - sizeOrigin, animationZoomInDuration);

                yield return null;
            }

            GetComponentInChildren<ParallaxBackground>().m_MoveOnX = true;
        }

        /// <summary>
        /// Eases the orthographic size from 4 back to 5 with SineEaseOut over
        /// animationZoomOutDuration; the position does not move.
        /// </summary>
        public IEnumerator ZoomOutAnimation()
        {
            GetComponentInChildren<ParallaxBackground>().m_MoveOnX = false;
            
            float duration = animationZoomOutDuration;
            var elapsed = 0f;
            var target  = 5;
            var origin  = 4;

            while(elapsed<duration)
            {
                elapsed += Time.deltaTime;
                Camera.main.orthographicSize = Maths.InterpolateFct.Interpol(Maths.InterpolateFct.Equations.SineEaseOut, elapsed, origin, target  - origin, duration);

                yield return null;
            }

            GetComponentInChildren<ParallaxBackground>().m_MoveOnX = true;
        }

        /// <summary>
        /// Same refresh as the parameterless version, with visibility chosen by the caller; it does
        /// nothing when no bubble exists.
        /// </summary>
        public void UpdateDealBubble(bool visible)
        {
            if(BubbleDeal)
            {
                BubbleDeal.SetDealPossible(BubbleDealPossible());
                BubbleDeal.gameObject.SetActive(visible);
            }
        }

        // Based on current constellation and animation mode (on/off)
        public void UpdateDealBubble()
        {
            // Runs every Update; the bubble is shown only when no constellation switch is pending
            // and no animation plays.
            if(BubbleDeal)
            {
                BubbleDeal.SetDealPossible(BubbleDealPossible());
                BubbleDeal.gameObject.SetActive(constellation == constellationOld  && !animating);
            }
        }

        /// <summary>
        /// Any previous bubble is destroyed and a new one is placed at the origin of the
        /// aubergine's bubble container. A tap on the aubergine is also routed to the deal. The
        /// same deal is returned.
        /// </summary>
        public MarketDeal SetDeal(MarketDeal deal)
        {
            this.deal = deal;
            deal.dealManager = this.dealManager;
            
            if(BubbleDeal)
                Destroy(BubbleDeal.gameObject);
            
            BubbleDeal = MarketBubbleManager.Inst.CreateBubbleIntIconIcon(this.deal.m_Cost, this.deal.m_ModelNameCost, this.deal.m_IconGain, BubbleDealClicked);
            BubbleDeal.m_BubbleAlwaysOnScreen = false;
            BubbleDeal.transform.parent = aubergine.BubbleContainer;
            BubbleDeal.transform.localPosition = new Vector3(0, 0, 0);
            aubergine.GetComponent<Touchable>().OnTouchUpEvent += BubbleDealClickedFromAubergine;

            return deal;
        }

        public MarketDeal GetDeal()
        {
            return deal;
        }

        /// <summary>
        /// True when the counter of the cost model holds at least the cost; for example, a cost of
        /// 10 with 12 on the counter gives true. No deal gives false.
        /// </summary>
        private bool BubbleDealPossible()
        {
            if(deal == null)
                return false;

            return BkCounterMgr.Inst.GetCounter(deal.m_ModelNameCost).GetNb() >= deal.m_Cost;
        }

        /// <summary>
        /// Ignored during the clouds transition or while the basket is open or about to open.
        /// Otherwise the basket opens fully guided for subtraction with the deal, and the aubergine
        /// tap and the bubble are removed, so another SetDeal is needed to offer a deal again.
        /// </summary>
        private void BubbleDealClicked()
        {
            if(Transition.IsPlayingCloudsTransition() || BkBasket.Inst.IsOpenOrAskedToOpen())
                return;

            BkBasket.Inst.AskToOpen();
            aubergine.GetComponent<Touchable>().OnTouchUpEvent -= BubbleDealClickedFromAubergine;

            BkBasket.Inst.SetCurrentModel(deal.m_ModelNameCost);
            BkBasket.VisuMode visuMode = BasketProgression.ComputeBasketVisuMode();
            BkBasket.Inst.OpenForSubstraction(visuMode, BkBasket.GuideMode.FullyGuided, deal, BasketSoClosed);
            
            if(BubbleDeal)
                Destroy(BubbleDeal.gameObject);
        }

        /// <summary>
        /// The tap counts only if the deal is affordable, the bubble exists and is active in the
        /// hierarchy, and no animation plays.
        /// </summary>
        private void BubbleDealClickedFromAubergine(Touchable touchable)
        {
            if(BubbleDealPossible() && BubbleDeal && BubbleDeal.gameObject.activeInHierarchy && !animating)
            {
                BubbleDealClicked();
            }
        }

        /// <summary>
        /// Callback for the basket closing: it brings back the coin counter and, unless diamond
        /// progression is animating, the counter of the deal's cost model.
        /// </summary>
        private void BasketSoClosed()
        {
            if(!BkCounterMgr.Inst.IsCounterVisible(Model.Coin))
                BkCounterMgr.Inst.SetCounterVisible(Model.Coin, true);

            if(deal != null && !BkCounterMgr.Inst.IsCounterVisible(deal.m_ModelNameCost) && !DiamondProgressionManager.Inst.IsAnimating())
                BkCounterMgr.Inst.SetCounterVisible(deal.m_ModelNameCost, true);
        }

        /// <summary>
        /// Only records the request; Update applies it, or EnterStage when waitForEnterStage is
        /// true.
        /// </summary>
        public DiamondConstellation SetCurrentConstellation(DiamondConstellation constellation, bool waitForEnterStage = false)
        {
            this.waitForEnterStage = waitForEnterStage;
            this.constellation = constellation;
            return this.constellation;
        }

        public DiamondConstellation GetConstellation()
        {
            return constellation;
        }

        /// <summary>
        /// Returns the first constellation with exactly that many diamonds, or null.
        /// </summary>
        public DiamondConstellation GetConstellation(int diamondCount)
        {
            return constellations.Find(c => c.Diamonds.Count == diamondCount);
        }

        public MarketBubble BubbleDeal
        {
            get;
            private set;
        }

        public Vector3 AnimationCameraBubbleTargetPosition
        {
            get
            {
                return animationCameraBubbleTargetPosition;
            }
        }

        public override void EnterStage()
        {
            base.EnterStage();

            // Makes the next two UpdateCamera calls restore the camera position saved in
            // LeaveStage.
            setCamera = 2;
            if(constellation != constellationOld)
                UpdateConstellation();

            waitForEnterStage = false;
            
            // A positive saved x sets animating and plays the train sound and the GoToChest
            // trigger on the decor animator.
            if(cameraPositionOnLeavingStage.x > 0)
            {
                animating = true;

                SoundMgr.PlaySoundOnCam("Sound/CaveMoveTrain", 0.8f, false, 2.4f);
                transform.Find("DiamondDecor").GetComponent<Animator>().SetTrigger("GoToChest");
            }
            
            // All counters start hidden; AnimateDiamondCounter waits for the diamond counter to be
            // shown again.
            BkCounterMgr.Inst.HideAllCounters();

            bool gameFinished = DiamondProgressionManager.Inst.save.gameFinished;
            ShowEnd(gameFinished);
        }

        public override void LeaveStage(ScTreasure.StageChoice enteredStage)
        {
            // The saved position is restored by UpdateCamera, and size 5 is the unzoomed size that
            // ZoomInAnimation starts from.
            cameraPositionOnLeavingStage = Camera.main.transform.position;
            Camera.main.orthographicSize = 5;

            BkCounterMgr.Inst.SetCounterVisible(Model.Diamond, false);
        }

        public void ShowEnd(bool show)
        {
            // m_GOTheEnd must be assigned, since SetActive is called on it directly.
            m_GOTheEnd.SetActive(show);
        }
    }
}
