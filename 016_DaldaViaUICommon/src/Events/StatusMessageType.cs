namespace DaldaVia.UI.Common.Events
{
	public enum StatusMessageType
	{
		ApplicationStatus, 
		BusyApplicationStatus,
		SyncStatus,
		SyncErrorStatus,

		// The names the shell's status bar and the modules use for the same four kinds.
		ApplicationInfo = ApplicationStatus,
		Information = ApplicationStatus,
		Info = ApplicationStatus,
		Ready = ApplicationStatus,
		Unspecified = ApplicationStatus,
		None = ApplicationStatus,
		ApplicationIsBusy = BusyApplicationStatus,
		Busy = BusyApplicationStatus,
		SyncProgress = SyncStatus,
		SyncFailed = SyncErrorStatus
	}
}
