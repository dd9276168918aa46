/*
 * Holds the query texts used to find changed rows and current row versions during sync: two
 * defaults with a {0} slot for the entity name, and a list of per-table overrides. A SyncTable
 * whose EntityName matches an entity supplies its own pair of queries in place of the defaults.
 * SyncSession.Create fills one instance with all three parts.
 */
using System.Collections.Generic;

namespace DaldaVia.Data.Sync
{
    /// <summary>
    /// Defines the query definitions for the uses sync providers.
    /// </summary>
    public sealed class SyncQueryDefinition
    {
        /// <summary>
        /// Creates a new instance of <see cref="SyncQueryDefinition"/>
        /// </summary>
        public SyncQueryDefinition()
        {
            // The override list starts empty rather than null, so an instance built with only the
            // two default queries can be searched for overrides at once; the public setter still
            // allows null to be assigned later.
            this.SyncTableDefinitions = new List<SyncTable>();
        }

        /// <summary>
        /// The default query definition to use for the 
        /// <see cref="Microsoft.Synchronization.Data.IServerSyncProvider.GetChangeBatch"/> method. 
        /// This query is used for all entities unless a 
        /// specific query has been specified for the respective entity.
        /// </summary>
        /// <example>
        /// DefaultQueryForChanges = "From C In {0} Where HasChanged(C, @MinChangeTimestamp, @MaxChangeTimestamp, @SyncPartnerReplicaId) Select C"
        /// </example>
        /// <remarks>
        /// The query is a metadata query which gives the data context the option
        /// to transform the query definition to a custom SQL representation which
        /// allows to implement incremental sync on the database level.
        /// </remarks>
        public string DefaultQueryForChanges { get; set; }

        /// <summary>
        /// The default query definition to use for the <see cref="Microsoft.Synchronization.Data.IServerSyncProvider.GetSyncBatchParameters"/> method.
        /// This query is used for all entities unless a specific query
        /// has been specified for the respective entity.
        /// </summary>
        /// <example>
        /// DefaultQueryForLocalVersion = "From X In {0} Where X.{0}Uuid In @SourceObjectUuid Select X With ( VersionInfoOnly )"
        /// </example>
        public string DefaultQueryForLocalVersion { get; set; }

        /// <summary>
        /// A list of entities to overwrite the <see cref="DefaultQueryForChanges"/> and the
        /// <see cref="DefaultQueryForLocalVersion"/> queries for case that an entity requires
        /// a specialized version of them.
        /// </summary>
        public List<SyncTable> SyncTableDefinitions { get; set; }
    }
}
