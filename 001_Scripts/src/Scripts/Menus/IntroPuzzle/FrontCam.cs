namespace TalreLin.BigNumbers.Menus.IntroPuzzle
{
	using UnityEngine;

	using TalreLin.BigNumbers.Maths;
	using TalreLin.BigNumbers.Actions;
	using TalreLin.BigNumbers.Utilities;
	using TalreLin.BigNumbers.Sound;

	/// <summary>
	/// Front cam.
	/// </summary>
	public class FrontCam : MonoBehaviour
	{
		/// <summary>
		/// The m cam to copy.
		/// </summary>
		[SerializeField]
		private Camera m_CamToCopy = null;

		/// <summary>
		/// The m my cam.
		/// </summary>
		private Camera m_MyCam = null;

		/// <summary>
		/// Awake this instance.
		/// </summary>
		void Awake()
		{
			// Needs a Camera on the same object.
			m_MyCam = this.GetComponent<Camera>();

			Copy();
		}

		/// <summary>
		/// Raises the last update event.
		/// </summary>
		void LateUpdate()
		{
			// Runs in LateUpdate so it picks up size changes made to the copied camera during
			// Update in the same frame.
			Copy();
		}

		/// <summary>
		/// Copy this instance.
		/// </summary>
		private void Copy()
		{
			// Only orthographicSize is mirrored. All other camera settings stay untouched.
			if (m_MyCam.orthographicSize != m_CamToCopy.orthographicSize)
			{
				m_MyCam.orthographicSize = m_CamToCopy.orthographicSize;
			}
		}
	}
}
