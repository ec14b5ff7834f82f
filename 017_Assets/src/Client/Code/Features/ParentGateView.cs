/*
 * Runs a parental gate puzzle. The buttons receive shuffled colours and shapes, one button is
 * picked at random, and the player must tap a button with that colour and shape, which are named
 * in a localized instruction. RequestInstruction starts each round. The colour and shape labels
 * resolve through StringChanged and fill the two instruction arguments, and the instruction is
 * built only once both are present. A wrong tap logs a retry and starts a new round; a correct one
 * raises OnInstructionAchieved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TellaRel.UserDialogSystem;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;
using valrovia.ViewSystem;
using Random = System.Random;

namespace TellaRel
{
	public static class ListExtensions
	{
		static readonly Random random = new Random();

		/// <summary>
		/// In-place Fisher–Yates shuffle: each position, from the end, swaps with a random index at
		/// or below it. Lists of zero or one item are left untouched.
		/// </summary>
		public static void Shuffle<T>(this System.Collections.Generic.IList<T> list)
		{
			int n = list.Count;
			while (n > 1)
			{
				--n;
				int k = random.Next(n + 1);
				(list[k], list[n]) = (list[n], list[k]);
			}
		}

		public static T GetRandomElement<T>(this System.Collections.Generic.IList<T> list)
		{
			// On an empty list the index is 0, which is out of range and throws.
			return list[random.Next(0, list.Count)];
		}
	}
    
	public class ParentGateView : View
	{
		public Action OnInstructionAchieved;
        
		public Action OnClose;

		[SerializeField] Button closeButton;

		[SerializeField] Text instruction;
		[SerializeField] ParentGateButton[] buttons;

		[SerializeField] RectTransform centeredContent;
		
		/// <summary>
		/// Slot 0 holds the formatted colour name and slot 1 the shape name, and both must be
		/// non-null before the instruction is built.
		/// </summary>
		object[] arguments = new object[2];

		[Serializable]
		class ColorChoice
		{
			public Color color;
			public LocalizedString label;
		}

		[SerializeField] ColorChoice[] colors;

		[Serializable]
		class ShapeChoice
		{
			public Sprite shape;
			public LocalizedString label;
		}

		[SerializeField] ShapeChoice[] shapes;

		[SerializeField] LocalizedString instructionLabel;

		[SerializeField] bool randomize;

		ColorChoice colorChoice;
		ShapeChoice shapeChoice;
		int retries = 0;

		TellaRelManager ralvania;
		public override void Start()
		{
			base.Start();
			ralvania = TellaRelManager.Instance;

			if(Screen.height > Screen.width)
			{
				centeredContent.sizeDelta = new Vector2(centeredContent.sizeDelta.x, -(centeredContent.rect.height - 900));
			}
		}

		public void ToggleCloseButton(bool active)
		{
			closeButton.gameObject.SetActive(active);
		}

		public void OnDestroy()
		{
			instructionLabel.StringChanged -= RefreshInstruction;

			if(colorChoice!= null)
			{
				colorChoice.label.StringChanged -= RefreshColorChoice;
			}

			if(shapeChoice != null)
			{
				shapeChoice.label.StringChanged -= RefreshShapeChoice;
			}

			RemoveListeners();
		}

		public override IEnumerator SetVisibleAnimation(bool visible)
		{
			if(visible)
			{
				RequestInstruction();
			}
			else
			{
				RemoveListeners();
			}
			return base.SetVisibleAnimation(visible);
		}

		void AddListeners()
		{
			foreach(var button in buttons)
			{
				button.OnClick += OnButtonClick;
			}

			closeButton.onClick.AddListener(OnCloseButtonClick);
		}

		void RemoveListeners()
		{
			foreach(var button in buttons)
			{
				button.OnClick -= OnButtonClick;
			}

			closeButton.onClick.RemoveListener(OnCloseButtonClick);
		}

		void OnCloseButtonClick()
		{
			OnClose?.Invoke();
		}

		void OnButtonClick(ParentGateButton button)
		{
			// Listeners are removed first so that further taps are ignored while this tap is
			// judged. A correct tap leaves them off, and RequestInstruction adds them back for a
			// new round.
			RemoveListeners();
            
			// Any button that carries the requested pair passes, not only the one picked at
			// random.
			if(button.Shape == shapeChoice.shape && button.Color == colorChoice.color)
			{
				Achieve();
				return;
			}
            
			retries++;

			ralvania?.Analytics.LogEvent("Parental Gate Retry",
						new Dictionary<string, object>(){
                            {"retries:", retries.ToString()},
                            {"requested_shape", shapeChoice.shape.name},
                            {"wrongly_chosen_shape", button.Shape.name}
                        }
						);

			RequestInstruction();
            
		}

		void Achieve()
		{
			OnInstructionAchieved?.Invoke();
			retries = 0;
		}

		void Update()
		{
			if(Application.isEditor && Input.GetKeyUp(KeyCode.Space))
			{
				Achieve();
			}
		}

		public void RequestInstruction()
		{
			AddListeners();

			instruction.text = string.Empty;
			// A fresh array means names from the previous round cannot pass TryBuildInstruction's
			// null check.
			arguments = new object[2];

			ShuffleColors();
			ShuffleShapes();

			var button = buttons.GetRandomElement();

			// First finds a match because every button's colour and shape were just copied from
			// these arrays.
			colorChoice = colors.First(c => c.color == button.Color);
			shapeChoice = shapes.First(s => s.shape == button.Shape);

			// Removing before adding keeps a single subscription per label even when the same
			// choice repeats across rounds.
			colorChoice.label.StringChanged -= RefreshColorChoice;
			colorChoice.label.StringChanged += RefreshColorChoice;
			colorChoice.label.RefreshString();

			shapeChoice.label.StringChanged -= RefreshShapeChoice;
			shapeChoice.label.StringChanged += RefreshShapeChoice;
			shapeChoice.label.RefreshString();
		}

		void TryBuildInstruction()
		{
			if(arguments[0] == null || arguments[1] == null)
			{
				return;
			}

			instructionLabel.Arguments = arguments;

			instructionLabel.StringChanged -= RefreshInstruction;
			instructionLabel.StringChanged += RefreshInstruction;
			instructionLabel.RefreshString();
		}

		void RefreshInstruction(string value)
		{
			instruction.text = value;
		}

		void RefreshColorChoice(string value)
		{
			// Example: a fontSize of 40 gives size=48, so the uppercased colour name stands out in
			// the instruction.
			arguments[0] = $"<size={instruction.fontSize*1.2f}><b>{value.ToUpper()}</b></size>";
			TryBuildInstruction();
		}
        
		public void ShuffleColors()
		{
			colors.Shuffle();
			for(var i = 0; i < buttons.Length; i++)
			{
				// When there are fewer colours than buttons the colours repeat in a cycle: 4
				// buttons and 3 colours get colours 0, 1, 2, 0.
				buttons[i].Color = colors[i%colors.Length].color;
			}
		}

		void RefreshShapeChoice(string value)
		{
			arguments[1] = $"<size={instruction.fontSize*1.2f}><b>{value.ToUpper()}</b></size>";
			TryBuildInstruction();
		}
        
		public void ShuffleShapes()
		{
			shapes.Shuffle();
			for(var i = 0; i < buttons.Length; i++)
			{
				buttons[i].Shape = shapes[i%shapes.Length].shape;
			}
		}
        
		void OnValidate()
		{
			// Inspector toggle that previews a shuffle in the editor and then resets itself.
			if(randomize)
			{
				randomize = false;
				ShuffleColors();
				ShuffleShapes();
			}
		}
	}
}
