using System;
using UnityEngine;

namespace VALROVIA.Glocalization
{
	/// <summary>
	/// Attribute for annotate UI field with locale selection dropdown.
	/// </summary>
	public class CultureInfoAttribute : PropertyAttribute { }
}
