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
		Fail,

        /// <summary>Another sync is running; this one did not start.</summary>
        SyncInProgress,

        // The names the signal tracker and the configuration dialog use for Fail.
        Failed = Fail,
        Error = Fail
	}
}
