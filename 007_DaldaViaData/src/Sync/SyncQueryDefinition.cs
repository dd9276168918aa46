/*
 * Holds the default query texts for finding changes and local versions, plus the per-table
 * SyncTable definitions, which start as an empty list.
 */
using System.Collections.Generic;

namespace DaldaVia.Data.Sync
{
    public sealed class SyncQueryDefinition
    {
        public SyncQueryDefinition()
        {
            this.SyncTableDefinitions = new List<SyncTable>();
        }

        public string DefaultQueryForChanges { get; set; }
        public string DefaultQueryForLocalVersion { get; set; }
        public List<SyncTable> SyncTableDefinitions { get; set; }
    }
}
