using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using TalreLin.BigNumbers.Utilities;
using TalreLin.BigNumbers.Core.Progression;
using TalreLin.BigNumbers.Core.Animation;
using TalreLin.BigNumbers.Maths;
using TalreLin.BigNumbers.Sound;

namespace TalreLin.BigNumbers.Core.House {
	/// <summary>
	///  The main house component
	/// </summary>
	public class House : MonoBehaviour {

		// Sound property
		[SerializeField] private string happyElementSound = "Sound/Characters/NOOM 05_REAC 03";
		[SerializeField] private string noomClickedSound = "Sound/Characters/NOOM 03_REAC 04";

		// General
		[SerializeField] private Transform outsideGround;
		[SerializeField] private HouseState houseState;			// The current state of the house
		[SerializeField] private HouseState houseStateOld;		// The old state of the house, used to detect changes
	
		// Noom state
		[SerializeField] private HouseNoomState noomState;		// The noom state of the house
		[SerializeField] private HouseNoomState noomStateOld;	// The noom state of the house

		// References
		[SerializeField] private Transform house;
		[SerializeField] private Transform wall;
		[SerializeField] private HouseGenerator generator;						// The House Generator
		[SerializeField] private HouseMole mole;								// The House Mole
		[SerializeField] private List<HouseElement> elements;					// The essentially collection of Items (house Element)
		[SerializeField] private ParticleSystem explosion;

		[Header("Noom State")]
		[SerializeField] private HouseElement idleElement;							// The idle item of the house
		[SerializeField] private HouseElement happyElement;                         // The happy item of the house
		[SerializeField] private float loopDuration = 20f;                          // The duration between noom animations
		[SerializeField] private float loopVariance = 5f;                           // The variance of the duration between noom animations                       
		private float elapsed;                                                      // The elapsed duration since last noom animation
		/// <summary>
		/// Stays 0 until StartTimer first runs.
		/// </summary>
		private float duration;                                                     // The duration until the next noom animation
		[SerializeField] private HouseElement currentNoomElement;					// The current noom element loop
		[SerializeField] private HouseElement currentNoomElementOld;				// The old noom element loop
		[SerializeField] private List<HouseElement> openElements;					// The currently open items
		/// <summary>
		/// Starts at -1, which no list count can equal, so the first validated Update always
		/// applies the element states.
		/// </summary>
		private int openElementsOldCount = -1;                                      // It is used to detect the changes of the open items

		[Header("Debug Controls")]
		[SerializeField] public HouseElementName SetOpenElement = HouseElementName.None;						// Debug control to toggle open items
		[SerializeField] public HouseElementName SetCloseElement = HouseElementName.None;						// Debug control to toggle closed items
		[SerializeField] public HouseElementName SetNoomElement = HouseElementName.None;						// Debug control to toggle noom action items
		[SerializeField] public HouseElementName SetMoleElement = HouseElementName.None;						// Debug control to toggle mole action items
		
		// Flags
		private bool toBuild;													// Is next to build
		[SerializeField] private bool validated = true;                         // It is set to false during debugging to skip the house logic and let you animate it
		private bool visible;
		private bool initialized;                                               // Is the house initialized. Used for visibility dispatcher triggering unknownly

		// the current noom state of the house. Set this to open a random noom animation
		public HouseNoomState NoomState {
			get { return noomState; }
			set { noomState = value; }
		}
		// The current state of the house
		public HouseState HouseState {
			get { return houseState; }
			set { houseState = value; }
		}
		
		// the dedicated happy element of the house
		public HouseElement HappyElement {
			get { return happyElement; }
		}

		// The dedicated idle element of the house
		public HouseElement IdleElement {
			get { return idleElement; }
		}
		
		// The dedicated mole element of the house
		public HouseMole Mole {
			get { return mole; }
		}

		// The dedicated generator element of the house
		public HouseGenerator Generator {
			get { return generator; }
		}

		// The house name of the house
		public string HouseName {
			get { return name; }
		}

		// The enum house name of the house
		public HouseName HouseNameEnum {
			// The GameObject name must match a HouseName value. Renaming the object also changes
			// every element lookup, since the name is the prefix.
			get { return EnumUtility.Parse<HouseName>(HouseName); }
		}

		// The visibility of the house
		public bool Visible {
			get { return visible; }
			set { visible = value; }
		}
			
		public Transform Wall {
			// Falls back to a path lookup while the serialized reference is still empty.
			get { return wall ? wall : transform.Find ("House/Wall"); }
		}

		// Noom happy sound
		public string HappyElementSound {
			get { return happyElementSound; }
		}

		public Transform OutsideGround {
			get {
				return outsideGround;
			}
		}

		public ParticleSystem Explosion {
			get {
				return explosion;
			}
		}

		public void Start() {
			// we load the items from our children in case no items where set
			elements = elements.Count > 0 ? elements : GetComponentsInChildren<HouseElement>(true).ToList();

			// Check references
			wall = wall ? wall : transform.Find ("House/Wall");
			house = house ? house : transform.Find ("House");
			mole = mole ? mole : GetComponentInChildren<HouseMole> ();
			generator = generator ? generator : GetComponentInChildren<HouseGenerator> ();
			// Requires a child named InBoxExplosion when no explosion is assigned. Otherwise the
			// lookup fails on null.
			explosion = explosion ? explosion : transform.Find ("InBoxExplosion").GetComponent<ParticleSystem> ();

			// if we have invalid item names, we won't take them
			if (!ValidateElements()) {
				CleanElements();
			}

			// we open the items that are selected in edit mode
			foreach (var element in elements) {
				// Any element whose state is not the zero value of HouseElementState counts as
				// opened in the editor.
				if (element.State > 0) {
					openElements.Add (element);
				}
				if (element.HasNoom () && element.GetComponent<Touchable> ()) {
					element.GetComponent<Touchable> ().OnTouchUpEvent += OnClicked_HouseElement;
				}
			}

			// we add the default idle and happy item, if not set yet
			if (!openElements.Contains(idleElement)) {
				openElements.Add(idleElement);
			}
			
			if (!openElements.Contains(happyElement)) {
				openElements.Add(happyElement);
			}

			// The noom state has always to trigger for the first time
			noomStateOld = noomState + 1;

			// We register our house in the progress manager
			if (HouseProgressionManager.Inst) {
				HouseProgressionManager.Inst.RegisterHouse(this);
			}
			
			UpdateHouseStateStart(true);

			// Requires a VisibilityDispatcher somewhere below the house. Because initialized is
			// set only afterwards, visibility events before that do nothing.
			GetComponentInChildren<VisibilityDispatcher>(true).onBecameInvisible += OnBecameInvisibleHandler;
			GetComponentInChildren<VisibilityDispatcher>(true).onBecameVisible += OnBecameVisibleHandler;

			initialized = true;
		}

		private void OnClicked_HouseElement (Touchable touchable) {
			HouseElement houseElement = touchable.GetComponent<HouseElement> ();
			// Clicks count only while both the element and the house are open. The new element is
			// applied in the next Update, because it then differs from currentNoomElementOld.
			if (houseElement.State == HouseElementState.Open && houseState == HouseState.Open) {
				currentNoomElement = houseElement;
				
				SoundMgr.PlaySoundOnCam (noomClickedSound, 0.4f, false);
			}
		}

		public void Update() {
			
			// A state set from outside through the property gets a full animated transition.
			// Otherwise only the pending build delay is advanced.
			if (houseState != houseStateOld) {
				UpdateHouseStateStart(true);
			} else {
				// Update the current house state every frame
				UpdateHouseState ();
			}

			if (validated) {

				// apply our debug wish
				UpdateDebugControls ();

				// Trigger updates only if we made flag movements
				if (openElements.Count != openElementsOldCount || currentNoomElement != currentNoomElementOld) {
					// Order matters: all open elements are set to Open first, closed ones to
					// Closed next, and only then can UpdateNoomElement raise the current noom
					// element to OpenNoom without being overwritten.
					UpdateOpenElements ();
					UpdateClosedElements ();
					UpdateNoomElement ();
					if (noomState == HouseNoomState.Loop) {
						StartTimer ();
					}
				}
				
				if (noomState != noomStateOld) {
					StartTimer ();
				}

				UpdateNoomState ();
				houseStateOld = houseState;
			}

			// This relies on the declaration order of HouseState: the mole is active only from
			// Opening onwards.
			mole.gameObject.SetActive(houseState >= HouseState.Opening);
		}

		public void OnEnable() {
			// Before Start has run, the references are not resolved yet. Afterwards the current
			// state is applied without animation.
			if (initialized) {
				UpdateHouseStateStart (false);
			}
		}

		public void OnDisable() {
			// Disabling an open house snaps it closed without animation, so OnEnable later
			// reapplies Closed.
			if (houseState == HouseState.Open) {
				UpdateHouseStateStart(HouseState.Closed, false);
			} 
		}

		private void OnBecameInvisibleHandler() {
			visible = false;

			// When the house goes out of view while open, it is closed without animation, so no
			// door sound or fade plays.
			if (initialized && houseState == HouseState.Open && gameObject.activeInHierarchy) {
				UpdateHouseStateStart(HouseState.Closed, false);
			}
		}

		private void OnBecameVisibleHandler () {
			visible = true;

			if (initialized && houseState == HouseState.Open && gameObject.activeInHierarchy) {
				UpdateHouseStateStart(HouseState.Open, false);
			}
		}

		// returns the corresponding generator state for the given house state
		private HouseGeneratorState GetGeneratorState(HouseState state) {
			switch(state) {
			case HouseState.Teasing:
				return HouseGeneratorState.Teasing;
			case HouseState.WaitingForBuilding:
				return HouseGeneratorState.WaitingForBuilding;
			case HouseState.Building:
				return HouseGeneratorState.Building;
			case HouseState.WaitingForOpening:
				return HouseGeneratorState.WaitingForOpening;
			default:
				return HouseGeneratorState.None;
			}
		}

		// picks a random noom element that is also not the current one
		private void ChooseRandomNoom() {
			var noomElements = openElements.FindAll (e => e.HasNoom ());

			// The happy element never comes up in the random loop. It is selected only by the
			// Happy noom state.
			noomElements.Remove (happyElement);

			// The current element is removed only if at least one other remains, so a single noom
			// element repeats instead of leaving none.
			if (currentNoomElement && noomElements.Contains(currentNoomElement) && noomElements.Count > 1) {
				noomElements.Remove(currentNoomElement);
			}

			noomElements.Shuffle ();

			// This is null when no open element has a noom.
			currentNoomElement = noomElements.Count > 0 ? noomElements [0] : null;
		}

		// (re-) starts the timer for the noom cycle
		private void StartTimer() {
			elapsed = 0;
			// Picks a random delay around loopDuration. With the defaults 20 and 5, this is
			// between 15 and 25 seconds.
			duration = UnityEngine.Random.Range(loopDuration - loopVariance, loopDuration + loopVariance);
		}

		// update method for the noom animations
		private void UpdateNoomState() {
			if (noomState != noomStateOld) {
				switch(noomState) {
					case HouseNoomState.Idle:
						currentNoomElement = idleElement;
						break;
					
					case HouseNoomState.Happy:
						currentNoomElement = happyElement;
						break;
					
					case HouseNoomState.Loop:
						ChooseRandomNoom();
						break;
				}
			}
			
			if (noomState == HouseNoomState.Loop) {
				elapsed += Time.deltaTime;
				
				if (elapsed >= duration) {
					ChooseRandomNoom();
					StartTimer();
				}
			}

			noomStateOld = noomState;
		}

		// update method checks if flags to build next were set
		private void UpdateHouseState() {
			if (toBuild) {
				// This is the same elapsed field as the noom timer. StartTimer, called when
				// Building begins, resets it to zero for this delay.
				elapsed += Time.deltaTime;
				// Two seconds after entering Building, the generator moves on from
				// WaitingForBuilding to Building.
				if (elapsed >= 2f){	// small delay before transitioning				
					generator.State = HouseGeneratorState.Building;
					toBuild = false;
				}
			}
		}

		// triggers the actual house state switch by triggering animations and particles, etc.
		private void UpdateHouseStateStart(HouseState state, bool animate = true) {
			houseState = state;
			UpdateHouseStateStart(animate);
		}
		
		
		// triggers the actual house state switch by triggering animations and particles, etc.
		private void UpdateHouseStateStart(bool animate = true) {
			
			// Like the mole, the house interior is shown only for states ordered at or after
			// Opening.
			house.gameObject.SetActive(houseState >= HouseState.Opening);
			
			if (houseState == HouseState.Building) {
				// we flag the need to build at next frame
				toBuild = true;
				StartTimer();
				SoundMgr.PlaySoundOnCam (happyElementSound, 0.4f, false);

				// The generator is held in WaitingForBuilding with its Happy child shown until the
				// delay in UpdateHouseState finishes.
				generator.State = HouseGeneratorState.WaitingForBuilding;
				// Requires the generator to have the children States/WaitingForBuilding/Idle and
				// States/WaitingForBuilding/Happy. Every other state switches back to Idle.
				generator.transform.Find("States/WaitingForBuilding/Idle").gameObject.SetActive(false);
				generator.transform.Find("States/WaitingForBuilding/Happy").gameObject.SetActive(true);
				
			} else {
				generator.transform.Find("States/WaitingForBuilding/Idle").gameObject.SetActive(true);
				generator.transform.Find("States/WaitingForBuilding/Happy").gameObject.SetActive(false);

				generator.State = GetGeneratorState(houseState); 
			}
			
			var wallComponents = wall.GetComponentsInChildren<SpriteRenderer>(true).ToList();
			
			if (houseState == HouseState.Open) {
				// we disable the building animation while the noom is not closing the door behind it
				// this will prevent any transitions we don't want
				StopAllCoroutines();
				
				// Triggers the transition for opening the door only when animatedly open
				if (animate) {
					
					// Play sounds
					SoundMgr.PlaySoundOnCam("FX/door", 0.4f, false);
					
					foreach(var wallComponent in wallComponents) {
						if (wallComponent.color.a > 0f) {
							// The fade time scales with the alpha left to remove, so the rate
							// stays the same. A full fade takes 1.5s; from alpha 0.5 it takes
							// 0.75s.
							StartCoroutine(AnimationUtils.Fade(
							                  wallComponent, wallComponent.color.a, 0f, (1.5f) * (wallComponent.color.a / 1f), InterpolateFct.Equations.Linear
							                                ));
						}
					}
				} else {
					foreach (var wallComponent in wallComponents) {
						var wColor = wallComponent.color;
						wColor.a = 0f;
						wallComponent.color = wColor;
					}
				}
			} else {
				
				// Stops any wall fade still running before new fades start, so two fades never
				// drive the same alpha at once. This stops every coroutine on this component, not
				// only the fades.
				StopAllCoroutines();
				
				// Triggers the transition for open the door only when animatedly closed
				if (animate) {
					
					// Play sounds
					if (houseState == HouseState.Closed) {
						SoundMgr.PlaySoundOnCam ("FX/door", 0.4f, false);
					}
					
					foreach(var wallComponent in wallComponents) {
						if (wallComponent.color.a < 1f) {
							// Same rate in the other direction. From alpha 0.2 the fade back to
							// opaque takes 1.5 * 0.8 = 1.2s.
							StartCoroutine(AnimationUtils.Fade(wallComponent, wallComponent.color.a, 1f, (1.5f) * ((1f - wallComponent.color.a) / 1f), InterpolateFct.Equations.Linear));
						}
					}
				} else {
					foreach (var wallComponent in wallComponents) {
						var wColor = wallComponent.color;
						wColor.a = 1f;
						wallComponent.color = wColor;
					}
				}
			}
			
			// Disable boxcollider of wall while house is open, otherwise the noom cannot be clicked
			if (houseState < HouseState.Open) {	
				wall.GetComponentsInChildren<ParticleSystem>().ToList().ForEach(p => p.gameObject.SetActive(true));
				// Below Open, the wall particles stay on. The collider is enabled only in Closed,
				// not in the earlier states.
				if (houseState == HouseState.Closed) {
					wall.GetComponent<BoxCollider>().enabled = true;
				} else {
					wall.GetComponent<BoxCollider>().enabled = false;
				}
			} else {
				wall.GetComponentsInChildren<ParticleSystem>().ToList().ForEach(p => p.gameObject.SetActive(false));
				wall.GetComponent<BoxCollider>().enabled = false;
			}
			
			houseStateOld = houseState;
		}

		// activates all open items and disables all others 
		private void UpdateOpenElements() {
			// The current noom element is also set to Open here. UpdateNoomElement raises it again
			// right after.
			openElements.ForEach(e => e.State = HouseElementState.Open);
			openElementsOldCount = openElements.Count;
		}

		// deactivates the non-open items
		private void UpdateClosedElements() {
			foreach (var element in elements) {
				if (!openElements.Contains(element)) {
					element.State = HouseElementState.Closed;
				}
			}
		}

		// checks if the last noom item can still be animated and updates its animation accordingly
		private void UpdateNoomElement() {
			
			if (currentNoomElement && IsContainedElement(currentNoomElement)) {
				// Re-adds the noom element to the open list if it was missing. This changes the
				// count, so the next Update reapplies the element states.
				OpenElement(currentNoomElement);
				currentNoomElement.State = HouseElementState.OpenNoom;
			} else {
				currentNoomElement = null;
			}

			if (currentNoomElementOld != currentNoomElement) {
				if (currentNoomElementOld) {
					// The previous noom element falls back to Open or Closed, depending on whether
					// it is still in the open list.
					currentNoomElementOld.State = openElements.Contains(currentNoomElementOld) ? HouseElementState.Open : HouseElementState.Closed;
				}

				currentNoomElementOld = currentNoomElement;

				if (noomState == HouseNoomState.Loop) {
					StartTimer(); // restart loop because of manually selected item
				}
			}
		}

		/// <summary>
		/// Reads inputs on debug controls and applies them on the change flags.
		/// </summary>
		private void UpdateDebugControls()
		{
			if (SetOpenElement != HouseElementName.None) {
				OpenElement (SetOpenElement);
				SetOpenElement = HouseElementName.None;
			}
			
			if (SetCloseElement != HouseElementName.None) {
				CloseElement (SetCloseElement);
				SetCloseElement = HouseElementName.None;
			}
			
			if (SetNoomElement != HouseElementName.None) {
				currentNoomElement = GetElement (SetNoomElement);
				SetNoomElement = HouseElementName.None;
			}
			
			if (SetMoleElement != HouseElementName.None) {
				SetMoleElement = HouseElementName.None;
			}
		}

		// opens all available items
		public void OpenAllElements() {
			elements.ForEach(e => { OpenElement(e); });
		}

		// Adds the element to the open item list, if we can find it in the list of available elements by string
		public void OpenElement(HouseElementName elementName) {
			var element = GetElement(elementName);
			// The element must belong to this house's elements, and its enum name must contain
			// this house's prefix.
			if(element && IsContainedElement(elementName) && !openElements.Contains(element)) {
				openElements.Add(element);
			}
		}

		// Adds the element to the open item list, if it is available elements
		public void OpenElement(HouseElement element) {
			OpenElement(GetElementNameEnum(element));
		}

		// Removes the element from the open item list, if we can find it in the list of available elements
		public void CloseElement(HouseElementName elementName) {
			var element = GetElement(elementName);
			if(element && openElements.Contains(element)) {
				openElements.Remove(element);
			}
		}

		// Removes the element from the open item list, if it is available elements
		public void CloseElement(HouseElement element) {
			CloseElement(GetElementNameEnum(element));
		}

		// Finds the element by searching its name in the element list
		public HouseElement GetElement(HouseElementName elementName) {
			// Strips the house prefix to match GameObject names. For a house named X, the enum
			// value X_Door matches an element named Door.
			return elements.Find(e => e.name == elementName.ToString().Replace(HouseName + "_",""));
		}

		// returns the full name of the given element
		public string GetElementName(HouseElement element) {
			return HouseName + "_" + element.name;
		}

		// Removes elements that we can't find in the HouseElementName enum. Prevents exceptions.
		private void CleanElements() {
			CleanElements(elements);
		}

		private void CleanElements(List<HouseElement> elements) {
			elements.RemoveAll(e => !ValidateElement(e));
		}

		// Validates if all elements names can be found in the HouseElementName enum
		private bool ValidateElements() {
			return ValidateElements(elements);
		}

		private bool ValidateElements(List<HouseElement> elements) {
			var isValid = true;

			foreach (var element in elements) {
				if (!ValidateElement(element)) {
					isValid = false;
					Debug.Log("The house element '" + element.name + "' in house '" + HouseName + "' has an invalid name");
				}
			}

			return isValid;
		}

		// tries to parse the given element and returns its element name enum value
		private HouseElementName GetElementNameEnum(HouseElement element) {
			if (!ValidateElement(element)) {
				return HouseElementName.None;
			}
			return EnumUtility.Parse<HouseElementName>(GetElementName(element));
		}

		// Indicator that the element name can be found in the name enum in the case everything has been set correctly
		private bool ValidateElement(HouseElement element) {
			var elementName = GetElementName(element);
			// The prefix check always passes here because GetElementName adds the prefix. The
			// result depends on the parse giving a value other than 0.
			return IsContainedElement(elementName) && EnumUtility.Parse<HouseElementName>(elementName) != 0;
		}

		// Indicator that the element name can be found in the name enum in the case everything has been set correctly
		private bool ValidateElement(HouseElementName element) {
			return IsContainedElement(element) && element != 0;
		}

		// Indicator that the element name can be found in the name enum
		private bool IsContainedElement(HouseElementName element) {
			// The prefix may match anywhere in the enum name, not only at its start.
			return element.ToString().Contains (HouseName + "_");
		}

		// Indicator that the element name can be found in the name enum
		private bool IsContainedElement(string elementName) {
			return elementName.Contains (HouseName + "_");
		}

		// Indicator that the element name can be found in the name enum
		private bool IsContainedElement(HouseElement element) {
			return elements.Contains (element);
		}
	}
}
