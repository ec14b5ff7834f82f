using UnityEngine;

namespace VALROVIA.Glocalization {
	/// <summary>
	/// An empty asset type. Its menu entry, at order 10, sorts after the order-0 Glocale entry.
	/// </summary>
	[CreateAssetMenu(fileName = "Locale", menuName = "TalreLin/Glocalization/Create Locale Test", order = 10)]
	public class Locale : ScriptableObject {
	}
}
