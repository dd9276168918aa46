/*
 * Carries the connection, provider, blob-storage and encryption options of a database client, with
 * defaults set in the constructor and a provider name limited to two values. Clone copies every
 * property into a new instance so callers can change a copy while sharing the referenced objects.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using DaldaVia.Common.Database;

namespace DaldaVia.Data.Database
{
    public class DbClientSettings
    {
        /// <summary>
        /// Defaults to SQL Server Compact 4.0 until the setter replaces it.
        /// </summary>
        private string providerName = "System.Data.SqlServerCe.4.0";
        public DbClientSettings()
        {
            // By default the blob container is ensured to exist, and the storage type starts at
            // Default.
            this.BlobStorageType = DaldaVia.Data.Database.BlobStorageType.Default;
            this.EnsureBlobContainerExists = true;
        }

        public String ProviderName
        {
            get
            {
                return this.providerName;
            }

            set
            {
                // The comparison is ordinal and case-sensitive, so "microsoft.data.sqlclient" or
                // null throws ArgumentException.
                if(value != "Microsoft.Data.SqlClient" && value != "System.Data.SqlServerCe.4.0")
                {
                    throw new ArgumentException("Invalid or unsupported provider name.");
                }

                this.providerName = value;
            }
        }

        public String ConnectionString { get; set; }

        public String AzureBlobStorageAccountName { get; set; }

        public String AzureBlobStorageKey { get; set; }

        public String AzureSharedAccessKey { get; set; }

        public String TenantSchema { get; set; }

        public BlobStorageType BlobStorageType { get; set; }

        public Boolean InstallMissingSystemObjects { get; set; }

        public Boolean PerformVersionCheck { get; set; }

        public Byte[] BlobEncryptionKey { get; set; }

        public Guid UserAccountId { get; set; }

        public Guid? ReplicaId { get; set; }

        public Boolean EnsureBlobContainerExists { get; set; }

        /// <summary>
        /// Gets or sets the credential the blob storage authenticates with instead of an account or shared access key.
        /// </summary>
        public Azure.Core.TokenCredential AzureBlobStorageCredential { get; set; }

        /// <summary>
        /// Gets or sets the name of the sandbox environment the database belongs to, if any (read by the GetDataContextType function).
        /// </summary>
        public String SandboxEnvironment { get; set; }

        #region internal properties

        internal RetryStrategy RetryStrategy { get; set; }
        
        internal Boolean SkipDatabaseEncryption { get; set; }

        /// <summary>
        /// Clone copies this reference, so a clone and its source share one set and see each
        /// other's additions.
        /// </summary>
        internal HashSet<Guid> InstalledBatchesCache { get; set; }

        #endregion

        /// <summary>
        /// Clones a shallow copy of the current <see cref="DbClientSettings"/>.
        /// </summary>
        /// <returns>DbClientSettings as a clone of the current DbClientSettings.</returns>
        internal DbClientSettings Clone()
        {
            // Shallow copy: the encryption key array, credential, retry strategy and batch cache
            // are shared with the source, not duplicated. ProviderName goes through the validating
            // setter, which accepts it because the source value already passed the same check.
            var result = new DbClientSettings
            {
                AzureBlobStorageAccountName = this.AzureBlobStorageAccountName,
                AzureBlobStorageKey = this.AzureBlobStorageKey,
                AzureSharedAccessKey = this.AzureSharedAccessKey,
                AzureBlobStorageCredential = this.AzureBlobStorageCredential,
                SandboxEnvironment = this.SandboxEnvironment,
                BlobEncryptionKey = this.BlobEncryptionKey,
                BlobStorageType = this.BlobStorageType,
                ConnectionString = this.ConnectionString,
                EnsureBlobContainerExists = this.EnsureBlobContainerExists,
                InstalledBatchesCache = this.InstalledBatchesCache,
                InstallMissingSystemObjects = this.InstallMissingSystemObjects,
                PerformVersionCheck = this.PerformVersionCheck,
                ProviderName = this.ProviderName,
                ReplicaId = this.ReplicaId,
                RetryStrategy = this.RetryStrategy,
                SkipDatabaseEncryption = this.SkipDatabaseEncryption,
                TenantSchema = this.TenantSchema,
                UserAccountId = this.UserAccountId
            };

            return result;
        }
    }
}
