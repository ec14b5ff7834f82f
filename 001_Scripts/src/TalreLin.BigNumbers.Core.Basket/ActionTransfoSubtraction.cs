/*
 * Animates taking one from the higher column of a transformer for a subtraction. The high tray's
 * card is lowered, a "1" card flies into the transformer and then on to the low tray, and the low
 * tray's card gets ten added. The constructor does all setup and sets tray flags that the card
 * sums read later. Update_LL runs two tracks side by side. m_StepMoveOne covers the flight: 0 to
 * the transformer, 1 to the low tray, 2 done. m_Step covers a 2 s cross-fade from the old card to
 * the 1 card, and the action ends when both tracks are done.
 */
using UnityEngine;
using TalreLin.BigNumbers.Actions;
using TalreLin.BigNumbers.Maths;

namespace TalreLin.BigNumbers.Core.Basket
{
	public class ActionTransfoSubtraction : ActionBase
	{
		// SyncUp
		int				m_Step;
		int				m_StepMoveOne;

		// data
		float			StartTime = 0;	// time at action start
		float			m_Duration = 0.8f;


		BkLevel			m_Level;
		BkTransfo2		m_Transfo;
		BkTray			m_Tray;
		Vector3			Decal;


		// for tween change card
		SpriteRenderer[]	ASprite_OldCard;
		SpriteRenderer[]	ASprite_TheOne;
		GameObject			GOTheOne;
		Vector3				P_TheOne;

		// for tween move
		ActionInterpolate	m_ActionX = null;
		ActionInterpolate	m_ActionY = null;
		ActionInterpolate	m_ActionZ = null;
		ActionInterpolate	m_ActionS = null;
		Vector3				StartPos;
		Vector3				EndPos;
		float				StartScale;
		float				EndScale;

		// Constructor
		public ActionTransfoSubtraction(BkLevel _Level,BkTransfo2 transf)
		{
			m_Level = _Level;
			m_Transfo = transf;

			m_Step = 0;
			m_StepMoveOne = 0;
			// A third of a column width to the side. Half of it shifts the landing spot beside the
			// low tray.
			Decal = new Vector3(m_Level.GetCollumnWidth()/3,0,0);

			// get first tray
			m_Tray = m_Level.m_TrayMgr.GetTray(transf.m_ColumnPowerHigh,0);
			m_Tray.carryHasBeenUsed = true;

			// create a Card gameObject
			GameObject	GONewCard = GameObject.Instantiate(m_Tray.cardGameObject);
			GONewCard.transform.parent = m_Tray.cardGameObject.transform.parent;
			Vector3 CardPos = m_Tray.cardGameObject.transform.position;
			CardPos.z--;
			GONewCard.transform.position = CardPos;

			// change card content of first tray
			int D = (m_Tray.itemManager.CountNbItem()-1 + 10) % 10;
			if (m_Tray.carryHasAddedTen && D<9)
			{
				D+=10;
			}
			m_Tray.ChangeCardTo(D);

			// add the one that moves
			GOTheOne = m_Tray.CreateCard(1);
			P_TheOne = GOTheOne.transform.localPosition;

			// get grahisc children
			ASprite_OldCard = GONewCard.GetComponentsInChildren<SpriteRenderer>(true);
			ASprite_TheOne = GOTheOne.GetComponentsInChildren<SpriteRenderer>(true);

			// prepare move Step 0
			Prepare_StepMoveOne0();

			// force add ten to second card
			m_Level.m_TrayMgr.GetTray(transf.m_ColumnPowerLow,0).carryHasAddedTen = true;
		}

		public override void StartAction()
		{
			StartTime = Time.time;	// time at action start

			// The 1 card starts invisible and is faded in by Update_StepChangeFirstCard.
			for (int i=0 ; i<ASprite_TheOne.Length ; i++)
			{
				Color col = ASprite_TheOne[i].color;
				col.a = 0;
				ASprite_TheOne[i].color = col;
			}
		}

		public override bool Update_LL()
		{
			// update move one
			if (m_StepMoveOne==0)
			{
				if (!Update_StepMoveOne(0)) m_StepMoveOne++;
			}
			else if (m_StepMoveOne==1)
			{
				if (!Update_StepMoveOne(1))
				{
					// destroy GORef
					GameObject.Destroy(GOTheOne);

					// add 10 to second card
					AddTenToLowCard();

					m_StepMoveOne++;
				}
			}


			// update Card Changing
			if (m_Step==0)
			{
				if (!Update_StepChangeFirstCard()) m_Step++;
			}

			// Keeps running until the flight has finished both legs and the fade is done.
			return m_StepMoveOne<2 || m_Step==0;
		}


		// After move of one
		void Prepare_StepMoveOne0()
		{
			// First leg: from the high tray to one unit below the transformer in z, growing to
			// three times its inner radius. Each axis eases differently over m_Duration.
			StartPos = m_Tray.gameObject.transform.position;
			EndPos = m_Transfo.GetPos();
			EndPos.z--;
			StartScale = GOTheOne.transform.localScale.x;
			EndScale = m_Transfo.m_RadiusInt*3;
			m_ActionX = new ActionInterpolate(InterpolateFct.Equations.BackEaseIn,StartPos.x,EndPos.x,m_Duration);
			m_ActionY = new ActionInterpolate(InterpolateFct.Equations.QuadEaseInOut, StartPos.y,EndPos.y,m_Duration);
			m_ActionZ = new ActionInterpolate(InterpolateFct.Equations.QuadEaseOut,   StartPos.z,EndPos.z,m_Duration);
			m_ActionS = new ActionInterpolate(InterpolateFct.Equations.QuadEaseOut,   StartScale,EndScale,m_Duration);
			m_ActionX.StartAction();
			m_ActionY.StartAction();
			m_ActionZ.StartAction();
			m_ActionS.StartAction();
		}


		// Go to second tray
		void Prepare_StepMoveOne1()
		{
			// Second leg starts wherever the card is now. It ends at the low tray shifted by half
			// Decal, at the same z, and at 0.9 of the high tray's scale.
			StartPos = GOTheOne.transform.position;
			BkTray Tray = m_Level.m_TrayMgr.GetTray(m_Transfo.m_ColumnPowerLow,0);
			EndPos = Tray.gameObject.transform.position;
			EndPos -= Decal*0.5f;
			EndPos.z = StartPos.z;
			StartScale = GOTheOne.transform.localScale.x;
			EndScale = m_Tray.gameObject.transform.localScale.x*0.9f;
			m_ActionX = new ActionInterpolate(InterpolateFct.Equations.QuadEaseInOut,StartPos.x,EndPos.x,m_Duration);
			m_ActionY = new ActionInterpolate(InterpolateFct.Equations.BackEaseIn,    StartPos.y,EndPos.y,m_Duration);
			m_ActionZ = new ActionInterpolate(InterpolateFct.Equations.BackEaseIn,    StartPos.z,EndPos.z,m_Duration);
			m_ActionS = new ActionInterpolate(InterpolateFct.Equations.QuadEaseOut,    StartScale,EndScale,m_Duration);
			m_ActionX.StartAction();
			m_ActionY.StartAction();
			m_ActionZ.StartAction();
			m_ActionS.StartAction();
		}




		// increment second card content
		void AddTenToLowCard()
		{
			BkTray Tray = m_Level.m_TrayMgr.GetTray(m_Transfo.m_ColumnPowerLow,0);
			// If this tray has itself given a carry, it shows count+9 instead of count+10, and not
			// at all when empty; 3 items give 12 instead of 13.
			if (Tray.carryHasBeenUsed)
			{
				if (Tray.itemManager.CountNbItem()!=0) 
					Tray.ChangeCardTo(Tray.itemManager.CountNbItem()+9); 
			}
			else
			{
				Tray.ChangeCardTo(Tray.itemManager.CountNbItem()+10);
			}
		}




		// update move one
		bool	Update_StepMoveOne(int _Step)
		{
			// Only the x tween decides when a leg is done. The others share the same duration and
			// are updated in step.
			bool Result = m_ActionX.Update();
			m_ActionY.Update();
			m_ActionZ.Update();
			Vector3 Pos = GOTheOne.transform.position;
			Pos.x = m_ActionX.GetValue();
			Pos.y = m_ActionY.GetValue();
			Pos.z = m_ActionZ.GetValue();
			GOTheOne.transform.position = Pos;

			m_ActionS.Update();
			float Scale = m_ActionS.GetValue();
			GOTheOne.transform.localScale = new Vector3(Scale,Scale,1);

			// When the first leg ends, the second is set up at once from the card's current
			// position, so the next frame continues without a pause.
			if (!Result && _Step==0)
			{
				Prepare_StepMoveOne1();
			}
			return Result;
		}


		// update step card changing
		bool Update_StepChangeFirstCard()
		{
			// Alpha falls from 1 to 0 over two seconds from StartTime; after 0.5 s it is 0.75. The
			// 1 card's sprites get the opposite alpha.
			float Value = 1-(Time.time - StartTime)/2.0f;
			Value = Mathf.Clamp01(Value);
			for (int i=0 ; i<ASprite_OldCard.Length ; i++)
			{
				Color col = ASprite_OldCard[i].color;
				col.a = Value;
				ASprite_OldCard[i].color = col;
				col.a = 1-Value;
				if (i<ASprite_TheOne.Length && ASprite_TheOne[i]!=null)
					ASprite_TheOne[i].color = col;
			}

			if (Value>0) return true;

			// Once the fade is done, the copy's SpriteRenderer components are destroyed.
			for (int i=0 ; i<ASprite_OldCard.Length ; i++)
			{
				GameObject.Destroy(ASprite_OldCard[i]);
			}
			return false;
		}



	}
}
