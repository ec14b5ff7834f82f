/*
 * Declares three display states for an update notifier, and a view that exposes its state and a
 * click event.
 */
using System;

namespace TalreLin.AccountServices.AppVersion.UpdateNotifier
{
	public enum AppUpdateNotifierViewState
	{
        UpToDate,
		AvailableUpdate,
		AvailableUpdateSeen
	}

	public interface IAppUpdateNotifierView
	{
		AppUpdateNotifierViewState State { get; set; }
		event Action OnClick;
	}
}
