/*
 * Fades this object's CanvasGroup alpha toward 1 or 0 with a curve, with the fade time scaled by
 * how far alpha still has to move. The Canvas, if present, is switched on before a fade-in and off
 * only after a fade-out finishes. Initialize sets the end state at once, with no animation.
 */
using System.Collections;

using UnityEngine;

using valrovia.ViewSystem;

namespace TalreLin.Views.Spinners
{
	[RequireComponent(typeof(CanvasGroup))]
	public class CanvasGroupViewAnimator : ViewHandler, IViewInitializer
	{
		[SerializeField] private float duration = 0.4f;
		[SerializeField] private AnimationCurve animationCurve = AnimationCurve.Linear(0, 0, 1, 1);
		private Coroutine animationRoutine;


		public override IEnumerator SetVisibleAnimation(bool visible)
		{
			// Cancelling the running fade lets a new request start from whatever alpha the
			// previous fade reached.
			if (animationRoutine != null)
			{
				StopCoroutine(animationRoutine);
				animationRoutine = null;
			}

			animationRoutine = StartCoroutine(FadeCanvasAnimation(visible));
			// The fade runs as its own coroutine, so a caller yielding on this enumerator resumes
			// at once instead of waiting for the fade.
			yield break;
		}


		private IEnumerator FadeCanvasAnimation(bool visible)
		{
			CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
			Canvas canvas = GetComponent<Canvas>();

			float from = canvasGroup.alpha;
			int to = visible ? 1 : 0;
			// Partial fades take proportionally less time: from alpha 0.5 to 1 with duration 0.4
			// takes 0.2 seconds, and equal alphas give 0, which skips the loop.
			float duration = Mathf.Abs(to - from) * this.duration;

			if (visible && canvas) canvas.enabled = true;

			float elapsed = 0;
			while (elapsed < duration)
			{
				elapsed += Time.deltaTime;
				// Clamping makes the last frame evaluate the curve at exactly 1.
				elapsed = Mathf.Clamp(elapsed, 0, duration);
				canvasGroup.alpha = Mathf.Lerp(from, to, animationCurve.Evaluate(elapsed / duration));

				yield return null;
			}

			if (!visible && canvas) canvas.enabled = visible;
		}


		public void Initialize(bool visible)
		{
			CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
			Canvas canvas = GetComponent<Canvas>();

			canvasGroup.alpha = visible ? 1 : 0;
			if (canvas) canvas.enabled = visible;
		}
	}
}
