/*
 * Static helpers for the basket's column arithmetic. They read the number a tray line shows, order
 * the transfo and chest trays a learner must answer, and speak one column's operation through the
 * number-to-speech player. Each Say method builds a word list of numbers and tokens such as PLUS,
 * MINUS and WAIT0.25. It stores the list length, the column and the carry data in static fields,
 * then passes DoVisualForSayColumnOperation to PlayNumberSentence as the callback, which reads
 * those same fields to bounce trays and transfos. Because these fields and m_LastSentenceID are
 * static, a new sentence is refused while the previous one still plays, so the fields are not
 * overwritten mid-sentence.
 */
namespace TalreLin.BigNumbers.Core.Basket
{
    using UnityEngine;
    using System.Collections.Generic;
    using TalreLin.BigNumbers.App;
    using VALROVIA.NumberSentenceToSpeech;

    public class BkBasketFunc
    {

  		public static void DestroyGameObject(GameObject GO)
  		{
    		GameObject.Destroy(GO);
    		GO = null;
  		}

    	/// <summary>
    	/// Reads a line as a decimal number from signed item counts: column 0 is units and each
    	/// next column is worth 10 times more. Example: counts 4, 2, 1 in columns 0 to 2 give 4 +
    	/// 20 + 100 = 124. The last line is not read from its trays; it is the recursive sum of all
    	/// other lines.
    	/// </summary>
    	public static int GetNumberInLine(BkBasket _Bask, int _LineNbr)
    	{
    		BkLevel lLevel = _Bask.GetLevel();
    		int ResultInThisLine = 0;
    		// for last line (ResultLine), compute sum
    		if(_LineNbr == lLevel.m_TrayMgr.m_NbLine - 1)
    		{
    			for(int currentLine = 0 ; currentLine < lLevel.m_TrayMgr.m_NbLine - 1; ++currentLine)
    			{
    				ResultInThisLine += GetNumberInLine(_Bask, currentLine);
    			}
    			return ResultInThisLine;
    		}
    		
    		int Multiplier = 1;
    		for(int currentCol = 0 ; currentCol < lLevel.m_TrayMgr.m_NbColumn ; ++currentCol)
    		{
    			BkTray lTray = lLevel.m_TrayMgr.GetTray(currentCol,_LineNbr);
    			ResultInThisLine += lTray.itemManager.CountNbItemSigned() * Multiplier;
    			Multiplier *= 10;
    		}
    		
    		return ResultInThisLine;
    	}
    	
    	/// <summary>
    	/// Builds the sequence of trays to answer. In FullyGuided mode each column gets its transfo
    	/// (except the last column) and then its chest, so 3 columns give T0, C0, T1, C1, C2.
    	/// Otherwise the order depends on whether the current operation is an addition or a
    	/// subtraction.
    	/// </summary>
    	public static List<BkTrayBase> ComputeOrderOfAnswer(BkBasket _Bask)
    	{
			if(_Bask.GetGuideMode() == BkBasket.GuideMode.FullyGuided) {
				BkLevel lLevel = _Bask.GetLevel();
				List<BkTrayBase> LTransfoTray = new List<BkTrayBase>();
				for(int i = 0; i < lLevel.m_TrayMgr.m_NbColumn; ++ i){
					if(i < lLevel.m_TrayMgr.m_NbColumn-1)
						LTransfoTray.Add(lLevel.m_TransfoMgr.GetTransfoSup(i));
					LTransfoTray.Add(lLevel.m_TrayMgr.GetChest(i));
				}
				return LTransfoTray;
			}
			if(_Bask.CurrentIsAddition())
				return ComputeOrderOfAddition(_Bask);
			else
				return ComputeOrderOfSubtraction(_Bask);
    	}
    	
    	static List<BkTrayBase> ComputeOrderOfAddition(BkBasket _Bask)
    	{
    		BkLevel lLevel = _Bask.GetLevel();
   
    		List<BkTrayBase> LTransfoTray = new List<BkTrayBase>();
    		
    		for(int currentCol = 0 ; currentCol < lLevel.m_TrayMgr.m_NbColumn ; ++currentCol)
    		{
    			AddOrderOfAddtionForCollumn(ref LTransfoTray, _Bask, currentCol);
    		}
    		
    		return LTransfoTray;
    	}
    	
    	/// <summary>
    	/// For addition, a column's transfo is asked first, but only when the level's goal transfo
    	/// for that column is positive; the chest always follows.
    	/// </summary>
    	static void AddOrderOfAddtionForCollumn(ref List<BkTrayBase> LDst, BkBasket _Bask, int _Col)
    	{
    		BkLevel lLevel = _Bask.GetLevel();

			if(lLevel.GetGoalTransfo(_Col,_Bask.CurrentIsAddition()) > 0)
			{
				LDst.Add(lLevel.m_TransfoMgr.GetTransfoSup(_Col));
			}
			
			LDst.Add(lLevel.m_TrayMgr.GetChest(_Col));
    	}
    	
    	static List<BkTrayBase> ComputeOrderOfSubtraction(BkBasket _Bask)
    	{
    		BkLevel lLevel = _Bask.GetLevel();
   
    		List<BkTrayBase> LTransfoTray = new List<BkTrayBase>();
    		
    		for(int currentCol = 0 ; currentCol < lLevel.m_TrayMgr.m_NbColumn ; ++currentCol)
    		{
    			AddOrderOfSubtractionForCollumn(ref LTransfoTray, _Bask, currentCol);
    		}
    		
    		return LTransfoTray;
    	}
    	
    	/// <summary>
    	/// For subtraction, transfos are chained across columns whose original line-0 number is 0.
    	/// They are listed from the highest column down, so each borrow is done before the chest of
    	/// _Col is answered.
    	/// </summary>
    	static void AddOrderOfSubtractionForCollumn(ref List<BkTrayBase> LDst, BkBasket _Bask, int _Col)
    	{
    		BkLevel lLevel = _Bask.GetLevel();
   
			int lGoalFromPreviousCol = 0;
    		// If this column's original line-0 number is 0 and the previous column already needed
    		// a transfo, that column's chain already covered this one, so only the chest is added.
    		if(_Col > 0 && lLevel.GetOriginalNumber(_Col,0,false) == 0)//if 0
			{
				lGoalFromPreviousCol = lLevel.GetGoalTransfo(_Col - 1, _Bask.CurrentIsAddition());
			}
    		
			if(lGoalFromPreviousCol == 0)
			{
    			bool keepDoingNext = true;
    			int idxNextCol = 0;
    			
    			// Counts the consecutive columns from _Col that take part. _Col counts when its
    			// goal transfo is positive; each later column also needs a positive goal and an
    			// original line-0 number of 0. Example: _Col = 1, goals positive at 1, 2 and 3,
    			// line-0 number 0 only in column 2, stops at idxNextCol = 2.
    			while(keepDoingNext)
    			{
    				keepDoingNext = (lLevel.GetGoalTransfo(_Col + idxNextCol, _Bask.CurrentIsAddition()) > 0);
    				if(keepDoingNext)
    				{
    					if(idxNextCol == 0)
    					{
    						++ idxNextCol;
    					}
    					else
    					{
    						if(lLevel.GetOriginalNumber(_Col + idxNextCol,0,false) == 0)//if 0
    						{
    							++ idxNextCol;
    						}
    						else
    							keepDoingNext = false;
		    			}
    				}
    			}
    			    			
    			// Adds the counted transfos in reverse order; the example above gives transfo 2,
    			// then transfo 1, then the chest of column 1.
    			for(int i = 0 ; i < idxNextCol ; ++ i)
    			{
    				LDst.Add(lLevel.m_TransfoMgr.GetTransfoSup(_Col + idxNextCol - 1 - i));
    			}
			}
			
			LDst.Add(lLevel.m_TrayMgr.GetChest(_Col));
    	}
    	
    	/// <summary>
    	/// State shared between the Say methods and the callback: set just before
    	/// PlayNumberSentence and read while the sentence plays.
    	/// </summary>
    	static int m_LastSentenceID = -1;
    	static int m_DoVisualForSayColumnOperation_ShowTransfo = 0;
    	static bool m_DoVisualForSayColumnOperation_SayTransfo = false;
    	static int m_DoVisualForSayColumnOperation_NbWords = 0;
    	static int m_DoVisualForSayColumnOperation_CurrentCollumn = 0;
    	static bool m_DoVisualForSayColumnOperation_IsAddition = false;
    	public static bool m_DoVisualForSayColumnOperation_HasSaidEnd = false;
    	public static float m_DoVisualForSayColumnOperation_StartTime = 0;
    	public static void SayColumnOperation(BkBasket _Bask, int _Col, List<BkTrayBase> _LTray, int _CurrentTray, bool SaySoluce)
    	{
    		if(_Bask.CurrentIsAddition())
    			SayColumnOperationForAddition(_Bask,_Bask.GetLevel(),_Col,SaySoluce);
    		else
    			SayColumnOperationForSubtraction(_Bask,_Bask.GetLevel(),_Col,_LTray,_CurrentTray,SaySoluce);
    	}
    	
    	/// <summary>
    	/// Speaks a column's carry (goal transfo) and says nothing when it is zero or negative.
    	/// </summary>
    	public static void SayColumnRetenue(BkBasket _Bask, int _Col)
    	{
    		BkLevel lLevel = _Bask.GetLevel();
    		int goalTransfo = lLevel.GetGoalTransfo(_Col,_Bask.CurrentIsAddition());
			if(goalTransfo > 0)
			{
				ProfileContextManager.Instance.NumberSentenceToSpeechPlayer.PlayNumber(goalTransfo);	
			}
    	}
    	
    	static void DoVisualForTransfo(int _Col)
    	{
    		BkTransfo2 lTransfo = BkLevel.Inst.m_TransfoMgr.GetTransfoSup(_Col);
    		if(null != lTransfo)
    		{
    			lTransfo.DoBounceFx();
    		}
    	}
    	
    	static void DoVisualForTray(int _Col, int _Line)
    	{
    		BkTray lTray = BkLevel.Inst.m_TrayMgr.GetTray(_Col,_Line);
    		if(null != lTray)
    		{
    			lTray.DoBounceFx();
    		}
    	}
    	
    	/// <summary>
    	/// Num is compared with positions in the word list that the Say methods build. When a carry
    	/// and PLUS were spoken first, every tray position shifts by 2.
    	/// </summary>
    	static void DoVisualForSayColumnOperation(int Num)
    	{
    		int startAt = 0;
    		if(m_DoVisualForSayColumnOperation_SayTransfo == true)
    		{
    			startAt = 2;
    		}
    		if(Num == 0)//first number
    		{
    			if(m_DoVisualForSayColumnOperation_SayTransfo == true)
    			{
    				DoVisualForTransfo(m_DoVisualForSayColumnOperation_CurrentCollumn-1);
    			}
    		}
    		// At the first operand the top tray bounces. For subtraction, transfos also bounce
    		// from the current column upward, one per division of ShowTransfo by 10 until it
    		// reaches 1 or less: 10 gives one, 100 gives two and 0 gives none.
    		if(Num == startAt)
    		{
    			DoVisualForTray(m_DoVisualForSayColumnOperation_CurrentCollumn, 0);
    			if(false == m_DoVisualForSayColumnOperation_IsAddition)
    			{
	    			int currentTransfo = m_DoVisualForSayColumnOperation_ShowTransfo;
	    			int idx = 0;
	    			while(currentTransfo > 1)
	    			{
	    				currentTransfo /= 10;
	    				DoVisualForTransfo(m_DoVisualForSayColumnOperation_CurrentCollumn + idx);
	    				idx ++;
	    			}
    			}
    		}
    		// Two words after the first operand, past the PLUS or MINUS token, the second line's
    		// tray bounces.
    		if(Num == 2 + startAt)
    		{
    			DoVisualForTray(m_DoVisualForSayColumnOperation_CurrentCollumn, 1);
    		}
    		if(Num == m_DoVisualForSayColumnOperation_NbWords -1)
    		{
    			if(m_DoVisualForSayColumnOperation_IsAddition)
    			{
    				if(m_DoVisualForSayColumnOperation_ShowTransfo > 0)
    				{
    					DoVisualForTransfo(m_DoVisualForSayColumnOperation_CurrentCollumn);
    				}
    			}
    			DoVisualForTray(m_DoVisualForSayColumnOperation_CurrentCollumn, 2);
    		}
    		if(Num == m_DoVisualForSayColumnOperation_NbWords - 1)
    		{
    			m_DoVisualForSayColumnOperation_HasSaidEnd = true;
    		}
    	}
    	
    	/// <summary>
    	/// Counts the BkTransfo2 entries starting at _CurrentTray in the answer order, that is, how
    	/// many transfos still come before the next chest.
    	/// </summary>
    	static int CountTransfo(List<BkTrayBase> _LTray, int _CurrentTray)
    	{
    		int lNbTransfo = 0;
    		while(_LTray[_CurrentTray + lNbTransfo] is BkTransfo2)
    		{
    			lNbTransfo ++;
    		}
    		return lNbTransfo;
    	}
    	
    	/// <summary>
    	/// Speaks the top number after borrowing, the subtracted amount, a pause and optionally the
    	/// result. Example: goal 1 gives showTransfo 10; with chest 3, nothing given to the
    	/// previous column and tray -7, the words are 13, MINUS, 7, WAIT0.25, and 6 when SaySoluce
    	/// is set and no transfo is pending.
    	/// </summary>
    	static void SayColumnOperationForSubtraction(BkBasket _Bask, BkLevel _Level, int _Col, List<BkTrayBase> _LTray, int _CurrentTray, bool SaySoluce)
    	{
			if(ProfileContextManager.Instance.NumberSentenceToSpeechPlayer.IsPlayingSentence(m_LastSentenceID))
			{
				return;
			}
    		
    		int lNbTransfo = CountTransfo(_LTray,_CurrentTray);
    		
    		List<string> LNbs = new List<string>();
    		
    		int showTransfo = 0;
    		// The last column has nothing above it, so showTransfo stays 0 there. With n ≥ 2
    		// pending transfos it becomes 10^n, so several borrowed digits show.
    		if(_Col < _Level.m_TrayMgr.m_NbColumn - 1)
    		{
 	   			showTransfo = _Level.GetGoalTransfo(_Col, _Bask.CurrentIsAddition()) * 10;
 	   			// We want to show more than one digit when there are many to transform
 	   			if(lNbTransfo >= 2)
 					showTransfo = Mathf.RoundToInt(Mathf.Pow(10f,lNbTransfo));
			}
			
			int goalFromPreviousCol = 0;
			if(_Col > 0)
			{
 	   			goalFromPreviousCol = _Level.GetGoalTransfo(_Col-1, _Bask.CurrentIsAddition());
			}
		
			int numInChest = _Level.m_TrayMgr.GetTray(_Col,0).itemManager.CountNbItemSigned();
			LNbs.Add((showTransfo + numInChest - goalFromPreviousCol).ToString());
			
			if(_Level.m_TrayMgr.m_NbLine > 2)
			{
				int numInTray = _Level.m_TrayMgr.GetTray(_Col,1).itemManager.CountNbItemSigned();
				// MINUS and the absolute value are said only when the signed count is 0 or below.
				if(numInTray <= 0)
				{
					LNbs.Add("MINUS");
					LNbs.Add((-numInTray).ToString());
				}
				LNbs.Add("WAIT0.25");
				if(SaySoluce && lNbTransfo == 0)
					LNbs.Add((showTransfo + numInChest - goalFromPreviousCol + numInTray).ToString());
			}
			
			m_DoVisualForSayColumnOperation_SayTransfo = false;
			m_DoVisualForSayColumnOperation_NbWords = LNbs.Count;
			m_DoVisualForSayColumnOperation_CurrentCollumn = _Col;
			m_DoVisualForSayColumnOperation_ShowTransfo = showTransfo;
			m_DoVisualForSayColumnOperation_IsAddition = false;
			m_DoVisualForSayColumnOperation_HasSaidEnd = false;
			m_DoVisualForSayColumnOperation_StartTime = Time.time;
			m_LastSentenceID = ProfileContextManager.Instance.NumberSentenceToSpeechPlayer.PlayNumberSentence(LNbs, default(Option), DoVisualForSayColumnOperation);
    	}
    	
    	/// <summary>
    	/// Speaks carry, PLUS, chest, PLUS, second line, a pause and optionally the sum. Example:
    	/// carry 1, chest 5 and line value 7 give 1, PLUS, 5, PLUS, 7, WAIT0.25, 13, with
    	/// SayTransfo set so that the callback shifts tray positions by 2.
    	/// </summary>
    	static void SayColumnOperationForAddition(BkBasket _Bask, BkLevel _Level, int _Col, bool SaySoluce)
    	{
			if(ProfileContextManager.Instance.NumberSentenceToSpeechPlayer.IsPlayingSentence(m_LastSentenceID))
			{
				return;
			}

			List<string> LNbs = new List<string>();
			int goalFromPreviousCol = 0;
			
			m_DoVisualForSayColumnOperation_SayTransfo = false;
			if(_Col > 0)
			{
				goalFromPreviousCol = _Level.GetGoalTransfo(_Col-1,_Bask.CurrentIsAddition());
				
				if(goalFromPreviousCol > 0)
				{
					LNbs.Add(goalFromPreviousCol.ToString());
					LNbs.Add("PLUS");
					m_DoVisualForSayColumnOperation_SayTransfo = true;
				}
			}
			
			int numInChest = _Level.m_TrayMgr.GetTray(_Col,0).itemManager.CountNbItemSigned();
			LNbs.Add(numInChest.ToString());
			
			int numInTray = 0;			
			if(_Level.m_TrayMgr.m_NbLine > 2)
			{
				BkTray lTray = _Level.m_TrayMgr.GetTray(_Col,1);
				numInTray = BkLevel.Inst.GetOriginalNumber(_Col, 1, BkBasket.Inst.GetVisuMode() == BkBasket.VisuMode.ShowElt);
				LNbs.Add("PLUS");
				LNbs.Add(numInTray.ToString());
				
				LNbs.Add("WAIT0.25");
				
				if(SaySoluce)
					LNbs.Add((goalFromPreviousCol + numInChest + numInTray).ToString());
			}
			
			m_DoVisualForSayColumnOperation_NbWords = LNbs.Count;
			m_DoVisualForSayColumnOperation_CurrentCollumn = _Col;
			// ShowTransfo here is only a 10-or-0 flag telling the last-word callback whether to
			// bounce this column's transfo.
			m_DoVisualForSayColumnOperation_ShowTransfo = ((goalFromPreviousCol + numInChest + numInTray >= 0) ? 10 : 0);
			m_DoVisualForSayColumnOperation_IsAddition = true;
			m_DoVisualForSayColumnOperation_HasSaidEnd = false;
			m_DoVisualForSayColumnOperation_StartTime = Time.time;
			m_LastSentenceID = ProfileContextManager.Instance.NumberSentenceToSpeechPlayer.PlayNumberSentence(LNbs, default(Option), DoVisualForSayColumnOperation);
    	}
    	
    }   
}
