/*
 * An apple item goes through Growing, then OnTree, then Falling or GoToPacker, then GoToBasket.
 * LogicUpdate adds logic time to the growing timer and switches the apple to OnTree once the timer
 * passes m_AppleGrowingDelay. ManualUpdate then handles the per-frame visuals: growth scaling, the
 * bounce against the parallax ground height, the ground shadow, easing the tilt while in the
 * basket, and random shaking on the tree. Touching an apple on the tree detaches it, sending it to
 * the packer if the packer is open and throwing it otherwise. Touching a fallen apple sends it to
 * the basket. Only apples on the tree can be collected.
 */
using UnityEngine;
using System;
using TalreLin.BigNumbers.Core.Parallax;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Stages;
using TalreLin.BigNumbers.Sound;

namespace TalreLin.BigNumbers.Core.Models.Apples
{
	public class AppleItem : ItemBase {

		/// <summary>
		/// Growing time in seconds before the apple ripens onto the tree.
		/// </summary>
		public float m_AppleGrowingDelay = 120.0f;
		public enum State {Growing, OnTree, Falling, GoToPacker, GoToBasket, None}
		/// <summary>
		/// Local z of the sprite; Start replaces it with a random value between -0.1 and -0.05.
		/// </summary>
		float m_PosDecalZ = -0.1f;

		public State       m_State;
		public State       m_StatePrec;
		public TimeSpan    m_StateLength;

		public GameObject       m_Sprite;
		readonly float          m_MaxTiltDegree = 40;
		readonly float          m_TouchDown_VMax = 10;
		readonly float          m_FactAlphaFromHeightShadow = 1;
		float                   m_Tilt;
		float                   m_TiltTarget;

		float                   m_ShakeStartTime;

		bool                    m_SonAppleBirthDone;
		bool m_ShowGrowing;
		public SpriteRenderer	m_SpriteApple;
		public SpriteRenderer	m_SpriteAppleShadow;
		public SpriteRenderer	m_SpriteAppleGrowing;
		public SpriteRenderer	m_SpriteGroundShadow;
		ParallaxMgr             m_ParallaxMgr;


		public override Model GetModelName ()
		{
			return Model.Apple;
		}

		public override void LogicUpdate (TimeSpan _TS)
		{
			// Cleared on each logic tick and set to Growing only on the tick where the apple
			// ripens. ManualUpdate overwrites it with the current state at its end.
			m_StatePrec = State.None;
			if (m_State == State.Growing) {
				m_StateLength += _TS;
				// The comparison is strict. With the 120 s delay and 1 s ticks, the switch happens
				// on the 121st tick.
				if (m_StateLength.TotalSeconds > m_AppleGrowingDelay) {
					m_StatePrec = State.Growing;
					m_State = State.OnTree;
				}
			}
		}

		public override bool CanBeCollected()
		{
			return m_State == State.OnTree;
		}

		void Start () {
			m_PosDecalZ = UnityEngine.Random.Range (-0.05f, -0.1f);

			if (m_State == State.Growing) {
				StartStateGrowing ();
			}
			else if (m_State == State.OnTree) {
				StartStateOnTree ();
			}

			// Items in the basket always show the full apple and its shadow, never the growing
			// sprite.
			if (m_SpriteAppleGrowing != null && m_IsInBasket) {
				m_SpriteAppleGrowing.gameObject.SetActive (false);
				m_SpriteAppleShadow.gameObject.SetActive (true);
				m_SpriteApple.gameObject.SetActive (true);
			}

			m_Rigidbody = GetComponent<Rigidbody> ();

			// The parallax manager supplies the ground height used below. Only apples outside the
			// basket need it, so it is logged when it is missing for one of them.
			m_ParallaxMgr = ParallaxMgr.FindParallaxMgr (gameObject);
			// pour debug le problème de pomme impossible a récupérer
			if (m_ParallaxMgr == null && !m_IsInBasket) {
				Debug.Log ("Couille dans le potage: un item du basket n'est pas IsInBasket");
			}
		}

		public override void ManualUpdate () {
			// m_ShowGrowing stays true from StartStateGrowing until StartStateOnTree clears it.
			// This switches the visuals once, on the first frame after LogicUpdate ripens the
			// apple.
			if (m_ShowGrowing && m_State == State.OnTree) {
				StartStateOnTree ();
			}
			if (m_SpriteApple) {
    			if (m_IsInBasket) {
    				if (m_SpriteGroundShadow != null) {
    					m_SpriteGroundShadow.color = new Color (1, 1, 1, 0);
    				}
					// Halves the remaining gap on each frame: from 0 toward 20 the tilt goes 10,
					// 15, 17.5, and so on, and it snaps to the target once within 0.01.
					if (!m_IsInHand && m_Tilt != m_TiltTarget) {
						SmallTilt (m_Tilt * 0.5f + m_TiltTarget * 0.5f);
						if (Mathf.Abs (m_Tilt - m_TiltTarget) < 0.01f) {
							m_Tilt = m_TiltTarget;
						}
					}
    			}
    			else {
					Vector3 posApple = transform.position;

					// position adaptation parallax 3D
					float yGround = m_ParallaxMgr.GetYGround (posApple.z);
					if ( posApple.z < -2.5f ) {
						posApple.z = -2.5f;
					}

    				if (m_State == State.Growing) {
						// ===================================== Growing state ================
						// UI Apple growing
    					float factStateLength = Mathf.Clamp01 ((float)m_StateLength.TotalSeconds / m_AppleGrowingDelay);
						// With the 120 s delay, the growing sprites appear after 12 s.
						if (factStateLength > 0.1f) {
							m_SpriteAppleGrowing.gameObject.SetActive (true);
							m_SpriteAppleShadow.gameObject.SetActive (true); 
						}
    					float u = factStateLength * 0.6f + 0.2f;

    					m_Sprite.transform.localScale = new Vector3 (u, u, 1);
    					m_Sprite.transform.localPosition = new Vector3 (0, 0.55f - u, m_PosDecalZ);
    					m_SpriteGroundShadow.transform.localScale = new Vector3 (0.7f * u, 0.1f * u, 1);
						
						// The birth sound is due 0.6 s before ripening and is armed once per
						// growth. It is skipped, but still marked done, when the basket is open.
						if (m_StateLength.TotalSeconds >= m_AppleGrowingDelay - 0.6f && !m_SonAppleBirthDone) {
							m_SonAppleBirthDone = true;
							if (! BkBasket.Inst.m_IsOpen) {
								SoundMgr.PlaySoundOnCam ("Sound/AppleBirth", 0.4f);
							}
						}
    				} 
    				else if (m_State == State.Falling && posApple.y < yGround + 0.35f) {
    					Vector3 dirApple = m_Rigidbody.velocity;

    					// Reflects downward speed at a third and damps x. For example, (3, -9, 0)
    					// becomes (0.99, 2.97, 0), whose magnitude of about 3.13 gives a sound
    					// volume of about 0.31. An upward velocity is kept as it is.
    					if (dirApple.y < 0) {
    						dirApple.y = -dirApple.y * 0.33f;
    						dirApple.x = dirApple.x * 0.33f;
    						dirApple.z = 0;
    						if (dirApple.magnitude > 1) {
								SoundMgr.PlaySoundOnCam ("Sound/AppleBounce", 0.1f * dirApple.magnitude); // modification pour que les pommes font bruit plus doux car cela augmenter le son trop fort
    						}
    					}
						
    					m_Rigidbody.velocity = dirApple;
						
    					Vector3 posAppleCorr = posApple;
    					posAppleCorr.y = yGround + 0.35f;
						
    					transform.position = posAppleCorr;
    				}
				}

				// Update shadow
    			if (!m_IsInBasket && m_SpriteGroundShadow) {
    				Vector3 posApple = transform.position;
    				float yGround = m_ParallaxMgr.GetYGround (posApple.z);

    				// Height above the ground, clamped to 0–1. The shadow alpha falls from 0.5 on
    				// the ground to 0 at one unit up; at 0.4 units it is 0.3.
    				float altitude = (posApple.y - yGround) / m_FactAlphaFromHeightShadow;
    				altitude = Mathf.Clamp01 (altitude);

    				m_SpriteGroundShadow.color = new Color (0, 0, 0, (1-altitude) * 0.5f);

    				// Places the shadow on the ground, shifted by the sprite's tilt, and slightly
    				// behind the apple in z.
    				posApple.y = yGround - Mathf.Sin (Mathf.Abs(m_Tilt) * Mathf.Deg2Rad) * 0.1f;
    				posApple.x -= Mathf.Sin (m_Tilt * Mathf.Deg2Rad) * 0.2f;
    				posApple.z += 0.02f;

    				m_SpriteGroundShadow.transform.position = posApple;
    			}
			}
			
			if (!m_IsInBasket && m_State == State.OnTree) {
				if (UnityEngine.Time.time < m_ShakeStartTime + 1) {
					FX_Shake (UnityEngine.Time.time - m_ShakeStartTime);
				}
				else if (UnityEngine.Random.Range (0, 1000) < 3) {
					m_ShakeStartTime = UnityEngine.Time.time;
				}
			}
			
    		m_StatePrec = m_State;
		}

		void ChangeStateGrowingOnTree_LL (bool _b) {
			// True means ripe on the tree: the colliders are enabled so the apple can be touched.
			// False hides the apple sprites and turns off its colliders while it grows.
			m_ShowGrowing = !_b;
			foreach (Collider c in GetComponents<Collider> ()) {
				c.enabled = _b;
			}

			if (m_SpriteAppleGrowing != null) {
				m_SpriteAppleGrowing.gameObject.SetActive (false);
				m_SpriteAppleShadow.gameObject.SetActive (_b);
				m_SpriteApple.gameObject.SetActive (_b);
			}
		}

		public void StartState (State state) {
			m_State = state;
			if (state == State.Growing) {
				StartStateGrowing ();
			}
			if (state == State.OnTree) {
				StartStateOnTree ();
			}
		}

		public void StartStateGrowing ()
		{
			ChangeStateGrowingOnTree_LL (false);
			m_SonAppleBirthDone = false; // on reinition le son pour le jeu actuel

		}

		public void StartStateOnTree ()
		{
 			if (m_Sprite != null) {
 				m_Sprite.transform.localScale = Vector3.one;
				m_Sprite.transform.localPosition = new Vector3 (0, -0.443f, m_PosDecalZ);
 			}
			if (m_SpriteGroundShadow != null) {
				m_SpriteGroundShadow.transform.localScale = new Vector3 (0.7f, 0.1f, 1);
			}
			ChangeStateGrowingOnTree_LL (true);
		}

		public override void OnTouchDown () {
			base.OnTouchDown ();

			if (m_State == State.OnTree) {
                // The integer range excludes 6, so one of five detach sounds is picked.
                int numRandomSound = UnityEngine.Random.Range(1, 6);
                SoundMgr.PlaySoundOnCam ("Sound/AppleDetach#0" + numRandomSound.ToString(), 0.4f);
			}

			// An apple already flying to the packer ignores the touch after the detach sound.
			if (m_State == State.GoToPacker) {
				return;
			}
				
			if (!m_IsInBasket) {

				// Tells the tree that the apple is leaving before the apple is detached from it.
				if (m_ParentGenerator != null) {
					m_ParentGenerator.ItemIsLeaving (this);
					m_ParentGenerator = null;
				}

    			if (m_State == State.OnTree) {
    				m_State = State.Falling;

					TutoManager.Instance.m_TutoClicPosition_AppleOnTree.SetUnderstood (true);
					TutoManager.Instance.m_TutoClicPosition_AppleOnFloor.SetTarget (transform);

					// An open packer takes priority over falling; the apple's scale is reset
					// before it flies.
					if (AppleStage.Inst.appleToolManager.PackerIsOpen ()) {
						m_State = State.GoToPacker;
					}
					m_Sprite.transform.localScale = Vector3.one;

					if (m_State == State.GoToPacker) {
						AppleStage.Inst.appleToolManager.m_Packer.CreateActionGoToPacker (this);
					}
					else {
	    				// The throw velocity lies between (-2.5, 5) and (2.5, 10).
	    				ThrowIt (new Vector2 (-m_TouchDown_VMax * 0.25f, m_TouchDown_VMax * 0.5f), new Vector2 (m_TouchDown_VMax * 0.25f, m_TouchDown_VMax));
					}
    			}
				else if (m_State == State.Falling) {
					TutoManager.Instance.m_TutoClicPosition_AppleOnFloor.SetUnderstood (true);
					SendToBasket ();
				}
			}
		}

		public override void SendToBasket ()
		{
			// The state is set before the base call, so the apple is already GoToBasket, with
			// physics off, while the base sends it.
			m_State = State.GoToBasket;
			ActivatePhysic (false);
			base.SendToBasket ();
		}

		public override void SetIsInBasket (bool _b) {
			base.SetIsInBasket (_b);
			if (_b) {
				if (m_SpriteAppleGrowing != null) {
					m_SpriteAppleGrowing.gameObject.SetActive (false);
					m_SpriteAppleShadow.gameObject.SetActive (true);
					m_SpriteApple.gameObject.SetActive (true);
				}
			}
		}

		public override void ThrowIt (Vector2 _DirMin, Vector2 _DirMax)
		{
			// Also used by the packer's bundle throw, which therefore sets the new apple to
			// Falling with a random tilt.
			m_State = State.Falling;
			base.ThrowIt (_DirMin, _DirMax);
			SmallTilt (UnityEngine.Random.Range (-m_MaxTiltDegree, m_MaxTiltDegree));
		}

		public void SmallTilt (float _AngleDegree)
		{
			if (m_Sprite != null) {
				// The tilt is clamped to plus or minus 40 degrees and stored, so the basket easing
				// can continue from it.
				m_Tilt = Mathf.Clamp (_AngleDegree, -m_MaxTiltDegree, m_MaxTiltDegree);
				Vector3 v = new Vector3 (0, 0, m_Tilt);
				m_Sprite.transform.eulerAngles = v;
			}
		}

		public override void FX_BasketMove (float Dx)
		{
			// Basket movement becomes a target tilt of 40 degrees per unit of Dx: 0.5 gives 20
			// degrees, and 1 or more is clamped to 40.
			m_TiltTarget = Mathf.Clamp (Dx * 40.0f, -m_MaxTiltDegree, m_MaxTiltDegree);
		}
	}
}
