/*
 * Touch button that toggles the basket's visualization mode and gives a short shrink-and-return
 * scale as feedback.
 */
using UnityEngine;

using VALROVIA.NumberSentenceToSpeech;

using TalreLin.BigNumbers.Actions;
using TalreLin.BigNumbers.App;
using TalreLin.BigNumbers.Core.Progression;
using TalreLin.BigNumbers.Utilities;
using Zenject;

namespace TalreLin.BigNumbers.Core.Basket
{
	public class BkButtonVisuMode : Touchable
	{
		public GameObject m_Fond;
		public GameObject m_IconResource;
		public GameObject m_Letter;

		/// <summary>
		/// Both times start in the past, so no bounce runs before StartBouncing.
		/// </summary>
		float m_BounceStartTime = -2f;
		float m_BounceEndTime = -1f;
		BkBasket.VisuMode m_CurrentMode;
		
		// Use this for initialization
		void Start ()
		{
		
		}

		// Update is called once per frame
		void Update ()
		{
			// prevent first init here we really need to init at start of the game
			if(!ScTreasure.Inst.m_GameIsStarted)
				return;
  
  			UpdateBounce();
		}

 		/// <summary>
 		/// Acts only while the background is active: it toggles the mode, refreshes the children
 		/// and bounces for 0.25 s.
 		/// </summary>
 		public override void OnTouchUp()
  		{
			base.OnTouchUp();
			if(m_Fond.activeSelf)
			{
				BkBasket.Inst.ToggleVisuMode();
				SetVisible(true);
				StartBouncing(0.25f);
			}
  		}
  		
  		public void SetVisible(bool _b)
  		{
  			_b = false;
  			m_Fond.SetActive(_b);
  			m_IconResource.SetActive(false);
  			m_Letter.SetActive(false);
  			if(_b){
				if(BkBasket.Inst.GetVisuMode() == BkBasket.VisuMode.ShowCard)
				{
					m_IconResource.SetActive(true);
				}
				else//showElt
				{
					m_Letter.SetActive(true);
				}
					
  			}
  		}
  		
  		public void StartBouncing(float _HowLong)
  		{
    		m_BounceStartTime = Time.time;
    		m_BounceEndTime = Time.time + _HowLong; 
  		}
  		
  		/// <summary>
  		/// Bouncing starts only after the basket was opened once. The scale is 1 - p(1 - p) over
  		/// the progress p, dipping to 0.75 at mid-window and returning to 1; outside the window the
  		/// scale is reset to one.
  		/// </summary>
  		void UpdateBounce()
  		{
    		if(!BkBasket.Inst.m_WasOpenOnce) 
      			return;
      			
    		if(Time.time < m_BounceEndTime)
    		{
      			float lBouncePercent = (Time.time - m_BounceStartTime) / (m_BounceEndTime - m_BounceStartTime);
      			lBouncePercent = Mathf.Clamp01(lBouncePercent);
      			float lBounceValue = 1.0f - lBouncePercent * (1.0f - lBouncePercent) * 1.0f;
      			Vector3 lNewScale = new Vector3(lBounceValue,lBounceValue,1.0f);
      			transform.localScale = lNewScale;
    		}
    		else
    		{
      			transform.localScale = Vector3.one;
    		}
  		}
	}
}
