namespace DaldaVia.UI.Common.Events
{
	/// <summary>
	/// Implicit values 0 to 3 follow declaration order; reordering changes them.
	/// </summary>
	public enum StatusMessageType
	{
		ApplicationStatus, 
		BusyApplicationStatus,
		SyncStatus,
		SyncErrorStatus
	}
}
