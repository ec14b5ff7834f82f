/*
 * Keeps the spinner shown while at least one source has asked for it, and hides it only when the
 * last source releases it.
 */
using System.Collections.Generic;

using valrovia.ViewSystem;

namespace TalreLin.Views.Spinners
{
	public class SpinnerView : View
	{
		private readonly List<object> sources = new();


		public IEnumerable<object> Sources => sources;


		public void SetVisible(bool visible, object source)
		{
			if (visible)
			{
				// A source is recorded once, however often it asks.
				if (!sources.Contains(source)) sources.Add(source);

				base.SetVisible(visible);
			}
			else
			{
				if (sources.Contains(source)) sources.Remove(source);

				if (sources.Count == 0) base.SetVisible(false);
			}
		}
	}
}
