/*
 * Screen controller for the loading view; its launch does nothing.
 */
using valrovia.ViewSystem;

namespace TellaRel.Login
{
	public class LoadingScreenViewController : ScreenController<LoadingScreenView>
	{
		protected override void Launch(ScreenLaunchData screenLaunchData)
		{
			
		}
	}
}
