using System;
using DaldaVia.Data.Interfaces.Namespaces.DataType;
using DaldaVia.Data.Synchronization;

namespace DaldaVia.Data.Database
{
	/// <summary>
	/// Records the dataversion and the replicaId of the tenant database
	/// </summary>
	internal class TenantDatabaseVersion
	{
		/// <summary>
		/// Gets or sets the current version.
		/// </summary>
		public ulong? CurrentVersion { get; set; }

		/// <summary>
		/// Gets or sets the replica identifier.
		/// </summary>
		public Guid ReplicaId { get; set; }

		/// <summary>
		/// The replica ID for the server (for sync)
		/// </summary>
		public Guid? ServerReplicaId { get; set; }

		/// <summary>
		/// The max interval between synchronizations (for sync)
		/// </summary>
		public int? MaxPeriodWithoutSync { get; set; }
	}
}
