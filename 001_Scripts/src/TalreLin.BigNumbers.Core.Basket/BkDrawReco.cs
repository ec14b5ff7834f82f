/*
 * Records pointer strokes as world-space point lists and tags each stroke with the tray or
 * transformer it was drawn over. Once input has paused, it sends each run of consecutive strokes
 * on the same target to recognition, and recognised digits are stored in m_LRecoInfo. Update runs
 * each frame and returns true when a digit was accepted. When morphing is on, it returns true
 * instead on the frame the morph animation ends. Transformers use a quick geometric test for a "1"
 * instead of the shared recognizer. Start must be called before OnGUI whenever morphing is
 * enabled, since that is where the morph manager is created.
 */
using TalreLin.BigNumbers.NewUI;
using TalreLin.BigNumbers.Sound;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Basket
{
	public class BkDrawReco
	{
		public class RecoInfo
		{
			public int m_Value;

			public string m_Name;

			public BkTrayBase m_Tray;
		}

		/// <summary>
		/// Results of the latest analysis, cleared at the start of each DoAnalyse.
		/// </summary>
		public List<RecoInfo> m_LRecoInfo = new List<RecoInfo>();

		/// <summary>
		/// Each inner list is one stroke, stored in world space.
		/// </summary>
		private List<List<Vector2>> m_LLPnt = new List<List<Vector2>>();

		/// <summary>
		/// Parallel to m_LLPnt. It holds the first WaitForReco target each stroke passed over, or
		/// null.
		/// </summary>
		private List<BkTrayBase> m_LTrayWhereIsDrawing = new List<BkTrayBase>();

		private int m_CurrentList;

		private float m_LastTimeWrite;

		private float m_Scale = 1f;

		/// <summary>
		/// Seconds without drawing after release before the strokes are analysed.
		/// </summary>
		private float m_DelayAfterWrite = 0.75f;

		private bool m_WritingHasStarted;

		private float m_MorphDuration = 1f;

		private float m_DurationAfterMorph = 1f;

		private bool m_UseMorphing;

		private bool m_UseMorphingForInversed;

		private bool m_IsMorphing;

		private NbrMorphMgr m_Morph;

		/// <summary>
		/// Static, so every instance shares one recognizer.
		/// </summary>
		private static NbrRecoMgr m_Reco = new NbrRecoMgr();

		public Color m_DrawingColor = Color.blue;

		public void Start(bool _UseMorphing, bool _UseMorphingForInversed)
		{
			m_UseMorphing = _UseMorphing;
			m_UseMorphingForInversed = _UseMorphingForInversed;
			if (m_UseMorphing || m_UseMorphingForInversed)
			{
				m_Morph = new NbrMorphMgr();
			}
		}

		public bool Update()
		{
			bool result = false;
			Vector2 vector = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			int num = CountNbPntInList();
			// Caps the points across all strokes at 300. Beyond that, no new strokes or points are
			// taken.
			int num2 = 300;
			if (Input.GetButtonDown("Fire1") && num < num2)
			{
				m_WritingHasStarted = true;
				m_LLPnt.Add(new List<Vector2>());
				m_CurrentList = m_LLPnt.Count - 1;
				m_LLPnt[m_CurrentList].Add(vector);
				// A null slot is added with each stroke to keep the two lists the same length.
				m_LTrayWhereIsDrawing.Add(null);
			}
			if (m_WritingHasStarted && Input.GetButton("Fire1"))
			{
				if (m_LLPnt.Count > 0 && num < num2)
				{
					List<Vector2> list = m_LLPnt[m_CurrentList];
					Vector2 b = list[list.Count - 1];
					// A point is kept only after the pointer moves more than 0.2 times the scale,
					// which is 0.2 world units at scale 1.
					if (Vector2.Distance(vector, b) > m_Scale * 0.2f)
					{
						m_LLPnt[m_CurrentList].Add(vector);
					}
				}
				// The timestamp is refreshed on every held frame, even when no point is added.
				m_LastTimeWrite = Time.time;
			}
			// The target is fixed once per stroke, at the first WaitForReco target the pointer
			// crosses.
			if (m_WritingHasStarted && m_LTrayWhereIsDrawing[m_CurrentList] == null && Input.GetButton("Fire1"))
			{
				BkTrayBase bkTrayBase = FindTray(vector);
				if (bkTrayBase != null && bkTrayBase.m_AnswerState == BkTrayBase.AnswerState.WaitForReco && m_LTrayWhereIsDrawing[m_CurrentList] == null)
				{
					m_LTrayWhereIsDrawing[m_CurrentList] = FindTray(vector);
				}
			}
			if (m_WritingHasStarted && Input.GetButtonUp("Fire1") && m_LLPnt.Count > 0 && num < num2)
			{
				List<Vector2> list2 = m_LLPnt[m_CurrentList];
				if (list2.Count > 0)
				{
					Vector2 b2 = list2[list2.Count - 1];
					if (Vector2.Distance(vector, b2) > m_Scale * 0.2f)
					{
						// The end point is skipped when release happens over a target that is in
						// some other answer state.
						BkTrayBase bkTrayBase2 = FindTray_ReturnNull(vector);
						if (bkTrayBase2 == null || bkTrayBase2.m_AnswerState == BkTrayBase.AnswerState.NoAnswerHere || bkTrayBase2.m_AnswerState == BkTrayBase.AnswerState.WaitForReco)
						{
							m_LLPnt[m_CurrentList].Add(vector);
						}
					}
				}
			}
			// Releasing a stroke of fewer than three points over a target, which is effectively a
			// tap, counts as a false answer.
			if (m_WritingHasStarted && Input.GetButtonUp("Fire1") && m_LLPnt.Count > 0 && m_LLPnt[m_CurrentList].Count < 3 && FindTray_ReturnNull(vector) != null)
			{
				BkBasket.Inst.AddFalseAnswer();
			}
			// Analysis waits until the pointer is up and the current stroke has a target. Clear
			// then discards every stroke, matched or not.
			if (!Input.GetButton("Fire1") && m_WritingHasStarted && m_LTrayWhereIsDrawing[m_CurrentList] != null && Time.time > m_LastTimeWrite + m_DelayAfterWrite)
			{
				result = DoAnalyse();
				Clear();
			}
			// While morphing, any analysis result from this frame is dropped, and true is returned
			// only on the frame ManualUpdate reports the morph done.
			if (m_IsMorphing)
			{
				if (m_Morph == null)
				{
					return false;
				}
				if (m_Morph.IsMorphing)
				{
					if (m_Morph.ManualUpdate())
					{
						m_IsMorphing = false;
					}
					return !m_IsMorphing;
				}
				return false;
			}
			return result;
		}

		public bool IsInOneTray(Vector3 Pos)
		{
			if (BkLevel.Inst.m_TransfoMgr.IsInOneTransfo(Pos))
			{
				return true;
			}
			return BkLevel.Inst.m_TrayMgr.IsInOneChest(Pos);
		}

		/// <summary>
		/// Transformers are checked before chest trays.
		/// </summary>
		public BkTrayBase FindTray(Vector3 Pos)
		{
			BkTrayBase bkTrayBase = BkLevel.Inst.m_TransfoMgr.FindTransfo(Pos);
			if (bkTrayBase != null)
			{
				return bkTrayBase;
			}
			return BkLevel.Inst.m_TrayMgr.FindTray(Pos);
		}

		public BkTrayBase FindTray_ReturnNull(Vector3 Pos)
		{
			BkTrayBase bkTrayBase = BkLevel.Inst.m_TransfoMgr.FindTransfo(Pos);
			if (bkTrayBase != null)
			{
				return bkTrayBase;
			}
			return BkLevel.Inst.m_TrayMgr.FindTray_ReturnNull(Pos);
		}

		public void Clear()
		{
			m_WritingHasStarted = false;
			m_LLPnt.Clear();
			m_LTrayWhereIsDrawing.Clear();
		}

		public int CountNbPntInList()
		{
			int num = 0;
			for (int i = 0; i < m_LLPnt.Count; i++)
			{
				num += m_LLPnt[i].Count;
			}
			return num;
		}

		public bool DoAnalyse()
		{
			int num = 0;
			int _endInList = 0;
			bool result = false;
			m_LRecoInfo.Clear();
			// Steps through runs of strokes that share a target. For example, targets [A, A, B, A]
			// give the runs 0-2, 2-3 and 3-4, and the results are OR-ed together.
			for (; num < m_LLPnt.Count; num = _endInList)
			{
				result |= DoOneAnalyse(num, ref _endInList);
			}
			return result;
		}

		private BkTrayBase FindPartOfListInSameTray(int _startInList, ref int _endInList)
		{
			BkTrayBase bkTrayBase = m_LTrayWhereIsDrawing[_startInList];
			_endInList = _startInList + 1;
			// Targets are compared by reference, so consecutive null targets also form a run.
			while (_endInList < m_LTrayWhereIsDrawing.Count && bkTrayBase == m_LTrayWhereIsDrawing[_endInList])
			{
				_endInList++;
			}
			return bkTrayBase;
		}

		private List<List<Vector2>> FormatListOfPnt(int _startInList, int _endInList, ref int countPnt)
		{
			countPnt = 0;
			List<List<Vector2>> list = new List<List<Vector2>>();
			for (int i = _startInList; i < _endInList; i++)
			{
				List<Vector2> list2 = new List<Vector2>();
				for (int j = 0; j < m_LLPnt[i].Count; j++)
				{
					// Points are divided by the scale before recognition.
					Vector2 item = m_LLPnt[i][j] / m_Scale;
					countPnt++;
					list2.Add(item);
				}
				list.Add(list2);
			}
			return list;
		}

		public bool DoOneAnalyse(int _startInList, ref int _endInList)
		{
			int _countPnt = 0;
			BkTrayBase bkTrayBase = FindPartOfListInSameTray(_startInList, ref _endInList);
			// Runs with no target, or with a target in WaitForRecoHelp or Done, are ignored.
			if (bkTrayBase == null || bkTrayBase.m_AnswerState == BkTrayBase.AnswerState.WaitForRecoHelp || bkTrayBase.m_AnswerState == BkTrayBase.AnswerState.Done)
			{
				return false;
			}
			List<List<Vector2>> list = FormatListOfPnt(_startInList, _endInList, ref _countPnt);
			if (_countPnt > 1)
			{
				// Only the run's last stroke is tested, and strokes over ten points fail. A "1" is
				// a vector going down more steeply than 45 degrees. For example, (0.2, -1) passes
				// because -1 < -0.2.
				if (bkTrayBase is BkTransfo2)
				{
					List<Vector2> list2 = list[list.Count - 1];
					bool flag = list2.Count > 10;
					Vector2 vector = list2[list2.Count - 1] - list2[0];
					bool flag2 = !flag && vector.y < 0f && vector.y < ((vector.x < 0f) ? vector.x : (0f - vector.x));
					if (!flag2 && !flag)
					{
						// Otherwise the highest point is found, and the segment from it back to
						// the start, or from it to the end, is tested in the same way. This test
						// is skipped when the highest point is the last point.
						Vector2 vector2 = list2[0];
						for (int i = 1; i < list2.Count; i++)
						{
							if (list2[i].y > vector2.y)
							{
								vector2 = list2[i];
							}
						}
						vector = list2[0] - vector2;
						if (vector2 != list2[list2.Count - 1])
						{
							flag2 = (vector.y < 0f && vector.y < ((vector.x < 0f) ? vector.x : (0f - vector.x)));
							if (!flag2)
							{
								vector = list2[list2.Count - 1] - vector2;
								flag2 = (vector.y < 0f && vector.y < ((vector.x < 0f) ? vector.x : (0f - vector.x)));
							}
						}
					}
					if (flag2)
					{
						Debug.Log("Found with quick remainder reco : 1");
						RecoInfo recoInfo = new RecoInfo();
						recoInfo.m_Value = 1;
						recoInfo.m_Name = "1";
						recoInfo.m_Tray = bkTrayBase;
						m_LRecoInfo.Add(recoInfo);
						return true;
					}
					// A failed transformer check counts as a false answer.
					BkBasket.Inst.AddFalseAnswer();
					return false;
				}
				Rect foundLetCropBox = default(Rect);
				if (m_UseMorphing || m_UseMorphingForInversed)
				{
					// The unresized bounds are kept only for morphing, as the area the morph
					// animates in.
					foundLetCropBox = LLPntUtil.GetBoundingBox(list);
				}
				LLPntUtil.ResizeAndCenterLLP(ref list, NbrRecoLetterBk.k_Size);
				m_Reco.AnalyseLLPnt(list, 0, 1f, 3);
				if (m_Reco.m_LetterFound)
				{
					RecoInfo recoInfo2 = new RecoInfo();
					recoInfo2.m_Name = NbrRecoLetterBk.Inst.m_LLetter[m_Reco.m_NumLetterFound].m_Name;
					// Glyphs whose names end in "Inv" are not recorded and return false, although
					// they can still morph when morphing for inverted glyphs is enabled.
					bool flag3 = !recoInfo2.m_Name.EndsWith("Inv");
					if (flag3)
					{
						recoInfo2.m_Value = NbrRecoLetterBk.Inst.m_LLetter[m_Reco.m_NumLetterFound].GetNum();
						recoInfo2.m_Tray = bkTrayBase;
						m_LRecoInfo.Add(recoInfo2);
					}
					if (m_UseMorphing || (!flag3 && m_UseMorphingForInversed))
					{
						m_Morph.StartMorph(m_Reco.m_MaxHypo, foundLetCropBox, m_MorphDuration, m_DurationAfterMorph);
						m_IsMorphing = true;
					}
					return flag3;
				}
				SoundMgr.PlaySoundOnCam("Sound/RecoUnknown", 0.2f, false, 0f);
				// An unrecognised drawing counts as a false answer only on a chest tray.
				if (bkTrayBase is BkTrayChest)
				{
					BkBasket.Inst.AddFalseAnswer();
				}
				return false;
			}
			return false;
		}

		public void OnGUI()
		{
			for (int i = 0; i < m_LLPnt.Count; i++)
			{
				// Only strokes whose target is still waiting for recognition are drawn. The y
				// value is flipped because GUI coordinates start at the top of the screen.
				if (m_LTrayWhereIsDrawing[i] != null && m_LTrayWhereIsDrawing[i].m_AnswerState == BkTrayBase.AnswerState.WaitForReco)
				{
					for (int j = 0; j < m_LLPnt[i].Count - 1; j++)
					{
						Vector2 vector = Camera.main.WorldToScreenPoint(m_LLPnt[i][j]);
						Vector2 vector2 = Camera.main.WorldToScreenPoint(m_LLPnt[i][j + 1]);
						vector.y = (float)Screen.height - vector.y;
						vector2.y = (float)Screen.height - vector2.y;
						NbrRecoGUIDraw.DrawLine(vector, vector2, 5f, m_DrawingColor);
					}
				}
			}
			if ((!m_UseMorphing && !m_UseMorphingForInversed) || !m_Morph.IsMorphing)
			{
				return;
			}
			for (int k = 0; k < m_Morph.MorphedFeatures.Count; k++)
			{
				List<NbrRecoPnt> m_LPnt = m_Morph.MorphedFeatures[k].m_LPnt;
				for (int l = 0; l < m_LPnt.Count - 1; l++)
				{
					Vector2 vector3 = Camera.main.WorldToScreenPoint(m_LPnt[l]);
					Vector2 vector4 = Camera.main.WorldToScreenPoint(m_LPnt[l + 1]);
					vector3.y = (float)Screen.height - vector3.y;
					vector4.y = (float)Screen.height - vector4.y;
					NbrRecoGUIDraw.DrawLine(vector3, vector4, 5f, m_DrawingColor);
				}
			}
		}
	}
}
