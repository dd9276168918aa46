namespace DaldaVia.UI.Common.Sync
{
	public enum SyncResult
	{
		/// <summary>
		/// Success is 0, so a default SyncResult reads as Success.
		/// </summary>
		Success,
        DeprecatedSyncClient,
        UserLocked,
        TenantLocked,
		RoutingServiceUnavailable,
		SqlServerUnavailable,
		Fail
	}
}
