/*
 * Places a number-drawing area over one chest tray or transformer, sets the digit and value to
 * trace, and steps a small state machine each frame. Create must run first so that the area
 * exists. A start method then positions and scales the area and sets the state to Starting. Update
 * calls the area's ManualUpdate, starts its tutor once the delay has passed and marks the state
 * Complete when the area reports completion. Because StartDrawArea ends by setting Starting and
 * resetting the start time, the delayed variants only change how long the wait before the tutor
 * lasts.
 */
using TalreLin.BigNumbers.Sound;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Basket
{
	public class BkDrawLetter
	{
		public enum State
		{
			NotVisible,
			PreTutor,
			PreStarting,
			Starting,
			Drawable,
			Complete,
			Wrong
		}

		public State m_State;

		private NbrDrawMgr m_DrawArea;

		public BkTrayBase m_LinkedTray;

		private float m_StartTime;

		/// <summary>
		/// Seconds spent in Starting before the tutor begins. The value set by a delayed start
		/// persists for later non-delayed starts.
		/// </summary>
		private float m_DelayStarting = 0.5f;

		public int m_NumberToDraw;

		public void Close()
		{
			m_State = State.NotVisible;
			m_DrawArea.gameObject.SetActive(value: false);
		}

		public void SetStatePreTutor()
		{
			m_State = State.PreTutor;
			m_DrawArea.StartPreTutor();
			m_DrawArea.gameObject.SetActive(value: true);
		}

		public void Create(NbrDrawMgr _DrawArea)
		{
			m_DrawArea = _DrawArea;
			m_State = State.NotVisible;
			m_DrawArea.gameObject.SetActive(value: false);
		}

		public void Update()
		{
			// NotVisible and Complete freeze the area. Completion is checked after the tutor
			// switch, so both can happen in the same frame.
			if (m_State != State.NotVisible && m_State != State.Complete)
			{
				m_DrawArea.ManualUpdate();
				if (m_State == State.Starting && Time.time > m_StartTime + m_DelayStarting)
				{
					m_DrawArea.StartTutor();
					m_State = State.Drawable;
				}
				if (m_DrawArea.IsComplete())
				{
					m_State = State.Complete;
				}
			}
		}

		public void HideDrawArea()
		{
			m_State = State.NotVisible;
			// Moves the area far off-screen but leaves its object active.
			m_DrawArea.transform.localPosition = new Vector3(100f, 0f, 0f);
		}

		public void StartDrawAreaDelayed(BkTrayMgr _TrayMgr, int Col, int Lin, float Delay)
		{
			m_State = State.PreStarting;
			m_StartTime = Time.time;
			m_DelayStarting = Delay;
			StartDrawArea(_TrayMgr, Col, Lin);
		}

		public void StartDrawArea(BkTrayMgr _TrayMgr, int Col, int Lin)
		{
			// The tray must be a BkTrayChest, because the cast result is used without a null
			// check.
			BkTray tray = _TrayMgr.GetTray(Col, Lin);
			m_LinkedTray = tray;
			Vector3 localExternMin = tray.GetLocalExternMin();
			Vector3 localExternMax = tray.GetLocalExternMax();
			Vector3 vector = localExternMax - localExternMin;
			m_DrawArea.transform.localPosition = (localExternMin + localExternMax) * 0.5f;
			// The scale is square and set by the smaller side. For example, a 2 by 1.5 tray gives
			// a scale of 1.5.
			float num = Mathf.Min(vector.x, vector.y);
			m_DrawArea.transform.localScale = new Vector3(num, num, 1f);
			m_DrawArea.m_Tutor_Speed = 1f;
			m_DrawArea.gameObject.SetActive(value: true);
			SoundMgr.PlaySoundOnCam("Sound/ChestClose", 0.1f, false, 0f);
			m_NumberToDraw = (tray as BkTrayChest).GetGoalValue();
			NbrDrawLetter letter = NbDrawLetterBk.GetLetter(m_NumberToDraw, 0.05f, -1f);
			// The traced value is the goal digit shifted by its column. For example, 3 in column 2
			// gives 300.
			m_DrawArea.SetLetter(letter, BkBasket.Inst.GetCurrentModel().GetColor(), m_NumberToDraw * Mathf.RoundToInt(Mathf.Pow(10f, Col)), 0f, 0f);
			m_State = State.Starting;
			m_StartTime = Time.time;
			m_DrawArea.GetComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.1f);
		}

		public void StartDrawAreaDelayed(BkTransfo2 transfo, float Delay)
		{
			m_State = State.PreStarting;
			m_StartTime = Time.time;
			m_DelayStarting = Delay;
			StartDrawArea(transfo);
		}

		public void StartDrawArea(BkTransfo2 transfo)
		{
			m_LinkedTray = transfo;
			Vector3 localPos = transfo.GetLocalPos();
			// The box spans the inner radius on each side of the centre, so a radius of 0.5 gives
			// a scale of 1.
			Vector3 vector = localPos - new Vector3(transfo.m_RadiusInt, transfo.m_RadiusInt, 1f);
			Vector3 vector2 = localPos + new Vector3(transfo.m_RadiusInt, transfo.m_RadiusInt, -1f);
			Vector3 vector3 = vector2 - vector;
			m_DrawArea.transform.localPosition = (vector + vector2) * 0.5f;
			float num = Mathf.Min(vector3.x, vector3.y);
			m_DrawArea.transform.localScale = new Vector3(num, num, 1f);
			m_DrawArea.m_Tutor_Speed = 2f;
			m_DrawArea.gameObject.SetActive(value: true);
			SoundMgr.PlaySoundOnCam("Sound/ChestClose", 0.1f, false, 0f);
			// Transformers always ask for the digit 1, valued at their high column's value.
			m_NumberToDraw = 1;
			NbrDrawLetter letter_LL = NbDrawLetterBk.GetLetter_LL("1", 0.05f, 0.05f);
			m_DrawArea.SetLetter(letter_LL, BkBasket.Inst.GetCurrentModel().GetColor(), BkMathFunc.GetValueOfColumn(transfo.m_ColumnPowerHigh), 0f, 0f);
			m_State = State.Starting;
			m_StartTime = Time.time;
			// The collider is larger than the chest's 1 by 1 size.
			m_DrawArea.GetComponent<BoxCollider>().size = new Vector3(1.9f, 1.9f, 0.1f);
		}

		public Transform GetTransform()
		{
			return m_DrawArea.transform;
		}
	}
}
