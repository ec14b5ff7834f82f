/*
 * Drives the early tutorial from ScTreasure's update calls, since it is not a MonoBehaviour, and
 * runs its coroutines on ScTreasure. ManualStart must run first: it wires the go-to-map button,
 * hides it by shrinking its scale to zero, and sets the started flag that gates most of
 * ManualUpdate. ManualUpdate pulses or reveals that button until it is clicked and counts each
 * arrival on the Map stage; UpdateMapAnimations turns the first three counts into scripted map
 * tours. During the first map visit at diamond level 0, LateUpdate steers the button and the
 * camera toward the diamond deal.
 */
using TalreLin.BigNumbers.Actions;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Map;
using TalreLin.BigNumbers.Core.Market;
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Core.Models.Diamonds;
using TalreLin.BigNumbers.Core.Parallax;
using TalreLin.BigNumbers.Core.UI;
using TalreLin.BigNumbers.Sound;
using System.Collections;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Progression {
	public class TutoGlobal {
		/// <summary>
		/// Each constructor call sets this, so it refers to the most recently built instance.
		/// </summary>
		public static TutoGlobal Inst;
		public TutoGlobal() {
			Inst = this;
		}

		#region Functions that called from ScTreasure ... ( it is not a monobehavior )
		public void ManualStart() {
			ButGoToMap but = Camera.main.transform.GetComponentInChildren<ButGoToMap>(true);
			// A click latches m_HasClickGoToMap and restores full scale, which ends the pulsing
			// and the forced reveal in ManualUpdate.
			but.m_TouchUp = delegate () {
				m_HasClickGoToMap = true;
				m_ButGoToMap.transform.localScale = Vector3.one;
			};
			m_ButGoToMap = but.gameObject;
			m_ButGoToMap.transform.localScale = Vector3.zero;
			ButGoToMap.SetVisible(m_HasClickGoToMap);
			if (m_HasClickGoToMap == true) {
				ButGoToMap.Inst.transform.localScale = Vector3.one;
			}

			m_Map = ScTreasure.Inst.GetStage<MapStage>();
			// Replaces the 1.8 default with the map's actual zoom factor at start.
			m_OriginalMapZoomFactor = m_Map.ZoomFactor;
			started = true;
		}

		public void ManualUpdate() {
			if (started) {
				mActionManager.Update();

				if (!m_HasClickGoToMap) {
					// From 6 apples the button pulses every frame; the stage check below runs
					// afterwards, so on stages other than Map and Apple its full scale wins.
					if (BkCounterMgr.Inst.GetNbItem(Model.Apple) >= 6) {
						AttractAttentionToGameObject(m_ButGoToMap);
					}
					ScTreasure.StageChoice currentStage = ScTreasure.Inst.GetCurrentStage();
					if (currentStage != ScTreasure.StageChoice.Map && currentStage != ScTreasure.StageChoice.Apple) {
						m_ButGoToMap.transform.localScale = Vector3.one;
					}
				}
				if (!m_HasWonOneCoin && BkCounterMgr.Inst.GetCounter(Model.Coin).GetNb() > 0) {
					m_HasWonOneCoin = true;
				}
			}

			// This runs even before ManualStart, so map visits are counted from the first frame,
			// and each change onto Map adds one.
			ScTreasure.StageChoice currentStage2 = ScTreasure.Inst.GetCurrentStage();
			if (m_StageOld != currentStage2) {
				if (currentStage2 == ScTreasure.StageChoice.Map) {
					m_MapVisitCounter++;
				}
				m_StageOld = currentStage2;
			}
			
			// While this gate is closed, a counter change waits; if several visits pass in the
			// meantime, only the case for the latest count runs.
			if (!ScTreasure.Inst.IsModeEditorOrVALROVIA() && ScTreasure.Inst.m_GameIsStarted == true && started == true && !DiamondProgressionManager.Inst.IsAnimating()) {
				UpdateMapAnimations();
			}
		}

		private void UpdateMapAnimations() {
			// Any running tour is stopped first, so two tours never overlap.
			if (m_MapVisitCounter != m_MapVisitCounterOld) {
				if (mapAnimation != null) {
					ScTreasure.Inst.StopCoroutine(mapAnimation);
					mapAnimation = null;
				}
				switch (m_MapVisitCounter) {
					case 1:
						mapAnimation = ScTreasure.Inst.StartCoroutine(FirstTimeInMapAnimation());
						break;
					case 2:
						mapAnimation = ScTreasure.Inst.StartCoroutine(SecondTimeInMapAnimation());
						break;
					case 3:
						mapAnimation = ScTreasure.Inst.StartCoroutine(ThirdTimeInMapAnimation());
						break;
					// Any other count, such as 4 or more, just turns map bubbles back on.
					default:
						ScTreasure.Inst.MapBubbleManager.BubblesEnabled = true;
						break;
				}
				m_MapVisitCounterOld = m_MapVisitCounter;
			}
		}

		public void LateUpdate() {
			ScTreasure scTreasure = ScTreasure.Inst;
			if (!scTreasure.IsModeEditorOrVALROVIA()) {
				if (m_MapVisitCounter == 1 && scTreasure.DiamondProgressionManager.Level == 0 && scTreasure.DiamondProgressionManager.Stage.GetConstellation().Achieved == 0) {
					DiamondStage diamondStage = scTreasure.GetStage<DiamondStage>();

					MarketDeal currentDeal = diamondStage.GetDeal();
					int appleCount = BkCounterMgr.Inst.GetCounter(Model.Apple).GetNb();
					int diamondCount = BkCounterMgr.Inst.GetCounter(Model.Diamond).GetNb();
					// The button is hidden when there is no deal, when any diamond is held, or
					// when the apples held already cover the cost.
					if (currentDeal == null || diamondCount != 0 || appleCount >= currentDeal.m_Cost) {
						ButGoToMap.SetVisible(false);
					}

					if (currentDeal != null && scTreasure.DiamondProgressionManager.GetState() == DiamondProgressionManager.State.WaitForDeal) {
						BkCounter counter = BkCounterMgr.Inst.GetCounter(currentDeal.m_ModelNameCost);
						// This check runs after the hide rule, so it wins: with a cost of 50, 30
						// held plus 10 unknown make 40, and the button shows again.
						if (counter.GetNb() + counter.GetTotalUnknown() < currentDeal.m_Cost) {
							ButGoToMap.SetVisible(true);
						}
					}

					// Starts at most one forced focus, and only while the camera sits left of the
					// bubble target.
					if (Camera.main.transform.localPosition.x < diamondStage.AnimationCameraBubbleTargetPosition.x && forceFocus == null) {
						forceFocus = scTreasure.StartCoroutine(ForceFocusOnDiamond());
					}

					// Horizontal parallax stays frozen every frame until the coroutine clears
					// forceFocus.
					if (forceFocus != null) {
						diamondStage.GetComponentInChildren<ParallaxBackground>().m_MoveOnX = false;
					}
				}
			}
		}

		private IEnumerator ForceFocusOnDiamond() {
			DiamondStage diamondStage = ScTreasure.Inst.GetStage<DiamondStage>();
			diamondStage.GetComponentInChildren<ParallaxBackground>().m_MoveOnX = false;
			yield return ScTreasure.Inst.StartCoroutine(diamondStage.FocusAnimation(4f));

			// Holds the focus until the stage stops animating and its constellation reports a
			// nonzero Achieved; clearing forceFocus then lets LateUpdate start another focus.
			yield return new WaitWhile(() => diamondStage.GetAnimating() || diamondStage.GetConstellation().Achieved == 0);
			diamondStage.GetComponentInChildren<ParallaxBackground>().m_MoveOnX = true;
			forceFocus = null;
			yield break;
		}

		private IEnumerator FirstTimeInMapAnimation() {
			ScTreasure.Inst.MapBubbleManager.BubblesEnabled = false;
			ScTreasure.Inst.MapBubbleManager.BubbleEnabledException = ScTreasure.StageChoice.Map;

			MapStage map = ScTreasure.Inst.GetStage<MapStage>();
			map.NavigationEnabled = false;

			// This condition is usually already met, since the visit counter rises when Map is
			// entered.
			yield return new WaitWhile(() => ScTreasure.Inst.GetCurrentStage() != ScTreasure.StageChoice.Map);

			yield return new WaitForSeconds(0.5f);
			SoundMgr.PlaySoundOnCam("Sound/MoveDecor#03", 0.1f, false, 0f);

			// The focus runs on its own, and the 2-second wait matches its duration before the
			// Diamond bubble is allowed.
			ScTreasure.Inst.StartCoroutine(map.Focus(ScTreasure.StageChoice.Diamond, 2f));
			yield return new WaitForSeconds(2f);

			ScTreasure.Inst.MapBubbleManager.BubbleEnabledException = ScTreasure.StageChoice.Diamond;
		}

		private IEnumerator SecondTimeInMapAnimation() {
			ScTreasure.Inst.MapBubbleManager.BubbleEnabledException = ScTreasure.StageChoice.Map;
			ScTreasure.Inst.MapBubbleManager.BubblesEnabled = false;

			MapStage map = ScTreasure.Inst.GetStage<MapStage>();
			map.NavigationEnabled = true;

			yield return new WaitWhile(() => ScTreasure.Inst.GetCurrentStage() != ScTreasure.StageChoice.Map);

			yield return new WaitForSeconds(0.5f);
			ScTreasure.Inst.StartCoroutine(map.Focus(ScTreasure.StageChoice.Apple, 2f));
			yield return new WaitForSeconds(2f);

			ScTreasure.Inst.MapBubbleManager.BubbleEnabledException = ScTreasure.StageChoice.Apple;
		}

		private IEnumerator ThirdTimeInMapAnimation() {
			ScTreasure.Inst.MapBubbleManager.BubblesEnabled = false;
			ScTreasure.Inst.MapBubbleManager.BubbleEnabledException = ScTreasure.StageChoice.Map;

			yield return new WaitWhile(() => ScTreasure.Inst.GetCurrentStage() != ScTreasure.StageChoice.Map);

			ScTreasure.Inst.GetStage<MapStage>().NavigationEnabled = true;
			ScTreasure.Inst.MapBubbleManager.BubblesEnabled = true;
			ScTreasure.Inst.MapBubbleManager.BubbleEnabledException = ScTreasure.StageChoice.Map;
		}
		#endregion

		public static void AttractAttentionToGameObject(GameObject _go) {
			// s swings between 0.8 and 1.2 three times a second; at t = 1/12 s the sine is 1,
			// which gives 1.2.
			float s = 0.8f + 0.2f * (1f + Mathf.Sin(Time.time * Mathf.PI * 6f));
			Vector3 new_scale = new Vector3(s, s, 1f);
			_go.transform.localScale = new_scale;
		}

		public void PostLoad() {
		}

		public float m_OriginalMapZoomFactor = 1.8f;

		readonly ActionManager mActionManager = new ActionManager();
		private GameObject m_ButGoToMap;
		public bool m_HasClickGoToMap = false;
		public bool m_HasWonOneCoin = false;
		/// <summary>
		/// Counts arrivals on the Map stage; m_MapVisitCounterOld holds the last value
		/// UpdateMapAnimations acted on.
		/// </summary>
		public int m_MapVisitCounter;
		public int m_MapVisitCounterOld;
		private ScTreasure.StageChoice m_StageOld;
		private MapStage m_Map;
		private bool started;
		private Coroutine mapAnimation;

		private Coroutine forceFocus;
	}
}
