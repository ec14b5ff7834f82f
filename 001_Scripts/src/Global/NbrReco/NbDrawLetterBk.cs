/*
 * Builds the drawable shape of a number for the current language. A static table maps each
 * language to the names of its digit shapes for 0 to 9, with a default list for languages not in
 * the table. Single digits are loaded by name. Numbers of 10 or more are built from per-digit
 * letters placed side by side.
 */
using UnityEngine;
using System.Collections.Generic;
using TalreLin.BigNumbers.Localization;
using TalreLin.BigNumbers.Localization.NbrUtil;
using TalreLin.BigNumbers.App;
public class NbDrawLetterBk  
{
    #region Country
    /// <summary>
    /// Indexed by digit, so each list needs at least ten entries.
    /// </summary>
    static Dictionary<TextManager.Language, List<string> > m_LCountryNbr;  
    static List<string> m_LDefaultNbr;

	private static AppPrefManager PrefManager
	{
		get
		{
			return ProfileContextManager.Instance.AppPrefManager; 
		}
	}
    static NbDrawLetterBk()
    {
        m_LCountryNbr = NbrTexMgr.GetDictionnaryUsed();

        m_LDefaultNbr = new List<string>();
        m_LDefaultNbr.Add("0");
        m_LDefaultNbr.Add("1bis");
        m_LDefaultNbr.Add("2quad");
        m_LDefaultNbr.Add("3");
        m_LDefaultNbr.Add("4bis");
        m_LDefaultNbr.Add("5");
        m_LDefaultNbr.Add("6");
        m_LDefaultNbr.Add("7bis");
        m_LDefaultNbr.Add("8");
        m_LDefaultNbr.Add("9");

    }
    #endregion

    #region Letter
    public static NbrDrawLetter GetLetter (int _Num,float _DistanceBetweenPointFinger= 0.05f,float _DistanceBetweenPointTutor = -1)
    {
        // Passing -1 for the tutor spacing means it takes the finger spacing.
        if(_DistanceBetweenPointTutor ==-1) { _DistanceBetweenPointTutor = _DistanceBetweenPointFinger; }
		
		// A negative number is only logged; execution still goes on to the digit lookup.
		if(_Num<0)
		{
			Debug.Log("Demande num < 0 in KoLetterDraw.GetLetter : " + _Num);
		}
		if (_Num >= 10)
        {
            return  GetCompositeNumber_LL(_Num );
        }
        
        TextManager.Language L;

        // The stored language is first mapped to the font language, and that is the key looked up
        // in the table.
        L =NbrAutoFont.GetFontCorrespondingToLanguage (PrefManager.CurrentLanguage);
        
        if ( m_LCountryNbr.ContainsKey(L) )
        {
            return  GetLetter_LL ( m_LCountryNbr[L][_Num], _DistanceBetweenPointFinger, _DistanceBetweenPointTutor);
        }
        else
        {
            return GetLetter_LL ( m_LDefaultNbr[_Num], _DistanceBetweenPointFinger, _DistanceBetweenPointTutor);
        }

    }
    public static NbrDrawLetter GetLetter_LL (string _Name,  float _DistanceBetweenPointFinger = 0.05f,float _DistanceBetweenPointTutor = 0.05f)
    {
        NbrDrawLetter  L   = new NbrDrawLetter() { m_Name = _Name };
        L.SetLengthBetweenPoint(_DistanceBetweenPointFinger, _DistanceBetweenPointTutor);
        L.LoadLPnt();
		return L;
    }
    #endregion

    #region Composite
    /// <summary>
    /// The number of digits is floor(log10) + 1; for example 47 gives 1.67, floored to 1, so 2
    /// digits. The units digit is placed at +100 and digit d at Shift/2 − Shift*d, so with Shift
    /// 200 the tens digit sits at −100 and the hundreds at −300.
    /// </summary>
    static NbrDrawLetter GetCompositeNumber_LL(int _Num)
    {
        NbrDrawLetter L = new NbrDrawLetter();

        L.m_Name = _Num.ToString();
        int Nb = Mathf.FloorToInt(Mathf.Log10(_Num))+1;
        int pow10 = 10;
        int digit = _Num % 10;
        // Each digit is below 10, so this call never recurses back here; it uses the default
        // spacings, not those of the caller.
        var DigLet = GetLetter(digit);
        L.Concat(DigLet,new Vector2 (100,0));
        int Shift = 200;
        // For 10 to 19 the spacing shrinks to 150, putting the tens "1" at −75, so it sits closer
        // to the units digit.
        if (_Num/10 == 1)
        {
            Shift = 150;
        }
        for (int d = 1; d < Nb; d++)
        {
            digit = (_Num/pow10)% 10 ;
            pow10 *= 10;
            NbrDrawLetter DigL = GetLetter(digit);
            if(d==1 && digit ==1)
            {
                DigL.SetAllStrokeColor(Color.black);
            }
            L.Concat(DigL, new Vector2(Shift/2-Shift*d, 0));
        }
         

        return L;
    }
    #endregion
}
