/*
 * Static entry points that SFSafariViewBrowser forwards its URL, flags and other calls to.
 */
using UnityEngine;

namespace Ralvania.Browser
{
	public static class SFSafariView
	{
		public static void LaunchUrl(string url, bool autoClose, bool fullscreen)
		{
		}

		public static void Dismiss()
		{
		}

		public static void ClearBrowsingData()
		{
		}
	}
}
