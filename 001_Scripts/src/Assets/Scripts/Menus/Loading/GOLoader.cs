namespace TalreLin.BigNumbers.Menus.Loading
{
	using System;
	using UnityEngine;
	using TalreLin.BigNumbers.Utilities;

	/// <summary>
	/// GO loader.
	/// </summary>
	public class GOLoader : MonoBehaviour
	{
		/// <summary>
		/// The m is fading I.
		/// </summary>
		private bool m_IsFadingIn = false;

		/// <summary>
		/// The m is fading O.
		/// </summary>
		private bool m_IsFadingOut = false;

		/// <summary>
		/// The is loading.
		/// </summary>
		public static bool m_IsLoading = false;

		/// <summary>
		/// The m bouclier.
		/// </summary>
		public GameObject m_Bouclier = null;

		/// <summary>
		/// The m sc start v.
		/// </summary>
		private float m_ScStartV = 1.0f;

		/// <summary>
		/// The act fade in.
		/// </summary>
		public Action m_ActFadeIn = null;

		/// <summary>
		/// The act fade out.
		/// </summary>
		public Action m_ActFadeOut = null;

		/// <summary>
		/// Awake this instance.
		/// </summary>
		void Awake()
		{
			DontDestroyOnLoad(this.gameObject);

			// The shield starts hidden at zero scale. StartFadeIn, called just below, enables it
			// again with alpha 0.5.
			m_Bouclier.GetComponent<Renderer>().enabled = false;
			m_Bouclier.transform.localScale = Vector3.zero;

			StartFadeIn();
		}

		/// <summary>
		/// Raises the level was loaded event.
		/// </summary>
		void OnLevelWasLoaded()
		{
			// Keeps the loader one unit in front of the main camera along z after each scene load.
			// Update repeats this every frame.
			this.transform.position = Camera.main.gameObject.transform.position + new Vector3(0.0f, 0.0f, 1.0f);
		}

		/// <summary>
		/// Update this instance.
		/// </summary>
		void Update()
		{
			this.transform.position = Camera.main.gameObject.transform.position + new Vector3(0.0f, 0.0f, 1.0f);

			// FadeIn
			if (m_IsFadingIn == true)
			{
				// The fade counts as finished once the Animation stops playing. The flag is
				// cleared before the callback, so m_ActFadeIn fires once per fade.
				if (this.GetComponent<Animation>().isPlaying == false)
				{
					m_IsFadingIn = false;

					if (m_ActFadeIn != null)
					{
						m_ActFadeIn();
					}
				}
			}

			// FadeOut
			if (m_IsFadingOut == true)
			{
				// Alpha falls as the shield grows past its scale at fade-out start. For example,
				// start y 2 and current y 2 give 2/4*0.5 = 0.25, and current y 4 gives 0.125.
				float fAlpha = m_ScStartV / (m_Bouclier.transform.localScale.y * 2.0f);
				fAlpha *= 0.5f;
				m_Bouclier.GetComponent<Renderer>().material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, fAlpha));

				if (this.GetComponent<Animation>().isPlaying == false)
				{
					m_IsFadingOut = false;
					m_Bouclier.GetComponent<Renderer>().enabled = false;

					// The static loading flag is cleared only when the fade-out animation has
					// ended, before the callback runs.
					m_IsLoading = false;

					if (m_ActFadeOut != null)
					{
						m_ActFadeOut();
					}
				}
			}
		}

		/// <summary>
		/// Starts the fade in.
		/// </summary>
		public virtual void StartFadeIn()
		{
			this.GetComponent<Animation>().Play("LoadAnimFI");

			m_IsFadingIn = true;
			m_IsLoading = true;
			
			m_Bouclier.GetComponent<Renderer>().enabled = true;
			m_Bouclier.GetComponent<Renderer>().material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0.5f));
		}

		/// <summary>
		/// Starts the fade out.
		/// </summary>
		public virtual void StartFadeOut()
		{
			this.GetComponent<Animation>().Play("LoadFO");

			m_IsFadingOut = true;

			// Records the shield's y scale at fade-out start. Update divides by the later scale to
			// get the alpha.
			m_ScStartV = m_Bouclier.transform.localScale.y;
		}
	}
}
