/*
 * Serializable holder whose Resource property loads a T from Resources by resourcePath on each
 * access.
 */
using System;
using UnityEngine;

namespace VALROVIA {
	[System.Serializable]
	public class WeakObjectReference<T> where T : UnityEngine.Object {
		[SerializeField] string path = null;
		[SerializeField] string resourcePath = null;

		public T Resource { get { return Resources.Load<T>(resourcePath); } }
	}
}
