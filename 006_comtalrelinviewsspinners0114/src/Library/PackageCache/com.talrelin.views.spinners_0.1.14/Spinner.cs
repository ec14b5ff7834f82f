/*
 * Cycles the items through the anchor slots recorded in Awake. Every cycle moves each item to the
 * slot one step further along, eases all items at once, then waits duration plus pause before the
 * next cycle if looping. The iteration offset carries the rotation between cycles.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace TalreLin.Views.Spinners
{
	public class Spinner : MonoBehaviour
	{
		[SerializeField] private List<RectTransform> items;
		[SerializeField] private AnimationCurve ease;
		[SerializeField] private float duration = 0.5f;
		[SerializeField] private bool loop = true;
		[SerializeField] private float pause = 0.1f;

		private int iteration;
		private readonly List<Vector2> anchorsMax = new(4);
		private readonly List<Vector2> anchorsMin = new(4);

		private Coroutine coroutine;


		/// <summary>
		/// Each item's starting anchors become a slot, stored at the same index as the item.
		/// </summary>
		private void Awake()
		{
			foreach (RectTransform item in items)
			{
				anchorsMax.Add(item.anchorMax);
				anchorsMin.Add(item.anchorMin);
			}
		}


		private void OnEnable()
		{
			StartCoroutine(PlayCoroutine());
		}


		/// <summary>
		/// This halts both the cycle chain and any unfinished item moves. Items stay where they
		/// stopped, and the iteration is kept for the next enable.
		/// </summary>
		private void OnDisable()
		{
			StopAllCoroutines();
		}


		private IEnumerator PlayCoroutine()
		{
			// With 4 items at iteration 0, item 0 moves to slot 1 and item 3 wraps to slot 0. At
			// iteration 1, item 0 moves to slot 2.
			for (var i = 0; i < items.Count; i++) StartCoroutine(AnimateItem(items[i], (i + iteration + 1) % items.Count));

			iteration = (iteration + 1) % items.Count;

			yield return new WaitForSeconds(duration + pause);

			// Looping starts a fresh coroutine rather than looping inside this one.
			if (loop) StartCoroutine(PlayCoroutine());
		}


		private IEnumerator AnimateItem(RectTransform item, int index)
		{
			var elapsed = 0f;
			float progression = 0f;
			Vector2 originAnchorMax = item.anchorMax;
			Vector2 targetAnchorMax = anchorsMax[index];
			Vector2 originAnchorMin = item.anchorMin;
			Vector2 targetAnchorMin = anchorsMin[index];

			// The loop ends because Clamp01 returns exactly 1 once elapsed reaches duration.
			while (progression != 1f)
			{
				elapsed += Time.deltaTime;
				progression = Mathf.Clamp01(elapsed / duration);
				float easingValue = ease.Evaluate(progression);

				item.anchorMin = Vector2.Lerp(originAnchorMin, targetAnchorMin, easingValue);
				item.anchorMax = Vector2.Lerp(originAnchorMax, targetAnchorMax, easingValue);

				yield return null;
			}
		}
	}
}
