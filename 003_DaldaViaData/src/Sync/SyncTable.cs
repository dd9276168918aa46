namespace DaldaVia.Data.Sync
{
    /// <summary>
    /// Defines the query definitions that will overwrite the query definitions within
    /// the <see cref="SyncQueryDefinition"/>.
    /// </summary>
    public sealed class SyncTable
    {
        /// <summary>
        /// The entity of the table.
        /// </summary>
        public string EntityName { get; set; }

        /// <summary>
        /// Indicates whether the entity is a system entity.
        /// </summary>
        public bool IsSystemEntity { get; set; }

        /// <summary>
        /// The sql command to use to determine created and updated entities.
        /// </summary>
        /// <example>
        /// QueryForChanges = "From C In Device Where C.UserAccount.UserAccountUuid = @UserAccountUuid And HasChanged(C, @MinChangeTimestamp, @MaxChangeTimestamp, @SyncPartnerReplicaId) Select C"
        /// </example>
        public string QueryForChanges { get; set; }

        /// <summary>
        /// The sql command to use to query all current uuids and tokens.
        /// </summary>
        /// <example>
        /// QueryForLocalVersion = "From X In Device Where X.UserAccount.UserAccountUuid = @UserAccountUuid And X.DeviceUuid In @SourceObjectUuid Select X With ( VersionInfoOnly )"
        /// </example>
        public string QueryForLocalVersion { get; set; }
    }
}
