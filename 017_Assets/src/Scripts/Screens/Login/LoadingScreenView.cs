/*
 * Loading view with a spinner reference; Start only calls the base.
 */
using UnityEngine;
using valrovia.ViewSystem;

namespace TellaRel.Login
{
	public class LoadingScreenView : View
	{
		[SerializeField] private View spinner;
		
		public override void Start()
		{
			base.Start();
			
		}
	}
}
