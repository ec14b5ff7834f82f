/*
 * Wraps a UI Button whose look is a shape sprite plus one colour applied to the background and
 * both emboss layers. It re-raises clicks as OnClick with itself as sender, so a listener can read
 * its Shape and Color.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TellaRel
{
	public class ParentGateButton : MonoBehaviour
	{
		[SerializeField] Button button;

		[SerializeField] Image shape;
		[SerializeField] Image background;
		[SerializeField] Image embossShadow;
		[SerializeField] Image embossHighlight;

		public event ParentGateButtonEventHandler OnClick;

		public Color Color
		{
			get
			{
				return background.color;
			}
			set
			{
				background.color = value;
				embossHighlight.color = value;
				embossShadow.color = value;
			}
		}

		public Sprite Shape
		{
			get
			{
				return shape.sprite;
			}
			set
			{
				shape.sprite = value;
			}
		}

		void Start()
		{
			button.onClick.AddListener(OnClickHandler);
		}

		void OnDestroy()
		{
			button.onClick.RemoveListener(OnClickHandler);
		}

		void OnClickHandler()
		{
			OnClick?.Invoke(this);
		}
	}
}
