/*
 * Drives a character that has one SpriteAnimation child per state, found under "Character/<state
 * name>"; only the child for the current state is active. Update polls for state changes and
 * counts the time spent in the current state. While idling, it swaps between Idle and IdleFrontal
 * after more than 6 seconds. A click plays a reaction sound chosen by the current state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TalreLin.BigNumbers.Utilities;
using TalreLin.BigNumbers.Core.Animation;
using TalreLin.BigNumbers.Sound;

namespace TalreLin.BigNumbers.Core.Models.Diamonds
{
public class DiamondAubergine : MonoBehaviour
{
	[SerializeField]
	private DiamondAubergineState state; 
	/// <summary>
	/// The last state applied by UpdateState; Update compares it with state to detect a change.
	/// </summary>
	private DiamondAubergineState stateOld;
	
	[SerializeField]
	private Animator animator;

	[SerializeField]
	private Transform diamondContainer;

	[SerializeField]
	private Transform bubbleContainer;

	public Transform DiamondContainer
	{
		get
		{
			return diamondContainer;
		}
	}	

	public Transform BubbleContainer
	{
		get
		{
			return bubbleContainer;
		}
	}	
	
	/// <summary>
	/// Filled in Start. UpdateState indexes every state except None, so each of them must have been
	/// found there. A state that was only logged as missing would fail the lookup later.
	/// </summary>
	private Dictionary<DiamondAubergineState, SpriteAnimation> animationStates = new Dictionary<DiamondAubergineState, SpriteAnimation>();

	public DiamondAubergineState State
	{
		get
		{
			return state;
		}
		
		set
		{
			state = value;
		}
	}
	
	private float elapsed;
	
	public float Elapsed
	{
		get
		{
			return elapsed;
		}
	}
	
	public void Start()
	{
		// The child name comes from the enum value's name. For example, Idle is looked up at
		// "Character/Idle".
		foreach (DiamondAubergineState tState in Enum.GetValues(typeof (DiamondAubergineState)))
		{
			if (tState != DiamondAubergineState.None)
			{
				Transform animationTransform = this.transform.Find(("Character/" + tState));
				if ((animationTransform != null) && (animationTransform.GetComponent<SpriteAnimation>() != null))
				{
					animationStates[tState] = animationTransform.GetComponent<SpriteAnimation>();
				}
				else
				{
					Debug.LogError(("Mission sprite animation component " + tState));
				}
			}
		}
		// Only diamondContainer has a fallback lookup; bubbleContainer must be assigned in the
		// Inspector.
		diamondContainer = diamondContainer == null ? transform.Find("DiamondContainer") : diamondContainer;
		
		if (animator == null)
		{
			Debug.LogError("Missing DiamondDecor animator reference");
		}
		
		GetComponent<Touchable>().OnClicked += DiamondAubergine_OnClicked;
	}

	private void DiamondAubergine_OnClicked(Touchable touchable)
	{
		switch (state)
		{
		case DiamondAubergineState.None:
		case DiamondAubergineState.Idle:
		case DiamondAubergineState.IdleFrontal:
		{
			// The integer Range excludes its upper bound, so r is 0, 1 or 2, and each of the three
			// sounds is equally likely.
			int r = UnityEngine.Random.Range(0, 3);
			switch (r)
			{
			case 0:
			{
				SoundMgr.PlaySoundOnCam("Sound/Characters/NOOM 07_REAC 02", 1f);
				break;
			}
			case 1:
			{
				SoundMgr.PlaySoundOnCam("Sound/Characters/NOOM 07_REAC 03", 1f);
				break;
			}
			case 2:
			{
				SoundMgr.PlaySoundOnCam("Sound/Characters/NOOM 07_REAC 06", 1f);
				break;
			}
			}
			break;
		}
		case DiamondAubergineState.HoldDiamond:
		{
			SoundMgr.PlaySoundOnCam("Sound/Characters/NOOM 07_REAC 04", 1f);
			break;
		}
		case DiamondAubergineState.VeryHappy:
		case DiamondAubergineState.Happy:
		{
			SoundMgr.PlaySoundOnCam("Sound/Characters/NOOM 07_REAC 01", 1f);
			break;
		}
		}
	}

	public void Update()
	{
		if (state != stateOld)
		{
			UpdateState();
		}
		
		// elapsed is reset by UpdateState on each change. Example: after 6.01 seconds in Idle the
		// state becomes IdleFrontal. On the next frame Update sees the change and resets elapsed
		// to 0, so the two idle poses alternate about every 6 seconds.
		elapsed += Time.deltaTime;
		
		if (state == DiamondAubergineState.Idle || state == DiamondAubergineState.IdleFrontal)
		{
			if (elapsed > 6.0f)
			{
				if (state == DiamondAubergineState.Idle)
				{
					state = DiamondAubergineState.IdleFrontal;
				}
				else
				{
					state = DiamondAubergineState.Idle;
				}
			}
		}
	}
	
	private void UpdateState()
	{
		// Update only calls this method when the state has changed, so elapsed restarts on every
		// transition.
		if (state != stateOld)
		{
			elapsed = 0.0f;
		}
		
		foreach (DiamondAubergineState tState in Enum.GetValues(typeof (DiamondAubergineState)))
		{
			if (tState != DiamondAubergineState.None)
			{
				SpriteAnimation animation = animationStates[tState];
				if (tState == state)
				{
					animation.gameObject.SetActive(true);
					
					// The animator bool follows the active state: it is true only while in
					// VeryHappy.
					if (state == DiamondAubergineState.VeryHappy)
					{
						animator.SetBool("AubergineVeryHappy", true);
					}
					else
					{
						animator.SetBool("AubergineVeryHappy", false);
					}
					
					if (state == DiamondAubergineState.HoldDiamond && GetSpriteAnimation(state).Frame == 0 )
					{
					}
				}
				else
				{
					animation.gameObject.SetActive(false);
				}
			}
		}
		
		stateOld = state;
	}

	/// <summary>
	/// Returns null for None and for any value ordered at or below it. Any other value is a
	/// dictionary lookup that needs Start to have run first.
	/// </summary>
	public SpriteAnimation GetSpriteAnimation(DiamondAubergineState state)
	{
		if (state > DiamondAubergineState.None)
		{
			return animationStates[state];
		}
		return null;
	}	
}
}
