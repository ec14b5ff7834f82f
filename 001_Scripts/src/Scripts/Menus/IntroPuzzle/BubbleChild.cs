namespace TalreLin.BigNumbers.Menus.IntroPuzzle
{
	using System;
	using UnityEngine;
	using System.Collections.Generic;
	using TalreLin.BigNumbers.App;
	using TalreLin.BigNumbers.Maths;
	using TalreLin.BigNumbers.Actions;
	using TalreLin.BigNumbers.Utilities;
	using TalreLin.BigNumbers.Sound;
	using TalreLin.BigNumbers.Menus.AgeGate.Scripts;
	using TalreLin.BigNumbers.Menus.Loading;
	
	/// <summary>
	/// Bubble child.
	/// </summary>
	public class BubbleChild : MonoBehaviour
	{

		/// <summary>
		/// Clicked loads this scene only when Application.CanStreamedLevelBeLoaded accepts the
		/// name. An empty or unknown name just skips the load.
		/// </summary>
		public string m_SceneToLoad = "";
		private readonly ActionManager mActManager = new ActionManager();
		
		/// <summary>
		/// The m touchable.
		/// </summary>
		[SerializeField]
		private Touchable m_Tch = null;
		
		/// <summary>
		/// The m link prefab.
		/// </summary>
		[SerializeField]
		private GameObject m_LinkPrefab = null;
		
		/// <summary>
		/// The link.
		/// </summary>
		private GameObject m_Link = null;
		
		/// <summary>
		/// The menu bubble.
		/// </summary>
		public MenuBubble m_MB = null;
		
		/// <summary>
		/// The m bubble root.
		/// </summary>
		public BubbleChild m_BubbleRoot = null;

		/// <summary>
		/// The m L bubble child.
		/// </summary>
		public List<BubbleChild> m_LBubbleChild;
		
		/// <summary>
		/// The m cache.
		/// </summary>
		[SerializeField]
		private GameObject m_Cache = null;
		
		/// <summary>
		/// The m Win to Open.
		/// </summary>
		[SerializeField]
		private GameObject m_WinToOpen1 = null;

		/// <summary>
		/// The m Win to Open.
		/// </summary>
		[SerializeField]
		private GameObject m_WinToOpen2 = null;
		
		/// <summary>
		/// The m hide when open.
		/// </summary>
		[SerializeField]
		private GameObject m_HideWhenOpen = null;
		
		/// <summary>
		/// The m game object to hide.
		/// </summary>
		[SerializeField]
		private GameObject m_GameObjectToHide = null;
		
		/// <summary>
		/// The m decal drag.
		/// </summary>
		private Vector3 m_DecalDrag = Vector3.zero;
		
		/// <summary>
		/// The m start position.
		/// </summary>
		private Vector3 m_StartPos = Vector3.zero;
		
		/// <summary>
		/// The m start local position.
		/// </summary>
		private Vector3 m_StartLocalPos = Vector3.zero;
		
		/// <summary>
		/// The m start position Z.
		/// </summary>
		private float m_StartPosZ = 0.0f;
		
		/// <summary>
		/// The m start scale.
		/// </summary>
		private Vector3 m_StartScl = Vector3.zero;
		
		/// <summary>
		/// The m movement drag.
		/// </summary>
		private Vector3 m_MovementDrag = Vector3.zero;
		
		/// <summary>
		/// The m dragged.
		/// </summary>
		private bool m_Dragged = false;
		
		/// <summary>
		/// The m is active.
		/// </summary>
		private bool m_IsActive = true;

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="TalreLin.BigNumbers.Menus.IntroPuzzle.BubbleChild"/> use age gate.
		/// </summary>
		/// <value><c>true</c> if use age gate; otherwise, <c>false</c>.</value>
		public bool UseAgeGate = false;

		private bool m_MovementDetected = false;
		
		/// <summary>
		/// Active the specified _value.
		/// </summary>
		/// <param name="_value">If set to <c>true</c> _value.</param>
		public void Active(bool _value)
		{
			m_IsActive = _value;
			// The cache covers the bubble exactly while it is inactive.
			m_Cache.SetActive(!_value);
		}
		
		/// <summary>
		/// Start this instance.
		/// </summary>
		void Start()
		{
			mActManager.Start();

			m_Tch.m_TouchUp += new Action(DragUp);
			m_Tch.m_TouchDown +=  new Action(TouchDown);

			// With the age gate on, ClickedUp is not subscribed. DragUp opens the popup instead
			// and passes Clicked as its callback.
			if (UseAgeGate == false)
			{
				m_Tch.m_ClickedUp += new Action(Clicked);
			}
		}

		/// <summary>
		/// Init this instance.
		/// </summary>
		public void Init()
		{
			// Must run before the first touch. Until then m_StartScl is zero, so TouchDown would
			// shrink the bubble to nothing, and the return animations would head to zero.
			m_StartPos = transform.position;
			m_StartPosZ = m_StartPos.z;
			m_StartLocalPos = transform.localPosition;
			m_StartScl = transform.localScale;	
		}
		
		/// <summary>
		/// Update this instance.
		/// </summary>
		void Update()
		{
			mActManager.Update();

			// m_GameObjectToHide is shown exactly when m_HideWhenOpen is not active in the
			// hierarchy. Only m_HideWhenOpen is null-checked, so the other field must be set
			// whenever it is.
			if (m_HideWhenOpen)
			{
				if (m_HideWhenOpen.activeInHierarchy)
				{
					m_GameObjectToHide.SetActive(false);	
				}
				else
				{
					m_GameObjectToHide.SetActive(true);	
				}
			}
		}

		/// <summary>
		/// Computes the link.
		/// </summary>
		private void ComputeLink()
		{
			if (m_BubbleRoot != null)
			{
				m_Link = Instantiate(m_LinkPrefab) as GameObject;
				m_Link.transform.parent = transform;
				m_Link.transform.localPosition = Vector3.zero;
				m_Link.transform.localScale = Vector3.one;
			}
		}

		/// <summary>
		/// Updates the link.
		/// </summary>
		private void UpdateLink()
		{
			if (m_BubbleRoot != null)
			{
				Vector3 v1 = m_BubbleRoot.transform.position;
				Vector3 v2 = transform.position;
				float dist = Vector3.Distance(v1, v2);
				// Link length is the distance times 1.5, divided by this bubble's own lossy x
				// scale so that parent scaling cancels out. For example, dist 2 at lossy 0.5 gives
				// 6. Scales below 0.1 are clamped to 0.1.
				m_Link.transform.localScale = new Vector3(dist * 1.5f * (1.0f / Mathf.Max(0.1f, transform.lossyScale.x)), 0.5f, 1.0f);

				Vector3 vMid = (v1 + v2) / 2.0f;
				// Places the link one unit behind the bubble's starting z, at the midpoint between
				// the two bubbles.
				vMid.z = m_StartPosZ + 1.0f;
				m_Link.transform.position = vMid;

				// The angle points from this bubble toward the root, so the link lies along the
				// line between them.
				float angle = Mathf.Atan2(v1.y - v2.y, v1.x - v2.x);
				m_Link.transform.rotation = Quaternion.Euler(new Vector3(0, 0, Mathf.Rad2Deg * angle));
			}
		}

		/// <summary>
		/// Computes the decal drag.
		/// </summary>
		private void ComputeDecalDrag()
		{
			Vector3 vTchPos = m_Tch.GetMyTouchPosition();
			vTchPos = Camera.main.ScreenToWorldPoint(vTchPos);
			// Forces the touch point onto the bubble's plane, so the grab offset holds only x and
			// y.
			vTchPos.z = transform.position.z;

			// Keeps the grabbed point under the finger instead of snapping the centre to the
			// touch.
			m_DecalDrag = transform.position - vTchPos;
		}
		
		/// <summary>
		/// Drag this instance.
		/// </summary>
		private void Drag()
		{
			m_Dragged = true;

			Vector3 vTchPos = m_Tch.GetMyTouchPosition();
			vTchPos = Camera.main.ScreenToWorldPoint(vTchPos);
			vTchPos.z = transform.position.z;
			
			transform.position = vTchPos + m_DecalDrag;

			// Measured from the touch-down world point that TouchDown stores in m_StartPos. More
			// than 0.5 world units counts as a drag, which suppresses the click on release.
			m_MovementDrag = Camera.main.ScreenToWorldPoint(m_Tch.GetMyTouchPosition()) - m_StartPos;

			if (m_MovementDrag.magnitude > 0.5f)
			{
				m_MovementDetected = true;
			}
		}
		
		/// <summary>
		/// Drags up.
		/// </summary>
		private void DragUp()
		{
			// The spring back is queued only after a drag. The scale bounce is queued on every
			// release.
			if (m_Dragged == true)
			{
				m_Dragged = false;
				
				mActManager.Add(ComputeActBack());
			}

			mActManager.Add(ComputeClickUp());
			
			if (m_IsActive == true)
			{
				SoundMgr.PlaySoundOnCam("Sound/INTRO_Clic_open", 1.0f, false, 0.0f);
			}
			else 
			{
				SoundMgr.PlaySoundOnCam("Sound/INTRO_Clic_negative", 1.0f, false, 0.0f);
			}

			// The flag is reset here, and a dragged release returns without clicking. The click
			// sound above has already played.
			if (m_MovementDetected == true)
			{
				m_MovementDetected = false;

				return;
			}

			if (UseAgeGate)
			{
				if (m_IsActive == true)
				{
					// The popup opens only for an active bubble. Clicked runs later through the
					// popup callback.
					FindObjectOfType<AgeGatePopUp>().Open(Clicked, "ParentsCorner");
				}
			}
			else 
			{
				Clicked();
			}
		}
		
		/// <summary>
		/// Touchs down.
		/// </summary>
		private void TouchDown()
		{
			// Cancels any running return or bounce, so a new press starts from the current pose
			// before shrinking to 75%.
			mActManager.Clear();
			transform.localScale = m_StartScl * 0.75f;

			// Overwrites the world position stored by Init. From here on it holds the touch origin
			// that Drag measures against.
			m_StartPos = Camera.main.ScreenToWorldPoint(m_Tch.GetMyTouchPosition());
		}
		
		/// <summary>
		/// Clicked.
		/// </summary>
		private void Clicked()
		{
			if (m_IsActive == false)
			{
				return;
			}

			if (Application.CanStreamedLevelBeLoaded(m_SceneToLoad))
			{
				ScLoading.LoadLevel(m_SceneToLoad);
			}

			// The scene load and the window opening are independent, and both can happen on one
			// click.
			if (m_WinToOpen1 != null)
			{
				m_WinToOpen1.SetActive(true);

				// Analytics reports only one page: the second window when it is set, otherwise the
				// first.
				if (m_WinToOpen2 == null)
				{
					ProfileContextManager.Instance.m_AnalyticsMgr.EnterMenuPage(m_WinToOpen1.name, false);
				}
			}
			
			if (m_WinToOpen2 != null)
			{
				m_WinToOpen2.SetActive(true);
				ProfileContextManager.Instance.m_AnalyticsMgr.EnterMenuPage(m_WinToOpen2.name, false);
			}
		}
		
		/// <summary>
		/// Computes the act back.
		/// </summary>
		/// <returns>The act back.</returns>
		private ActionBase ComputeActBack()
		{
			ActionSerie ASerie = new ActionSerie();
			
			float dur = 1.0f;
			// dur = 1.25 / (max(0.1, dist) * 0.5), so shorter distances spring back more slowly.
			// For example, dist 2 gives 1.25 s, dist 0.5 gives 5 s, and any dist at or below 0.1
			// gives 25 s.
			dur /= Mathf.Max(0.1f, Vector3.Distance(transform.localPosition, m_StartLocalPos)) * 0.5f; 
			dur *= 1.25f; // Diff smallest rod MAGIC NUMBER
			
			ActionInterpolateVec ActIntV = new ActionInterpolateVec(InterpolateFct.Equations.ElasticEaseOut,
			                                                       transform.localPosition, m_StartLocalPos, dur);
			ActIntV.m_UpdateValue += delegate 
			{
				Vector3 v = ActIntV.GetValue();
				// z stays at the start depth, so only x and y spring back.
				v.z = m_StartLocalPos.z;
				transform.localPosition = v;
			};

			ASerie.AddAction(ActIntV);

			return ASerie;
		}

		/// <summary>
		/// Computes the click up.
		/// </summary>
		/// <returns>The click up.</returns>
		private ActionBase ComputeClickUp()
		{
			ActionSerie ASerie = new ActionSerie();

			ActionInterpolateVec ActIntScl = new ActionInterpolateVec(InterpolateFct.Equations.BounceEaseOut,
			                                                          transform.localScale, m_StartScl, 0.5f);
			ActIntScl.m_UpdateValue += delegate 
			{
				Vector3 v = ActIntScl.GetValue();
				// z scale is held at 1 rather than interpolated.
				v.z = 1.0f;
				transform.localScale = v;
			};
			
			
			ASerie.AddAction(ActIntScl);
			return ASerie;
		}
	}
}
