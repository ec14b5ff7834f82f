/*
 * Runs a fisherman generator as a state machine: waiting, ready to catch, caught, going to sleep,
 * sleeping. LogicUpdate advances the simulation. It random-walks a catch percentage at 2.5 steps
 * per second and switches to ICanGetIt once the percentage reaches the threshold. A touch in that
 * state spawns a fish that flies to the fish counter. ManualUpdate runs each frame and handles the
 * animator, throttled sounds, the gauge and the finger hint. m_FisherStatePrec is shared between
 * the two loops: any value other than None means an animator update is pending.
 */
using System;
using UnityEngine;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Sound;
using TalreLin.BigNumbers.Actions;

namespace TalreLin.BigNumbers.Core.Models.Fishes
{
public class FishGeneratorFisherman : GeneratorBase
{
	public enum FisherState
	{
		Waiting = 0,
		ICanGetIt = 1,
		GotIt = 2,
		GoToSleep = 3,
		Sleeping = 4,
		None = 5,
	}

	public FishGeneratorFisherman.FisherState m_FisherState;

	/// <summary>
	/// Set by SetFisherState to the state being left. ManualUpdate treats any value other than None
	/// as a pending animator transition and clears it back to None.
	/// </summary>
	public FishGeneratorFisherman.FisherState m_FisherStatePrec = FishGeneratorFisherman.FisherState.None;

	public float m_PercentGotIt = 0.5f;

	public float m_PercentGotIt_Start = 0.5f;

	/// <summary>
	/// The gauge is drawn as m_PercentGotIt divided by this value. It therefore reads full at 0.89
	/// and not at 1.
	/// </summary>
	public float m_PercentThresholdGotIt = 0.89f;

	public float m_StartStateTime;

	/// <summary>
	/// Time since the last state change, reset by SetFisherState. In Waiting and ICanGetIt it also
	/// banks the leftover time that has not yet been turned into a percentage step.
	/// </summary>
	public TimeSpan m_UpdatePercentTimeSpan;

	private int LastSourceUsed = -1;

	private Animator m_Animator;

	private GameObject m_GOChapeaux;

	private GameObject m_GOCasquette;

	private GameObject m_GOPaille;

	private GameObject m_GOBob;

	private GameObject m_GOVeston;

	public FishFXFil m_FishFXFil;

	/// <summary>
	/// Static, so the sleep and bite sounds are throttled across all fishermen together.
	/// </summary>
	public static float m_LastSoundFisherSleep;

	public static float m_LastSoundFisherICanGetIt;

	public GameObject m_FingerUP;

	public GameObject m_FingerDown;

	private bool m_DoFinger;

	private float m_StartFinger;

	public override void LogicUpdate(TimeSpan _TS)
	{
		// Time is accumulated even while the generator is not Opened. The next SetFisherState
		// clears it.
		m_UpdatePercentTimeSpan += _TS;
		
		if (m_Logic.m_State != GeneratorBase.State.Opened)
			return;
			
		if (m_FisherState == FishGeneratorFisherman.FisherState.Waiting || m_FisherState == FishGeneratorFisherman.FisherState.ICanGetIt)
		{
			// One step per 0.4 seconds, with the remainder carried over. Example: 1.0 second gives
			// 2 steps, 0.8 seconds is subtracted, and 0.2 seconds carries forward. The cap applies
			// after the subtraction, so after a 100-second gap only 20 of the 250 steps run and
			// the rest of that time is dropped.
			int num = Mathf.FloorToInt((float)(this.m_UpdatePercentTimeSpan.TotalSeconds * 2.5));
			this.m_UpdatePercentTimeSpan = this.m_UpdatePercentTimeSpan.Subtract(TimeSpan.FromSeconds((double)((float)num * 1f / 2.5f)));

			if (num > 20) num = 20;
			for (int i = 0; i < num; i++)
				UpdatePercentGotItOnce();
			
			if (m_PercentGotIt >= m_PercentThresholdGotIt)
			{
				if (m_FisherState != FishGeneratorFisherman.FisherState.ICanGetIt)
				{
					SetFisherState(FishGeneratorFisherman.FisherState.ICanGetIt);
				}
			}
			else if (m_FisherState != FishGeneratorFisherman.FisherState.Waiting)
			{
				SetFisherState(FishGeneratorFisherman.FisherState.Waiting);
			}
		}
		
		// These timers measure time since entering the state, because SetFisherState resets the
		// span. GotIt and GoToSleep each last just over 2 seconds, and Sleeping lasts just over 20
		// seconds.
		if (m_FisherState == FishGeneratorFisherman.FisherState.GotIt && this.m_UpdatePercentTimeSpan.TotalSeconds > 2.0)
		{
			m_PercentGotIt = m_PercentGotIt_Start;
			// The integer Range(0, 2) gives 0 or 1, so after a catch the fisherman goes back to
			// waiting or to sleep with equal chance.
			if (UnityEngine.Random.Range(0, 2) > 0)
			{
				SetFisherState(FishGeneratorFisherman.FisherState.Waiting);
			}
			else
			{
				SetFisherState(FishGeneratorFisherman.FisherState.GoToSleep);
			}
		}
		
		if (m_FisherState == FishGeneratorFisherman.FisherState.GoToSleep && this.m_UpdatePercentTimeSpan.TotalSeconds > 2.0)
		{
			SetFisherState(FishGeneratorFisherman.FisherState.Sleeping);
		}
		
		if (m_FisherState == FishGeneratorFisherman.FisherState.Sleeping && this.m_UpdatePercentTimeSpan.TotalSeconds > 20.0)
		{
			SetFisherState(FishGeneratorFisherman.FisherState.Waiting);
		}
		
		if (m_FisherState == FishGeneratorFisherman.FisherState.None)
		{
			// Prec is overwritten with Sleeping after the switch so ManualUpdate sees a pending
			// change. The Waiting branch then fires GoIdle.
			SetFisherState(FishGeneratorFisherman.FisherState.Waiting);
			m_FisherStatePrec = FishGeneratorFisherman.FisherState.Sleeping;
		}
	}

	public void SetFisherState(FishGeneratorFisherman.FisherState _FisherState)
	{
		m_StartStateTime = Time.time;
		m_UpdatePercentTimeSpan = new TimeSpan(0L);
		m_FisherStatePrec = m_FisherState;
		m_FisherState = _FisherState;
	}

	private void UpdatePercentGotItOnce()
	{
		// Range(0, 10) gives 0 to 9, and 6 of those 10 values are at or below 5. Each step
		// therefore goes up 0.05 with a 60% chance and down with a 40% chance, an average drift of
		// +0.01, clamped to the range 0 to 1.
		if (UnityEngine.Random.Range(0, 10) <= 5)
		{
			m_PercentGotIt += 0.05f;
		}
		else
		{
			m_PercentGotIt -= 0.05f;
		}
		m_PercentGotIt = Mathf.Clamp01(m_PercentGotIt);
	}

	public override void StartStateOpened()
	{
		base.StartStateOpened();
		SetFisherState(FishGeneratorFisherman.FisherState.Waiting);
		ChangeFisherAnimatorState();
	}

	public override void ManualStart()
	{
		base.ManualStart();
		// Unity's object-to-bool conversion skips this when the gauge is missing or destroyed.
		if (this.MAutoGauge)
		{
			MAutoGauge.IsFisher = true;
		}
		
		// Range(0, 7) gives 0 to 6. Example: 5 shows the casquette (5 % 4 == 1) plus the veston, 4
		// shows only the veston, and 0 shows nothing.
		SelectChapeau(UnityEngine.Random.Range(0, 7));
		this.m_Animator = base.transform.GetComponentInChildren<Animator>(true);
		
		SetFingerState(0);
	}

	public override void EnterStage()
	{
		if (m_Logic.m_State == GeneratorBase.State.Opened)
		{
			// Plays animator states directly rather than using triggers. This snaps the visuals to
			// the current state on re-entry, because triggers only fire while the Fish stage is
			// current.
			ForceVisualFisherState(m_FisherState);
		}
	}

	public override void ManualUpdate()
	{
		base.ManualUpdate();
		
		if (m_FisherStatePrec != FishGeneratorFisherman.FisherState.None)
		{
			ChangeFisherAnimatorState();
			m_FisherStatePrec = FishGeneratorFisherman.FisherState.None;
		}
		
		// At most once every 5 seconds across all fishermen, and not while the basket is open.
		if (m_FisherState == FishGeneratorFisherman.FisherState.Sleeping && UnityEngine.Time.time - m_LastSoundFisherSleep >= 5f && !BkBasket.Inst.m_IsOpen)
		{
			SoundMgr.PlaySoundOnCam("Sound/FishSleep", 0.4f);
			m_LastSoundFisherSleep = UnityEngine.Time.time;
		}
		
		if (m_FisherState == FishGeneratorFisherman.FisherState.ICanGetIt && UnityEngine.Time.time - m_LastSoundFisherICanGetIt >= 2.5f && !BkBasket.Inst.m_IsOpen)
		{
			SoundMgr.PlaySoundOnCam("Sound/FishCaMord", 0.4f);
			m_LastSoundFisherICanGetIt = UnityEngine.Time.time;
		}
		
		if (m_Logic.m_State == GeneratorBase.State.Opened && (m_FisherState == FishGeneratorFisherman.FisherState.Waiting || m_FisherState == FishGeneratorFisherman.FisherState.ICanGetIt))
		{
			MAutoGauge.gameObject.SetActive(true);
			// Example: a percentage of 0.445 gives 0.5. Values above the threshold give more than
			// 1, such as 1.0 / 0.89 ≈ 1.12.
			MAutoGauge.SetPercent(m_PercentGotIt / m_PercentThresholdGotIt);
			
			// The gauge is grey while filling and turns white once a catch is possible.
			Color THolo = new Color(0.7f, 0.7f, 0.7f);
			if (m_PercentGotIt >= m_PercentThresholdGotIt)
			{
				THolo = Color.white;
			}
			MAutoGauge.SetJaugeColor(THolo);
		}
		else
		{
			MAutoGauge.gameObject.SetActive(false);
		}

		
		if (m_Logic.m_State == GeneratorBase.State.Opened && m_FisherState == FishGeneratorFisherman.FisherState.ICanGetIt)
		{
			if (m_DoFinger)
			{
				if (Time.time - m_StartFinger > 5.0f)
				{
					// After 5 seconds of a full gauge, the finger alternates every half second.
					// Example: 5.3 seconds gives floor(10.6) = 10, which is even, so the up finger
					// shows. 5.6 seconds gives 11, so the down finger shows.
					int which = Mathf.FloorToInt((Time.time - m_StartFinger) * 2.0f) % 2;
					SetFingerState(which + 1);
				}
			}
			else
			{
				// Once set, m_DoFinger stays true until the state leaves ICanGetIt or the stage
				// closes, even if the percentage later drops.
				if (m_PercentGotIt >= 0.990f) //Equal a full gauge.
				{
					m_DoFinger = true;
					m_StartFinger = Time.time;
				}
				else
				{
					m_DoFinger = false;
				}
				SetFingerState(0);
			}
		}
		else
		{
			m_DoFinger = false;
			SetFingerState(0);
		}
	}
	
	/// <summary>
	/// 0 hides both fingers, 1 shows the up finger, 2 shows the down finger, and any other value
	/// hides both.
	/// </summary>
	private void SetFingerState(int which)
	{
		m_FingerUP.SetActive(false);
		m_FingerDown.SetActive(false);
		if (which == 1) m_FingerUP.SetActive(true);
		if (which == 2) m_FingerDown.SetActive(true);
	}

	public override void Child_OnTouchUp(string TouchedObjectName)
	{
		if (m_FisherState == FishGeneratorFisherman.FisherState.ICanGetIt)
		{
			// The state changes before the fish is created, so further touches do nothing until
			// the next ICanGetIt. The fish starts hidden with physics off. The action series waits
			// 0.2 seconds, then shows the fish and adds one to the counter, then moves the fish to
			// the counter.
			SetFisherState(FishGeneratorFisherman.FisherState.GotIt);
			ModelBase fishModel = ModelBank.GetModel(Model.Fish);
			Vector3 position = new Vector3(1.5f, -2f, -0.1f);
			FishItem fish = (FishItem)fishModel.CreateItem(base.gameObject, position, 0, ItemBase.ModelType.Positiv);
			fish.ActivatePhysic(false);
			fish.gameObject.SetActive(false);
			
			BkCounter Counter = BkCounterMgr.Inst.GetCounter(Model.Fish);
			
			ActionSerie a = new ActionSerie();
			a.AddAction(new ActionWait(0.2f));
			ActionDelegate a2 = new ActionDelegate();
			a2.StartActionEvent += delegate
			{
				fish.gameObject.SetActive(true);
				Counter.AddNbUnknown(1, 0);
			};
			a.AddAction(a2);
			ActionGoToCounter a3 = new ActionGoToCounter(fish, Counter, false, 1);
			fish.m_AlreadyClicked = true;
			a.AddAction(a3);
			
			BkBasket.Inst.MActionManager.Add(a);
		}
		// The base handler runs for every touch, whatever the fisher state.
		base.Child_OnTouchUp(TouchedObjectName);
	}

	private void SelectChapeau(int which)
	{
		if (this.m_GOChapeaux == null)
		{
			m_GOChapeaux = base.gameObject.transform.Find("Opened/noom1/chapeaux").gameObject;
			m_GOCasquette = this.m_GOChapeaux.transform.Find("casquette").gameObject;
			m_GOPaille = this.m_GOChapeaux.transform.Find("chapeaupaille").gameObject;
			m_GOBob = this.m_GOChapeaux.transform.Find("bob").gameObject;
			m_GOVeston = this.m_GOChapeaux.transform.Find("veston").gameObject;
		}
		m_GOCasquette.SetActive(which % 4 == 1);
		this.m_GOPaille.SetActive(which % 4 == 2);
		this.m_GOBob.SetActive(which % 4 == 3);
		this.m_GOVeston.SetActive((which >= 4));
	}

	private void ChangeFisherAnimatorState()
	{
		// Animator triggers fire only while the Fish stage is current. The float is locked in
		// Waiting and GoToSleep and released on a catch.
		if (m_FisherState == FishGeneratorFisherman.FisherState.Waiting || m_FisherState == FishGeneratorFisherman.FisherState.GoToSleep)
		{
			if (ScTreasure.Inst.GetCurrentStage() == ScTreasure.StageChoice.Fish)
			{
				this.m_Animator.SetTrigger("GoIdle");
			}
			m_FishFXFil.BlockBouchonPosition(true);
		}
		
		if (m_FisherState == FishGeneratorFisherman.FisherState.Sleeping)
		{
			if (ScTreasure.Inst.GetCurrentStage() == ScTreasure.StageChoice.Fish)
			{
				this.m_Animator.SetTrigger("Sleep");
			}
		}

		// camord and attrape depend on the previous state. They fire only for Waiting→ICanGetIt
		// and ICanGetIt→GotIt, so a jump from any other state skips them.
		if (m_FisherStatePrec == FishGeneratorFisherman.FisherState.Waiting && m_FisherState == FishGeneratorFisherman.FisherState.ICanGetIt)
		{
			if (ScTreasure.Inst.GetCurrentStage() == ScTreasure.StageChoice.Fish)
			{
				this.m_Animator.SetTrigger("camord");
			}
		}

		if (m_FisherStatePrec == FishGeneratorFisherman.FisherState.ICanGetIt && m_FisherState == FishGeneratorFisherman.FisherState.GotIt)
		{
			if (ScTreasure.Inst.GetCurrentStage() == ScTreasure.StageChoice.Fish)
			{
				this.m_Animator.SetTrigger("attrape");
			}
			m_FishFXFil.BlockBouchonPosition(false);
		}
		
		m_FisherStatePrec = m_FisherState;
	}

	/// <summary>
	/// GotIt has no clip here and leaves the animator as it is.
	/// </summary>
	private void ForceVisualFisherState(FishGeneratorFisherman.FisherState _FisherState)
	{
		if (_FisherState == FishGeneratorFisherman.FisherState.Waiting || _FisherState == FishGeneratorFisherman.FisherState.GoToSleep)
		{
			this.m_Animator.Play("idle");
		}
		if (_FisherState == FishGeneratorFisherman.FisherState.Sleeping)
		{
			this.m_Animator.Play("dort");
		}
		if (_FisherState == FishGeneratorFisherman.FisherState.ICanGetIt)
		{
			this.m_Animator.Play("camord");
		}
	}
}
}
