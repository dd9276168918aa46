namespace DaldaVia.Data.Database
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using DaldaVia.Data.DataModel;

    /// <summary>
    /// The blob storage.
    /// </summary>
    public abstract class BlobStorage
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="BlobStorage"/> class.
        /// </summary>
        /// <param name="clientReplicaId">
        /// The client replica id.
        /// </param>
        protected BlobStorage(Guid clientReplicaId)
        {
            // The container name comes from the replica id's string form, which is a 36-character
            // lowercase "D" format Guid with hyphens, so it passes the length check below.
            this.currentContainer = BuildContainerName(clientReplicaId.ToString());
        }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the blob encryption key.
        /// </summary>
        protected internal byte[] BlobEncryptionKey
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the blob container for current tenant (and Database).
        /// </summary>
        protected internal string CurrentContainer
        {
            get
            {
                // Fixed once in the constructor, so every overload without a container name works
                // in the same container for the life of the instance.
                return this.currentContainer;
            }
        }

        #endregion Properties

        #region Methods
        /// <summary>
        /// Create or open the tenant's container.
        /// </summary>
        public abstract void OpenOrCreateCurrentContainer();

        /// <summary>
        /// Opens the tenant's container.
        /// </summary>
        public abstract void OpenCurrentContainer();

        /// <summary>
        /// The create blob.
        /// </summary>
        /// <param name="blobId">
        /// The blob id.
        /// </param>
        /// <param name="entityId">
        /// The entity id.
        /// </param>
        /// <param name="propertyId">
        /// The property id.
        /// </param>
        /// <param name="blobContent">
        /// The blob content.
        /// </param>
        public void CreateBlob(Guid blobId, Guid entityId, Guid propertyId, byte[] blobContent)
        {
            // The property id is not passed on; only the blob id and the entity id reach the
            // storage call, so the property id has no effect on where the blob lands.
            CreateBlob(CurrentContainer, blobId.ToString(), entityId.ToString(), blobContent);
        }

        /// <summary>
        /// Create blob asynchronously.
        /// </summary>
        /// <param name="blobId">
        /// The blob id.
        /// </param>
        /// <param name="entityId">
        /// The entity id.
        /// </param>
        /// <param name="propertyId">
        /// The property id.
        /// </param>
        /// <param name="blobContent">
        /// The blob content.
        /// </param>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        public Task CreateBlobAsync(Guid blobId, Guid entityId, Guid propertyId, byte[] blobContent)
        {
            return CreateBlobAsync(CurrentContainer, blobId.ToString(), entityId.ToString(), blobContent);
        }

        /// <summary>
        /// Returns the blob content.
        /// </summary>
        /// <param name="blobId">
        /// The blob id.
        /// </param>
        /// <param name="entityId">
        /// The entity id.
        /// </param>
        /// <param name="propertyId">
        /// The property id.
        /// </param>
        /// <returns>
        /// The <see cref="byte[]"/>.
        /// </returns>
        public byte[] GetBlobContent(Guid blobId, Guid entityId, Guid propertyId)
        {
            // The blob is located by blob id and entity id only, so reads must use the same pair
            // that the create call used.
            return this.GetBlobContent(CurrentContainer, blobId.ToString(), entityId.ToString());
        }

        /// <summary>
        /// Async method for returning the blob content.
        /// </summary>
        /// <param name="blobId">
        /// The blob id.
        /// </param>
        /// <param name="entityId">
        /// The entity id.
        /// </param>
        /// <param name="propertyId">
        /// The property id.
        /// </param>
        /// <returns>
        /// The <see cref="byte[]"/>.
        /// </returns>
        public Task<byte[]> GetBlobContentAsync(Guid blobId, Guid entityId, Guid propertyId)
        {
            return this.GetBlobContentAsync(CurrentContainer, blobId.ToString(), entityId.ToString());  
        }

        /// <summary>
        /// Deletes a blob from the blob container.
        /// </summary>
        /// <param name="blobId">The blob ID.</param>
        /// <param name="entityId">The entity ID.</param>
        /// <param name="propertyId">The property ID.</param>
        public void DeleteBlob(Guid blobId, Guid entityId, Guid propertyId)
        {
            // Deletes by blob id and entity id, just as the create and read overloads address the
            // blob.
            this.DeleteBlob(CurrentContainer, blobId.ToString(), entityId.ToString());
        }

        /// <summary>
        /// Create a Blob container with indicated name.
        /// </summary>
        /// <param name="containerName">Name of container to be added</param>
        protected abstract void CreateContainer(string containerName);

        /// <summary>
        /// The create blob.
        /// </summary>
        /// <param name="containerName">
        /// The container name.
        /// </param>
        /// <param name="blobName">
        /// The blob name.
        /// </param>
        /// <param name="categoryName">
        /// The category name.
        /// </param>
        /// <param name="blobContent">
        /// The blob content.
        /// </param>
        protected abstract void CreateBlob(string containerName, string blobName, string categoryName, byte[] blobContent);

        /// <summary>
        /// Create blob asynchronously.
        /// </summary>
        /// <param name="containerName">
        /// The container name.
        /// </param>
        /// <param name="blobName">
        /// The blob name.
        /// </param>
        /// <param name="categoryName">
        /// The category name.
        /// </param>
        /// <param name="blobContent">
        /// The blob content.
        /// </param>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        protected abstract Task CreateBlobAsync(string containerName, string blobName, string categoryName, byte[] blobContent);

        /// <summary>
        /// Deletes the blob.
        /// </summary>
        /// <param name="containerName">
        /// The container name.
        /// </param>
        /// <param name="blobName">
        /// The blob name.
        /// </param>
        /// <param name="categoryName">
        /// The category name.
        /// </param>
        protected abstract void DeleteBlob(string containerName, string blobName, string categoryName);

        /// <summary>
        /// The get blob content.
        /// </summary>
        /// <param name="containerName">
        /// The container name.
        /// </param>
        /// <param name="blobName">
        /// The blob name.
        /// </param>
        /// <param name="categoryName">
        /// The category name.
        /// </param>
        /// <returns>
        /// The <see cref="byte[]"/>.
        /// </returns>
        protected abstract byte[] GetBlobContent(string containerName, string blobName, string categoryName);

        /// <summary>
        /// Returns the blob content.
        /// </summary>
        /// <param name="containerName">
        /// The container name.
        /// </param>
        /// <param name="blobName">
        /// The blob name.
        /// </param>
        /// <param name="categoryName">
        /// The category name.
        /// </param>
        /// <returns>
        /// The <see cref="byte[]"/>.
        /// </returns>
        protected abstract Task<byte[]> GetBlobContentAsync(string containerName, string blobName, string categoryName);

        /// <summary>
        /// A null or empty name gives an empty string rather than an exception, so callers must
        /// handle an empty container name themselves.
        /// </summary>
        internal static string BuildContainerName(string tenantName)
        {
            if (string.IsNullOrEmpty(tenantName))
            {
                return string.Empty;
            }

            // The pattern has no anchors, so it only needs three matching characters somewhere in
            // the name; other characters elsewhere, such as hyphens, still pass.
            if (!containerNameRegex.IsMatch(tenantName))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "'{0}' is not a valid container name", tenantName));
            }

            // This is checked after the pattern test, so a name of 64 or more characters that
            // contains a match fails here with the length message.
            if (tenantName.Length > 63)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Container name '{0}' exceeds the maximum length of 63 characters.", tenantName));
            }

            // Lowercasing makes names that differ only in case map to the same container.
            return tenantName.ToLowerInvariant();
        }

        /// <summary>
        /// Move potentially big data out of the row.
        /// </summary>
        /// <param name="obj">Entity</param>
        /// <param name="forceAddingUnreadBlobsToGarbageCollection">Not evaluated.</param>
        /// <returns>A map of the form "propertyName" -> blob id. The value is null if the content is null.</returns>
        internal IDictionary<string, BlobIdProcessing> SaveObject(EntityObject obj, bool forceAddingUnreadBlobsToGarbageCollection)
        {
            // Keys are property names; a null value means the packed content was null and no blob
            // was written.
            Dictionary<string, BlobIdProcessing> blobSvcIdByPropertyName = new Dictionary<string, BlobIdProcessing>();

            IEnumerable<BinaryProperty> properties = obj.Entity.BinaryBlobProperties;
            // Entities without binary blob properties return an empty map.
            if (properties.Count() > 0)
            {
                // All blobs of a newly created row are stored
                bool forceDownloadAllData = obj.IsNew && !obj.IsDeleted;

                // For an updated row only the changed blobs are stored
                bool gatherLocalDataBeforeUpdate = !obj.IsNew && obj.IsChanged && !obj.IsDeleted;

                // Deleted rows, and existing rows with no changes, write no blobs and return an
                // empty map.
                if (forceDownloadAllData || gatherLocalDataBeforeUpdate)
                {
                    foreach (var binaryProperty in properties)
                    {                        
                        // A new row stores every blob property, while an updated row stores only
                        // the properties whose member status is Changed.
                        bool perFormBlobUpdate = forceDownloadAllData || gatherLocalDataBeforeUpdate && obj.GetMemberStatus(binaryProperty.Name) == MemberStatus.Changed;
                        if (perFormBlobUpdate)
                        {
                            var preparedValue = obj.GetMember(binaryProperty.Name);
                            // A Guid value already refers to a stored blob, so its id is recorded
                            // and nothing is uploaded.
                            if (preparedValue is Guid)
                            {
                                blobSvcIdByPropertyName.Add(binaryProperty.Name, new BlobIdProcessing { BlobUuid = (Guid)preparedValue });
                            }
                            else
                            {
                                // Packing uses the current encryption key, so the key must be set
                                // before saving; stored content can only be read back with the
                                // same key.
                                byte[] byteArrayValue = binaryProperty.Pack(preparedValue, this.BlobEncryptionKey);
                                if (byteArrayValue != null)
                                {
                                    // Every write gets a new blob id, so changing a value creates
                                    // a new blob and does not overwrite the old one.
                                    Guid containerUuid = Guid.NewGuid();
                                    // The blob is written synchronously before its id goes into
                                    // the map, so a failed upload throws and no id is recorded for
                                    // that property.
                                    CreateBlob(this.CurrentContainer, containerUuid.ToString(), obj.Entity.ElementGuid.ToString(), byteArrayValue);
                                    blobSvcIdByPropertyName.Add(binaryProperty.Name, new BlobIdProcessing { BlobUuid = containerUuid });
                                }
                                else
                                {
                                    blobSvcIdByPropertyName.Add(binaryProperty.Name, null);
                                }
                            }
                        }
                    }
                }
            }

            return blobSvcIdByPropertyName;
        }

        #endregion Methods

        #region Data members
        /// <summary>
        /// The current container.
        /// </summary>
        private string currentContainer;

        /// <summary>
        /// Regular expression for container name rules.
        /// </summary>
        private static Regex containerNameRegex = new Regex("[0-9a-z][0-9a-z]{2,62}", RegexOptions.Compiled);
        #endregion Data members
    }
}
