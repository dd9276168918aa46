namespace DaldaVia.Data.Database
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Globalization;
    using System.Linq;

    /// <summary>
    /// Class that contains the basic functionality that each database to save the model in must implement.
    /// </summary>
    internal abstract class DbAdapter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DbAdapter" /> class.
        /// </summary>
        /// <param name="tenantSchema">the database schema name of the currently active tenant.</param>
        protected DbAdapter(string tenantSchema)
        {
            this.TenantSchema = tenantSchema;
        }

        /// <summary>
        /// Gets or sets the tenant schema.
        /// </summary>
        /// <value>The tenant schema.</value>
        internal string TenantSchema { get; set; }

        /// <summary>
        /// Gets the adapters name.
        /// </summary>
        /// <value>The name of the adapter.</value>
        internal abstract string AdapterName { get; }

        /// <summary>
        /// Creates a parameter.
        /// </summary>
        /// <param name="command">The db command.</param>
        /// <param name="type">The paramter type.</param>
        /// <returns>A database parameter</returns>
        internal abstract DbParameter CreateParameter(DbCommand command, Type type);

        /// <summary>
        /// Get a byte array from a uint64.
        /// </summary>
        /// <param name="source">The uint64.</param>
        /// <returns>The byte array.</returns>
        public static byte[] UnsignedLongToByte(ulong source)
        {
            // Produces big-endian bytes on every platform. Example: 1 becomes 00 00 00 00 00 00 00
            // 01.
            if (!BitConverter.IsLittleEndian)
            {
                return BitConverter.GetBytes(source);
            }
            else
            {
                return BitConverter.GetBytes(source).Reverse().ToArray();
            }
        }

        /// <summary>
        /// Get a uint64 out of a byte array.
        /// </summary>
        /// <param name="source">The byte array.</param>
        /// <returns>The uint64.</returns>
        public static ulong ByteArrayToUnsignedLong(byte[] source)
        {
            // Reverses the big-endian order from UnsignedLongToByte, so the two round-trip. source
            // must hold at least 8 bytes.
            return BitConverter.ToUInt64(BitConverter.IsLittleEndian ? source.Reverse().ToArray() : source, 0);
        }

        /// <summary>
        /// Adds the tombstone command's parameters.
        /// </summary>
        /// <param name="deadUuid">The parameter deadUUid of the procedure.</param>
        /// <param name="entityUuid">The parameter entityUUid of the procedure.</param>
        /// <param name="currentSyncSource">The parameter currentSyncSource of the procedure.</param>
        /// <param name="creationVersion">The parameter creationVersion of the procedure.</param>
        /// <param name="version">The parameter version of the procedure.</param>
        /// <param name="command">The db command.</param>
        internal void AddTombstoneParameters(Guid deadUuid, Guid entityUuid, Guid? currentSyncSource, ulong creationVersion, ulong version, DbCommand command)
        {
            // Names are built with an @ prefix, so the command text must use @deadUuid,
            // @modelEntityUuid, @creationVersion, @syncSource and @deletionDate.
            var deadUuidParameter = this.CreateParameter(command, typeof(Guid));
            deadUuidParameter.ParameterName = string.Format(CultureInfo.InvariantCulture, "@{0}", "deadUuid");
            deadUuidParameter.DbType = DbType.Guid;
            deadUuidParameter.Value = deadUuid;
            command.Parameters.Add(deadUuidParameter);

            var modelEntityUuidParameter = this.CreateParameter(command, typeof(Guid));
            modelEntityUuidParameter.ParameterName = string.Format(CultureInfo.InvariantCulture, "@{0}", "modelEntityUuid");
            modelEntityUuidParameter.DbType = DbType.Guid;
            modelEntityUuidParameter.Value = entityUuid;
            command.Parameters.Add(modelEntityUuidParameter);

            var creationVersionParameter = this.CreateParameter(command, typeof(byte[]));
            creationVersionParameter.ParameterName = string.Format(CultureInfo.InvariantCulture, "@{0}", "creationVersion");
            // Versions are sent as 8 big-endian bytes, not as numbers, which keeps their byte
            // order consistent with ByteArrayToUnsignedLong.
            creationVersionParameter.Value = UnsignedLongToByte(creationVersion);
            command.Parameters.Add(creationVersionParameter);

            // Only the SQL Compact adapter gets @version. Other adapters receive one parameter
            // fewer, so their command text must not reference it.
            if (this is SqlCompactDataAdapter)
            {
                var versionParameter = this.CreateParameter(command, typeof(byte[]));
                versionParameter.ParameterName = string.Format(CultureInfo.InvariantCulture, "@{0}", "version");
                versionParameter.Value = UnsignedLongToByte(version);
                command.Parameters.Add(versionParameter);
            }

            var syncSourceParameter = this.CreateParameter(command, typeof(Guid));
            syncSourceParameter.ParameterName = string.Format(CultureInfo.InvariantCulture, "@{0}", "syncSource");
            syncSourceParameter.DbType = DbType.Guid;

            // A null Guid? is not sent as null; DBNull.Value is what marks the parameter as SQL
            // NULL.
            if (!currentSyncSource.HasValue)
            {
                syncSourceParameter.Value = DBNull.Value;
            }
            else
            {
                syncSourceParameter.Value = currentSyncSource;
            }

            var deletionDateParameter = this.CreateParameter(command, typeof(DateTime));
            deletionDateParameter.ParameterName = string.Format(CultureInfo.InvariantCulture, "@{0}", "deletionDate");
            deletionDateParameter.DbType = DbType.DateTime;
            // The deletion date is taken in UTC at the moment the parameters are built, not when
            // the command runs.
            var deletionDate = DateTime.UtcNow;
            deletionDateParameter.Value = deletionDate;
            // deletionDate is added before syncSource. Anything that binds parameters by position
            // must follow this order.
            command.Parameters.Add(deletionDateParameter);
            command.Parameters.Add(syncSourceParameter);
        }
    }
}
