/*
 * Renders one row: a set of app icons, a label that wraps onto a second Text when it is too wide,
 * and a left and right column that each show a checkmark, a number, an infinity mark or an empty
 * placeholder. SetFeature drives the row. It spawns the icons and forces a layout rebuild before
 * SetText, so the icon width that SetText measures is already current. Callers can then ask
 * UsesTwoLines and set the row height, the column width and the underline.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TellaRel
{
	public class FeatureElement : MonoBehaviour
	{
		[SerializeField]
		GameObject AppIconPrefab;

		[SerializeField]
		RectTransform AppIconContainer;

		[SerializeField]
		RectTransform RightHorizontalGroup;

		[SerializeField]
		Text[] labels;

		[SerializeField]
		GameObject LeftEmpty;

		[SerializeField]
		Text LeftLabel;

		[SerializeField]
		GameObject LeftCheckmark;

		[SerializeField]
		GameObject RightEmpty;

		[SerializeField]
		Text RightLabel;

		[SerializeField]
		GameObject RightCheckmark;

		[SerializeField]
		GameObject RightInfinity;

		[SerializeField]
		GameObject Underline;

		RectTransform rectTransform;
		LayoutElement layoutElement;

		public void SetText(string text)
		{
			rectTransform = (RectTransform)transform;

			// Available width is the parent's width minus the icon container and the right column,
			// so it depends on SetColumnWidth and icon spawning having already run.
			var parenWidth = ((RectTransform)rectTransform.parent).rect.width;
			var right = RightHorizontalGroup.rect.width;
			var left = AppIconContainer.rect.width;
			var available = parenWidth - left - right;

			labels[0].text = text;
			if(labels[0].preferredWidth > available)
			{
				// For "Unlimited offline books" (23 chars), middle is 12 and the last space at or
				// before it is index 9, giving "Unlimited" and "offline books". If there is no
				// earlier space the next one is used, and with no space at all the text stays on
				// one line.
				int middle = (int)Mathf.Ceil(text.Length / 2f);
				int lastSpare = text.LastIndexOf(' ', middle);

				if(lastSpare == -1)
				{
					lastSpare = text.IndexOf(' ', middle);
				}

				string firstString = text;
				string lastString = string.Empty;

				if(lastSpare != -1)
				{
					firstString = text.Substring(0, lastSpare);
					lastString = text.Substring(lastSpare + 1);
				}

				labels[0].text = firstString;

				labels[1].text = lastString;
				labels[1].gameObject.SetActive(!string.IsNullOrEmpty(lastString));
			}
			else
			{
				labels[1].gameObject.SetActive(false);
			}
		}

		public bool UsesTwoLines()
		{
			// This reads activeInHierarchy, so it also reports false while the row itself is
			// inactive.
			return labels[1].gameObject.activeInHierarchy;
		}
        
		public void SetMinRowHeight(float minHeight)
		{
			layoutElement = GetComponent<LayoutElement>();
			layoutElement.minHeight = minHeight;
		}

		public void SetColumnWidth(float width)
		{
			RightHorizontalGroup.sizeDelta = new Vector2(width, RightHorizontalGroup.sizeDelta.y);
		}

		public void SetUnderline(bool show)
		{
			Underline.SetActive(show);
		}

		public void SetFeature(Feature feature)
		{
			SpawnAppIcons(feature.appIcons);
			SetText(feature.text);

			LeftCheckmark.SetActive(feature.leftCheckmark);
			RightCheckmark.SetActive(feature.rightCheckmark);

			SetLeftLabel(feature.leftNumber);
			SetRightLabel(feature.rightNumber);

			RightInfinity.SetActive(feature.rightInfinity);

			LeftEmpty.SetActive(!LeftCheckmark.activeSelf && !LeftLabel.transform.parent.gameObject.activeSelf);
			RightEmpty.SetActive(!RightCheckmark.activeSelf && !RightLabel.transform.parent.gameObject.activeSelf && !RightInfinity.activeSelf);
		}

		void SpawnAppIcons(Sprite[] icons)
		{
			foreach(var icon in icons)
			{
				SpawnAppIcon(icon);
			}

			LayoutRebuilder.ForceRebuildLayoutImmediate(AppIconContainer);
		}

		void SpawnAppIcon(Sprite icon)
		{
			var spawn = Instantiate(AppIconPrefab, AppIconContainer);
			spawn.GetComponent<Image>().sprite = icon;
		}

		void SetLeftLabel(int label)
		{
			LeftLabel.text = label.ToString();
			// A value of -1 or below hides the number's parent, and SetFeature then counts that
			// column as having no number when it decides whether to show the empty placeholder.
			LeftLabel.transform.parent.gameObject.SetActive(label > -1);
		}

		void SetRightLabel(int label)
		{
			RightLabel.text = label.ToString();
			RightLabel.transform.parent.gameObject.SetActive(label > -1);
		}
	}
}
