/*
 * Shows a diamond in one of its display states by switching two sprite renderers, several particle
 * systems, a pulse effect and the scale of the transform. State changes are found by polling:
 * Update compares state with stateOld and calls UpdateState(true), which applies the visuals and
 * then records stateOld. Start fills in any missing references by child path, stores the starting
 * scale, applies the current state once and subscribes to touch-up. OnEnable reapplies the state
 * only after Start has run. Touching a diamond whose state is at or above Achieved in enum order
 * restarts its explosion.
 */
using UnityEngine;
using TalreLin.BigNumbers.Utilities;
using TalreLin.BigNumbers.Core.Animation;
using TalreLin.BigNumbers.Sound;

namespace TalreLin.BigNumbers.Core.Models.Diamonds
{
public class Diamond : MonoBehaviour
{
	[SerializeField]
	private DiamondState state; 
	/// <summary>
	/// The last state applied by UpdateState. Setting it through StateOld to anything other than
	/// state makes Update reapply the visuals on the next frame.
	/// </summary>
	private DiamondState stateOld;
	
	[SerializeField]
	private ParticleSystem shining;
	[SerializeField]
	private ParticleSystem glow;
	[SerializeField]
	private ParticleSystem beam;
	[SerializeField]
	private ParticleSystem explosion;
	[SerializeField]
	private ParticleSystem explosionRing;
	
	[SerializeField]
	private SpriteRenderer achieved;
	[SerializeField]
	private SpriteRenderer unachieved;
	
	[SerializeField]
	private SpritePulsion pulsion;
	
	[SerializeField]
	public float unachievedAlphaMax = 0.7f;
	[SerializeField]
	public float unachievedAlphaMin = 0.3f;
	[SerializeField]
	public float unachievedPulsionDuration = 1.0f;

	[SerializeField]
	public bool animatePulsion = false;

	[SerializeField]
	public bool respectOriginalSize = false;

	[SerializeField]
	public bool resetOriginalSize = true;
	
	/// <summary>
	/// Set at the end of Start. Unity calls OnEnable before Start on the first enable, so this
	/// keeps UpdateState from running before the references below are resolved.
	/// </summary>
	private bool initialized = false;
	/// <summary>
	/// The scale the object had in Start. The Achievable and Unachieved states restore it when
	/// resetOriginalSize is set.
	/// </summary>
	private Vector3 notAchievedSize;

    /* If respectOriginalSize is false, the Diamond will be forced to size Vector3.one. */
	
	public DiamondState State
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
	
	public DiamondState StateOld
	{
		get
		{
			return stateOld;
		}
		
		set
		{
			stateOld = value;
		}
	}
	
	public ParticleSystem Beam
	{
		get
		{
			return beam;
		}
	}
	
	public ParticleSystem Explosion
	{
		get
		{
			return explosion;
		}
	}
	
	public ParticleSystem ExplosionRing
	{
		get
		{
			return explosionRing;
		}
	}
	
	public void Start()
	{
		// Captured first, before UpdateState can force the scale to one.
		notAchievedSize = transform.localScale;
		// References set in the Inspector take priority, and the child paths are only a fallback.
		// explosionRing is not resolved here; ExplodeSafe looks it up by name instead.
		achieved = achieved == null ? transform.Find("Rock/Achieved").GetComponent<SpriteRenderer>() : achieved;
		unachieved = unachieved == null ? transform.Find("Rock/Unachieved").GetComponent<SpriteRenderer>() : unachieved;
		shining = shining == null ? transform.Find("Rock/Shining").GetComponent<ParticleSystem>() : shining;
		glow = glow == null ? transform.Find("Rock/Glow").GetComponent<ParticleSystem>() : glow;
		beam = beam == null ? transform.Find("Rock/Beam").GetComponent<ParticleSystem>() : beam;
		explosion = explosion == null ? transform.Find("Explosion").GetComponent<ParticleSystem>() : explosion;
		pulsion = pulsion == null ? this.GetComponentInChildren<SpritePulsion>(true) : pulsion;
		
		// Called with changed left false, so the NextAchieved sound does not play when the object
		// starts.
		UpdateState();
		
		GetComponent<Touchable>().OnTouchUpEvent += Diamond_OnClicked;
		
		initialized = true;
	}

	private void Diamond_OnClicked(Touchable touchable)
	{
		if (state >= DiamondState.Achieved)
		{
			ExplodeSafe();
		}
	}
	
	public void OnEnable()
	{
		if (initialized)
		{
			UpdateState();
		}
	}
	
	public void Update()
	{
		if (state != stateOld)
		{
			UpdateState(true);
		}
	}
	
	/// <summary>
	/// changed only decides whether NextAchieved plays its sound. stateOld is updated at the end
	/// for every value, including states that fall into default.
	/// </summary>
	public void UpdateState(bool changed = false)
	{
		switch (state)
		{
		case DiamondState.Achieved:
		{
			if (!achieved.gameObject.activeInHierarchy)
			{
				achieved.gameObject.SetActive(true);
			}
			if (!unachieved.gameObject.activeInHierarchy)
			{
				achieved.gameObject.SetActive(true);
			}
				
			pulsion.pulsionOld = true;
			pulsion.Depulse(true, true);
			
			if (!glow.isPlaying)
			{
				glow.Play();
			}
			if (!shining.isPlaying)
			{
				shining.Play();
			}
			
			beam.Stop();
			
			// Unless respectOriginalSize is set, reaching this state forces the scale to (1,1,1).
			if (!respectOriginalSize)
			{
				transform.localScale = new Vector3((float) 1.0, (float) 1.0, (float) 1.0);
			}
			
			break;
		}
		case DiamondState.NextAchieved:
		{
			if (!glow.isPlaying)
			{
				glow.Play();
			}
			if (!shining.isPlaying)
			{
				shining.Play();
			}
			if (!beam.isPlaying)
			{
				beam.Play();
				// The sound plays only when the beam was not already running and the call comes
				// from a detected state change. This prevents a replay each time the object is
				// re-enabled.
				if (changed)
				{
					SoundMgr.PlaySoundOnCam("Sound/CaveBuyDiam", 0.4f);
				}
			}
			if (!achieved.gameObject.activeInHierarchy)
			{
				achieved.gameObject.SetActive(true);
			}
			if (!unachieved.gameObject.activeInHierarchy)
			{
				achieved.gameObject.SetActive(true);
			}
			
			pulsion.pulsionOld = true;
			pulsion.Depulse(true, true);
			
			if (!respectOriginalSize)
			{
				transform.localScale = new Vector3((float) 1.0, (float) 1.0, (float) 1.0);
			}
			
			break;
		}
		case DiamondState.Achievable:
		{
			glow.Stop();
			shining.Stop();
			beam.Stop();
			
			if (!achieved.gameObject.activeInHierarchy)
			{
				achieved.gameObject.SetActive(true);
			}
			if (!unachieved.gameObject.activeInHierarchy)
			{
				unachieved.gameObject.SetActive(true);
			}
			
			// With animatePulsion set, the alpha pulses between unachievedAlphaMin and
			// unachievedAlphaMax over unachievedPulsionDuration. Without it, the achieved sprite
			// is hidden so only the unachieved one shows.
			if (animatePulsion)
			{
				pulsion.pulsionOld = false;
				pulsion.Pulse(unachievedAlphaMin, unachievedAlphaMax, unachievedPulsionDuration);
			}
			else if (achieved.gameObject.activeInHierarchy)
			{
				achieved.gameObject.SetActive(false);
			}
			
			// resetOriginalSize takes precedence over respectOriginalSize. If both are true, the
			// scale goes back to notAchievedSize. If both are false, the scale becomes (1,1,1).
			if (resetOriginalSize)
			{
				transform.localScale = notAchievedSize;
			}
			else if (!respectOriginalSize)
			{
				transform.localScale = new Vector3((float) 1.0, (float) 1.0, (float) 1.0);
			}
			
			break;
		}
		case DiamondState.Unachieved:
		{
			glow.Stop();
			shining.Stop();
			beam.Stop();
			
			achieved.gameObject.SetActive(false);
			unachieved.gameObject.SetActive(true);
			
			pulsion.fadeOut = false;
			pulsion.fadeOutDeactivation = false;
			pulsion.pulsionOld = true;
			pulsion.Depulse(false, false);
			
			if (resetOriginalSize)
			{
				transform.localScale = notAchievedSize;
			}
			
			break;
		}
		default:
		{
			break;
		}
		}
		stateOld = state;
	}
	
	public void Explode()
	{
		explosion.Play();
		SoundMgr.PlaySoundOnCam("Sound/DiamantGoToConstellation", 0.4f);
	}
	
	/// <summary>
	/// Stop(true) also stops the child systems, so Explode restarts the explosion from its
	/// beginning on every tap. ExplosionRing is looked up by name on each call, and if it is absent
	/// that step is skipped.
	/// </summary>
	public void ExplodeSafe()
	{
		explosion.Stop(true);
		if (transform.Find("ExplosionRing") != null)
		{
			transform.Find("ExplosionRing").GetComponent<ParticleSystem>().Stop();
		}
		Explode();
	}
}
}
