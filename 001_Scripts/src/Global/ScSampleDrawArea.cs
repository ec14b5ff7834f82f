/*
 * Test scene for number tracing. Touch input and the drawing area are updated by hand each frame,
 * in that order. StartWriting takes a number typed into an input field and loads its letter shape
 * and colour into the area. It then starts the tutor.
 */
using UnityEngine;
using TalreLin.BigNumbers.App;
using TalreLin.BigNumbers.Utilities;
using UnityEngine.UI;
using Zenject;
using TalreLin.BigNumbers.Localization;
public class ScSampleDrawArea : MonoBehaviour
{
	#region Injected
	[Inject] AppPrefManager appPrefManager;
	#endregion

	private TouchableManager     mTouchableManager;
    [SerializeField]
    NbrDrawMgr m_DrawArea;

    // ==================================================================================================
    void Awake()
    {
        mTouchableManager = new TouchableManager();
        mTouchableManager.ManualStart();
    }

    // ==================================================================================================
    void Update()
    {
        mTouchableManager.ManualUpdate();
         m_DrawArea.ManualUpdate();
        // Stays true once the letter is finished, so the message repeats every frame after that.
        if (m_DrawArea.IsComplete())
        {
            Debug.Log("Finished");
        }
    }


    public void StartWriting(InputField strField)
    {
		// The language has to be set before GetLetter, because GetLetter reads the current
		// language to choose the digit shapes.
		appPrefManager.SetCurrentLanguage(TextManager.Language.Norwegian, TextManager.SubLanguage.None);
		// int.Parse throws on empty or non-numeric text.
		int Num = int.Parse(strField.text);
        Debug.Log("Writing : "+Num);
        NbrDrawLetter NewLetter = NbDrawLetterBk.GetLetter(Num);
        m_DrawArea.SetLetter(NewLetter, NoomMgr.GetNoomColor(Num),Num);
        
		m_DrawArea.StartTutor();
    }
}
