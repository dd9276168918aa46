/*
 * Wires the SQL Server Compact client factory and the routing-service proxy factory into static
 * hooks on DbClient and LegacyConnectionInformation.
 */
using DaldaVia.Data.Database;
using DaldaVia.Data.RoutingService;

namespace DaldaVia.Data.Sync
{
    /// <summary>
    /// Class, which contains all Legacy parts of Sync, which uses CE as a client
    /// </summary>
    public static class LegacySyncCe
    {
        /// <summary>
        /// The hooks are static, so one call affects the whole process; repeated calls just
        /// reassign the same delegates.
        /// </summary>
        public static void Register()
        {
            DbClient.CreateCeClient = SqlCompactDbClient.CreateInternal;
            LegacyConnectionInformation.GetRoutingService = (slug, userName, password) => ManagementServiceProxy.Create(slug, userName, password);
        }
    }
}
