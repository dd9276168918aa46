using System;
using System.Data.SqlClient;
using System.Data.Common;
using DaldaVia.Data.DataModel;
using Microsoft.Scripting.Hosting;
using DaldaVia.Data.Database;
using DaldaVia.Data.Database.Install;

namespace DaldaVia.Data.Install
{
    /// <summary>
    /// As atm. the installation process is serialized, we can't use logicalrelations when creating the 
    /// rest of the objects - thus the need for out-of-band installation. Out-of-band here only means, that the
    /// installation is independant on anything, e.g. InstallComponents; thus it must not be Python, only
    /// T-SQL. 
    /// </summary>
    public class OutOfBandLogicalRelationsInstall
    {
        /// <summary>
        /// Installs the 'correspondingRelationID' field, and fills it with content to represent logicalrelations as
        /// a modification of the 'relation'-array, and only within the installation phase where logicalrelations are
        /// known to exist.
        /// No checks are done, but this method must be transactional meaning it must either fail or succeed in full.
        /// </summary>
        [Obsolete("The installation of logical relations is now implicitly done via a non-mandatory system batch.", true)]
        public static void Install(DbClient client)
        {
            client.BeginTransaction();

            try
            {
                var template = new DaldaVia.Data.Database.Install.InstallSystemObjectsTemplates(client.DbSchemaAdapter.Dialect);
                template.UpdateTable_SYS_Relation_add_LogicalRelations_Content(client.TenantSchema);

                string transformedText = template.TransformText();

                client.SplitAndExecuteScript(transformedText);

                client.CommitTransaction();
            }
            catch
            {
                client.RollbackTransaction();
#if DEBUG
                throw;
#endif
            }
        }
    }
}
