/*
 * A touchable counter that shows how many items of one model the player holds, with a blinking
 * plus image while some amount is still unknown. The persisted Logic object stores the count and
 * the unknown amounts. The MonoBehaviour copies the count into its TextMesh on each change and
 * stamps the modification time. Tapping a counter that has unknowns opens the basket for a fully
 * guided addition of that model; otherwise the tap speaks the shown number. Once the game has
 * started, each frame of a visible counter updates the unknown blink and the bounce scale.
 */
namespace TalreLin.BigNumbers.Core.Basket
{
	using System;
	using UnityEngine;
	using TalreLin.BigNumbers.Core.Models;
	using TalreLin.BigNumbers.Actions;
	using TalreLin.BigNumbers.App;
	using TalreLin.BigNumbers.Utilities;
	using UnityEngine.Serialization;
	using Zenject;
	using TalreLin.BigNumbers.Core.Animation;
 	using TalreLin.BigNumbers.Core.Progression;

	public class BkCounter : Touchable
	{
		public ModelBase m_Model;
		public Logic m_Logic = new Logic();
		public bool m_IsVisible;
		
		[SerializeField]
		private TextMesh m_NumTextMesh = null;
		[SerializeField]
		private SpriteRenderer m_NumUnknowImg = null;
		[SerializeField]
		private GameObject m_IconDir;
		GameObject m_GOIcon;
		[SerializeField]
		private SpriteRenderer m_BackgroundON = null;
		[SerializeField]
		private SpriteRenderer m_BackgroundOFF = null;
		
		Color m_ColorOff = Color.white;

		/// <summary>
		/// Timestamps compared by HasBeenModifiedSinceCloseBasket. The blink and bounce windows
		/// start with their end in the past, so nothing is in progress before StartBlinking or
		/// StartBouncing.
		/// </summary>
		float m_LastClosingTime;
		float m_LastModificationTime;
		float m_BlinkStartTime = -2f;
		float m_BlinkEndTime = -1f;
		float m_BounceStartTime = -2f;
		float m_BounceEndTime = -1f;

		[SerializeField]
		Animator m_FeedbackAnimator;


		void Start()
		{
			// Before the first close, the closing time is below every Time.time, so any recorded
			// modification counts as after it.
			m_LastClosingTime = -1f;

			PostLoad();
		}

		// Update is called once per frame
		void Update()
		{
			// Wait for the game to initialize
			if (ScTreasure.Inst != null && !ScTreasure.Inst.m_GameIsStarted)
				return;

			if(m_IsVisible)
			{
				UpdateBlinkUnknown();
				UpdateBounce();
			}
		}

		public void PostLoad()
		{
			SetVisible(m_IsVisible);
			m_NumTextMesh.text = GetNb().ToString();
			m_NumUnknowImg.gameObject.SetActive(GetTotalUnknown() > 0);
		}

		/// <summary>
		/// Ignored while the basket is open or asked to open, or while the clouds transition plays.
		/// </summary>
		public override void OnTouchUp()
		{
			base.OnTouchUp();
			
			if(!BkBasket.Inst.IsOpenOrAskedToOpen() && !Transition.IsPlayingCloudsTransition())
			{
				if(GetTotalUnknown() > 0 )
				{
					BkBasket.Inst.AskToOpen();
					BkBasket.Inst.SetCurrentModel(m_Model.m_ModelName);
					
       				BkBasket.VisuMode VisuMode = BasketProgression.ComputeBasketVisuMode();
					BkBasket.Inst.OpenForAddition(VisuMode,BkBasket.GuideMode.FullyGuided,null);
				}
				else
				{
					// lastNbID is static, so while any counter's number is being spoken, taps on
					// every counter are ignored. The number is parsed back from the text, which
					// SetNb and AddNb set from GetNb.
					if (!ProfileContextManager.Instance.NumberSentenceToSpeechPlayer.IsPlayingSentence(lastNbID))
					{
						if(m_FeedbackAnimator != null)
							m_FeedbackAnimator.SetTrigger("DoFeedback");
						if(m_NumTextMesh != null)
							lastNbID = ProfileContextManager.Instance.NumberSentenceToSpeechPlayer.PlayNumber(int.Parse(m_NumTextMesh.text));
					}
				}
			}
		}
		static int lastNbID = -1;

		/// <summary>
		/// Reports and returns unchanged if the text mesh is missing. Otherwise it switches the
		/// renderers, the icon and the collider together, so a hidden counter cannot be touched.
		/// </summary>
		public void SetVisible(bool _b)
		{
			if(m_NumTextMesh == null)
			{
				Utilities.BugFix.Report("m_NumTextMesh is null. Counter model name: " + m_Model.m_ModelName);
				return;
			}
			m_IsVisible = _b;
			m_NumTextMesh.GetComponent<Renderer>().enabled = _b;
			m_NumUnknowImg.enabled = _b;
			m_BackgroundON.enabled = _b;
			m_BackgroundOFF.enabled = _b;
			if(m_GOIcon != null)
				m_GOIcon.SetActive(_b);
			this.GetComponent<Collider>().enabled = _b;
		}

		/// <summary>
		/// The plus image shows only when some unknown remains, the current stage allows it and the
		/// basket is closed.
		/// </summary>
		void UpdateBlinkUnknown()
		{
			bool showUnknown = m_Logic.GetTotalUnknown() > 0;
			if(ScTreasure.Inst != null && ScTreasure.Inst.m_CurrentStage)
				showUnknown &= ScTreasure.Inst.m_CurrentStage.ShowUnknownInCounter();

			if(BkBasket.Inst.m_IsOpen)
				showUnknown = false;
			m_NumUnknowImg.gameObject.SetActive(showUnknown);
			
			if(showUnknown)
			{
				float BlinkPercent = (Time.time - m_BlinkStartTime) / (m_BlinkEndTime - m_BlinkStartTime);
				// The scale oscillates between 0.675 and 0.925 (sin at -1 and 1), five periods
				// over the blink window. Progress is not clamped, so it keeps oscillating outside
				// the window.
				float lScaleValue = 0.125f*(2f + Mathf.Sin(BlinkPercent *(float)Math.PI * 10f)) + 0.55f;
				Vector3 lNewScale1 = new Vector3(lScaleValue, lScaleValue, 1.0f);
				m_NumUnknowImg.transform.localScale = lNewScale1;
				if(!BkBasket.Inst.m_WasOpenOnce)
				{
					// Until the basket was opened once, the parent scales opposite to the image:
					// an image scale of 0.675 gives (1.325 + 2) / 3 ≈ 1.108, and 0.925 gives
					// 1.025.
					Vector3 lNewScale2 = new Vector3( ((2f - lScaleValue) + 2.0f) / 3.0f, ((2f - lScaleValue) + 2.0f) / 3.0f, 1.0f);
	
					m_NumUnknowImg.transform.parent.localScale = lNewScale2;
				}
				
				// While the plus image shows, the collider moves 0.3 to the right and widens from
				// 1.4 to 1.8 so the image can be tapped too.
				BoxCollider lCollider = GetComponent<BoxCollider>();
				lCollider.center = new Vector3( 0.3f, 0.0f, 0.0f);
				lCollider.size = new Vector3( 1.8f * 1f, 1.2f * 1f, 1.0f);
			}
			else
			{
				m_NumUnknowImg.transform.localScale = Vector3.one;
				BoxCollider lCollider = GetComponent<BoxCollider>();
				lCollider.center = Vector3.zero;
				lCollider.size = new Vector3( 1.4f * 1f, 1.2f * 1f, 1.0f);
			}
			
			if(BkBasket.Inst.m_WasOpenOnce)
			{
				m_NumUnknowImg.transform.parent.localScale = Vector3.one;
			}
		}
		
		/// <summary>
		/// Bouncing starts only after the basket was opened once; the scale is 1 + 2p(1 - p),
		/// peaking at 1.5 at mid-window.
		/// </summary>
		void UpdateBounce()
		{
			if(!BkBasket.Inst.m_WasOpenOnce) 
      			return;
      		
			if(Time.time < m_BounceEndTime)
			{
				float lBouncePercent = (Time.time - m_BounceStartTime) / (m_BounceEndTime - m_BounceStartTime);
				lBouncePercent = Mathf.Clamp01(lBouncePercent);
				float lBounceValue = 1.0f + lBouncePercent * (1.0f - lBouncePercent) * 2;
				Vector3 lNewScale = new Vector3(lBounceValue,lBounceValue,1.0f);
				transform.localScale = lNewScale;
			}
			else
			{
				transform.localScale = new Vector3(1f,1f,1f);
			}
		}

		/// <summary>
		/// For the Apple model, the tutorial's open-counting-panel tap target is set to this
		/// counter when a TutoManager exists. The model's icon is created, placed at the origin
		/// under m_IconDir and scaled to 1.1 times its size.
		/// </summary>
		public void SetModel(ModelBase _Model)
		{
			if (_Model.m_ModelName == Model.Apple && TutoManager.Instance != null)
            {
                TutoManager.Instance.m_TutoClicPosition_OpenCountingPanel.SetTarget(this.transform);
			}
			m_Model = _Model;
			m_NumTextMesh.color = m_Model.GetColor();
			m_NumUnknowImg.sprite = m_Model.GetSpritePlus();
			m_GOIcon = m_Model.CreateIcon(0);
			Vector3 offset = new Vector3(0f, 0f, 0f);
			m_GOIcon.transform.parent = m_IconDir.transform;
			m_GOIcon.transform.localPosition = offset;
			m_GOIcon.transform.localScale = m_GOIcon.transform.localScale * 1.1f;
		}

		public int GetNb()
		{
			return m_Logic.GetNb();
		}

		public void SetNb(int Nb)
		{
			m_Logic.SetNb(Nb);
			m_NumTextMesh.text = GetNb().ToString();
			m_LastModificationTime = Time.time;
		}

		public void AddNb(int Nb)
		{
			m_Logic.AddNb(Nb);
			m_NumTextMesh.text = GetNb().ToString();
			m_LastModificationTime = Time.time;
		}

		public int GetTotalUnknown()
		{
			return m_Logic.GetTotalUnknown();
		}
		public int GetNbUnknownInColumn(int i)
		{
			return m_Logic.GetNbUnknownInColumn(i);
		}
		public int[] GetNbUnknownPerColumn()
		{
			return m_Logic.GetNbUnknownPerColumn();
		}

		public void ClearNbUnknown()
		{
			m_Logic.ClearNbUnknown();
			m_LastModificationTime = Time.time;
		}

		public void AddNbUnknown(int Nb, int _Column)
		{
			m_Logic.AddNbUnknown(Nb, _Column);
			m_LastModificationTime = Time.time;
		}

		public void BasketIsClosing()
		{
			m_LastClosingTime = Time.time;
		}

		public bool HasBeenModifiedSinceCloseBasket()
		{
			return m_LastModificationTime > m_LastClosingTime;
		}

		public void SetSelectedCounter(bool _On, Color _Col)
		{
			if (_On)
			{
				m_BackgroundON.gameObject.SetActive(true);
				m_BackgroundOFF.gameObject.SetActive(false);
			}
			else
			{
				m_BackgroundON.gameObject.SetActive(false);
				m_BackgroundOFF.gameObject.SetActive(true);
			}
		}

		public void StartBlinking(float _HowLong)
		{
			m_BlinkStartTime = Time.time;
			m_BlinkEndTime = Time.time + _HowLong;
		}

		public void StartBouncing(float _HowLong)
		{
			m_BounceStartTime = Time.time;
			m_BounceEndTime = Time.time + _HowLong;
		}

		public bool IsBouncing()
		{
			return Time.time < m_BounceEndTime;
		}

		public bool IsBlinking()
		{
			return Time.time < m_BlinkEndTime;
		}

		/// <summary>
		/// Builds one series per item, each waiting a random 0 to 0.2 s before
		/// ActionComeFromCounter. The series run in parallel, so the items leave staggered; an Nb
		/// of 0 or less gives an empty group.
		/// </summary>
		public ActionBase CreateActionPay(int Nb, GameObject GO)
		{
			ActionParallel lActionGroup = new ActionParallel();
			for (int i = 0; i < Nb; i++)
			{
				ActionSerie lActionGroupInSerie = new ActionSerie();
				lActionGroupInSerie.AddAction(new ActionWait(UnityEngine.Random.Range(0.0f, 0.2f)));
				ActionComeFromCounter actionComeFrom = new ActionComeFromCounter(GO, m_Model.m_ModelName);
				lActionGroupInSerie.AddAction(actionComeFrom);
				lActionGroup.AddAction(lActionGroupInSerie);
			}

			return lActionGroup;
		}

		public void SetBackgroundColor(Color color)
		{
			m_BackgroundON.color = color;
			m_BackgroundOFF.color = color;
		}

		public void SetTextColor(Color color)
		{
			m_NumTextMesh.color = color;
		}

		/// <summary>
		/// Persisted counter state; Validate keeps the count at 0 or above after every set or add.
		/// </summary>
		[Serializable]
		public class Logic : PersistantData_Base
		{
			public int m_Nb = 0;
			public int m_TotalUnknown = 0;
			/// <summary>
			/// Fixed at 10 entries, so per-column calls accept column indices 0 to 9 only.
			/// </summary>
			public int[] m_ANbUnknownPerColumn = new int[10];

			public void Validate()
			{
				m_Nb = m_Nb < 0 ? 0 : m_Nb;
			}

			public int GetNb()
			{
				return m_Nb;
			}

			public void SetNb(int Nb)
			{
				m_Nb = Nb;
				Validate();
			}

			public void AddNb(int Nb)
			{
				m_Nb += Nb;
				Validate();
			}

			public int GetTotalUnknown()
			{
				return m_TotalUnknown;
			}
			public int GetNbUnknownInColumn(int i)
			{
				return m_ANbUnknownPerColumn[i];
			}
			public int[] GetNbUnknownPerColumn()
			{
				return m_ANbUnknownPerColumn;
			}
			public void ClearNbUnknown()
			{
				m_TotalUnknown = 0;
				for (int i = 0; i < m_ANbUnknownPerColumn.Length; i++)
				{
					m_ANbUnknownPerColumn[i] = 0;
				}
			}

			/// <summary>
			/// The total grows by Nb weighted by BkMathFunc.GetValueOfColumn for the column, while
			/// the per-column array keeps the raw Nb.
			/// </summary>
			public void AddNbUnknown(int Nb, int _Column)
			{
				m_TotalUnknown += Nb * BkMathFunc.GetValueOfColumn(_Column);
				m_ANbUnknownPerColumn[_Column] += Nb;
			}
		}
	}
}
