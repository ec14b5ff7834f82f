/*
 * Creates one on-screen counter per model by cloning a prototype object from the scene, then
 * restores counter values from saved data and manages which counter is selected, which are shown
 * and where they sit vertically. The constructor publishes the instance through the static Inst
 * and sizes the array, but the slots stay null until CreateCounters fills them, so every other
 * method depends on that call having run. PushHideAllCounters and PopHideAllCounters save and
 * restore the set of visible counters, and SetCounterVisible respects that saved set. Each change
 * to visibility ends with PositionVisibleCounters, which packs the shown counters into a column.
 */
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Sound;
using TalreLin.BigNumbers.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Basket
{
	public class BkCounterMgr
	{
		/// <summary>
		/// Holds the most recently constructed manager.
		/// </summary>
		public static BkCounterMgr Inst;

		/// <summary>
		/// Indexed by casting a Model to int, with one slot per model.
		/// </summary>
		private BkCounter[] m_ACounter;

		/// <summary>
		/// Vertical spacing unit in world units. Layout multiplies it by 1.2 between rows.
		/// </summary>
		private float m_YPerCounter = 1f;

		private GameObject m_ProtoCounter;

		/// <summary>
		/// Counters that PushHideAllCounters hid, which PopHideAllCounters shows again.
		/// </summary>
		private List<BkCounter> m_LPushHideCounters = new List<BkCounter>();

		public float MaxCashEverHeld { get; set; }

		public BkCounterMgr()
		{
			Inst = this;
			m_ACounter = new BkCounter[ModelUtility.GetNbModel()];
			// The prototype must be active at this point because GameObject.Find skips inactive
			// objects, and CreateCounters deactivates it.
			m_ProtoCounter = GameObject.Find("Tool/Counter");
		}

		public void CreateCounters(GameObject InstanceDir, float PosX)
		{
			// Top of the column. With orthographicSize 5 this is 4, so counter 0 sits at y 3 and
			// counter 1 at y 2.
			float num = Camera.main.orthographicSize - m_YPerCounter;
			for (int i = 0; i < m_ACounter.Length; i++)
			{
				m_ACounter[i] = UnityEngine.Object.Instantiate(m_ProtoCounter).GetComponent<BkCounter>();
				m_ACounter[i].transform.parent = InstanceDir.transform;
				m_ACounter[i].transform.localPosition = new Vector3(PosX * 0.5f - 0.45f, num - (float)(i + 1) * m_YPerCounter, -0.1f);
				m_ACounter[i].SetModel(ModelBank.GetModel((Model)i));
			}
			// The last counter gets its own background and text colours.
			BkCounter bkCounter = m_ACounter[m_ACounter.Length - 1];
			bkCounter.SetBackgroundColor(new Color(0.26666668f, 0.11764706f, 0.36078432f));
			bkCounter.SetTextColor(new Color(1f, 1f, 0.29411766f));
			// The prototype is hidden once cloned so it does not appear beside its copies.
			m_ProtoCounter.SetActive(value: false);
			SetSelectedCounter(Model.Apple);
		}

		public BkCounter GetCounter(Model _which)
		{
			// Out-of-range models return null. A negative value is not guarded.
			if ((int)_which >= m_ACounter.Length)
			{
				return null;
			}
			return m_ACounter[(int)_which];
		}

		public void SetCounter(Model _which, PersistantData_BkCounter counter)
		{
			// Null data and models outside the array are ignored. Values are written before
			// PostLoad and Validate so that both see the restored state.
			if (counter == null || m_ACounter.Length <= (int)_which)
			{
				return;
			}
			// The total is rebuilt from the per-column counts rather than taken from the saved
			// total.
			m_ACounter[(int)_which].m_Logic.m_TotalUnknown = GetTotalUnknown(counter);
			m_ACounter[(int)_which].m_Logic.m_Nb = counter.m_Nb;
			m_ACounter[(int)_which].m_Logic.m_ANbUnknownPerColumn = counter.m_ANbUnknownPerColumn;
			m_ACounter[(int)_which].PostLoad();
			m_ACounter[(int)_which].m_Logic.Validate();
		}

		/// <summary>
		/// Weights column i by 10^i. For example, [3, 2] gives 3 + 20 = 23. A mismatch with the
		/// stored total is only logged, and the recomputed value is still returned.
		/// </summary>
		private int GetTotalUnknown(PersistantData_BkCounter counter)
		{
			int[] aNbUnknownPerColumn = counter.m_ANbUnknownPerColumn;
			int num = 0;
			for (int i = 0; i < aNbUnknownPerColumn.Length; i++)
			{
				num += aNbUnknownPerColumn[i] * (int)Math.Pow(10.0, i);
			}
			if (num != counter.m_TotalUnknown)
			{
				Debug.LogError("Impossible state : these totals should be identical");
			}
			return num;
		}

		public void SetSelectedCounter(Model _Name)
		{
			int num = (int)_Name;
			// Every counter receives the selected model's background colour, along with a flag
			// saying whether it is the selected one.
			Color colorBackground = ModelBank.GetModel(_Name).GetColorBackground();
			for (int i = 0; i < m_ACounter.Length; i++)
			{
				m_ACounter[i].SetSelectedCounter(i == num, colorBackground);
			}
		}

		public int GetNbItem(Model _which)
		{
			// Indexes without a bounds check, so the model must be within the array.
			return m_ACounter[(int)_which].GetNb();
		}

		public int GetNbUnknownItem(Model _which)
		{
			return m_ACounter[(int)_which].GetTotalUnknown();
		}

		public void PushHideAllCounters()
		{
			// Any earlier record is cleared first, so pushes do not nest.
			m_LPushHideCounters.Clear();
			BkCounter[] aCounter = m_ACounter;
			foreach (BkCounter bkCounter in aCounter)
			{
				if (bkCounter.m_IsVisible)
				{
					bkCounter.SetVisible(_b: false);
					m_LPushHideCounters.Add(bkCounter);
				}
			}
		}

		/// <summary>
		/// Shows only the counters recorded by the last push, then repacks the layout.
		/// </summary>
		public void PopHideAllCounters()
		{
			foreach (BkCounter mLPushHideCounter in m_LPushHideCounters)
			{
				mLPushHideCounter.SetVisible(_b: true);
			}
			m_LPushHideCounters.Clear();
			PositionVisibleCounters();
		}

		public bool HasPushCounters()
		{
			return m_LPushHideCounters.Count > 0;
		}

		public void HideAllCounters()
		{
			for (int i = 0; i < m_ACounter.Length; i++)
			{
				m_ACounter[i].SetVisible(_b: false);
			}
		}

		/// <summary>
		/// Needs at least ten counters. Indices 0, 5 and 9 stay shown only when they hold known or
		/// unknown items.
		/// </summary>
		public void HideAlmostAllCounters()
		{
			HideAllCounters();
			if (m_ACounter[0].GetNb() + m_ACounter[0].GetTotalUnknown() > 0)
			{
				m_ACounter[0].SetVisible(_b: true);
			}
			if (m_ACounter[5].GetNb() + m_ACounter[5].GetTotalUnknown() > 0)
			{
				m_ACounter[5].SetVisible(_b: true);
			}
			if (m_ACounter[9].GetNb() + m_ACounter[9].GetTotalUnknown() > 0)
			{
				m_ACounter[9].SetVisible(_b: true);
			}
			PositionVisibleCounters();
		}

		public void SetCounterVisible(Model _which, bool _b)
		{
			BkCounter counter = GetCounter(_which);
			BugFix.FailIfNull(counter, "Counter for " + _which.ToString() + " is null and visible " + _b);
			// A counter hidden by a push is not shown early, because the pop will show it. Hiding
			// it removes it from the record so the pop leaves it hidden.
			if (m_LPushHideCounters.Contains(counter))
			{
				if (!_b)
				{
					m_LPushHideCounters.Remove(counter);
					counter.SetVisible(_b);
				}
			}
			else
			{
				counter.SetVisible(_b);
			}
			PositionVisibleCounters();
		}

		public bool IsCounterVisible(Model _which)
		{
			return m_ACounter[(int)_which].m_IsVisible;
		}

		public void PositionVisibleCounters()
		{
			// Without a ScTreasure instance the layout is left as it is.
			if (ScTreasure.Inst == null)
			{
				return;
			}
			int num = 0;
			// Any stage other than 0 lifts the column by 1.2. For example, with size 5 at stage 0
			// the top is 4, so Diamond goes to 2.8 and the next visible counter to 1.6.
			float num2 = Camera.main.orthographicSize - m_YPerCounter + (((int)ScTreasure.Inst.GetCurrentStage() == 0) ? 0f : 1.2f);
			BkCounter counter = GetCounter(Model.Diamond);
			Vector3 localPosition = counter.transform.localPosition;
			localPosition.y = num2 - m_YPerCounter * 1.2f;
			counter.transform.localPosition = localPosition;
			if (counter.m_IsVisible)
			{
				num++;
			}
			// The last array entry is skipped here. Each visible counter takes the next row,
			// counted after Diamond if Diamond is shown, or else from Diamond's own row.
			for (int i = 0; i < m_ACounter.Length - 1; i++)
			{
				if (m_ACounter[i].m_IsVisible)
				{
					localPosition = m_ACounter[i].transform.localPosition;
					localPosition.y = num2 - (float)(num + 1) * m_YPerCounter * 1.2f;
					m_ACounter[i].transform.localPosition = localPosition;
					num++;
				}
			}
		}
	}
}
