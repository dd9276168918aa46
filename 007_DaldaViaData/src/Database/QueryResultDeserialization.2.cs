using System;
using System.Collections.Concurrent;
using System.Data;
using System.Data.Common;
using System.Linq;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.Security;

namespace DaldaVia.Data.Database
{
    /// <summary>
    /// Holds the context for the QueryResultDeserialization operation
    /// </summary>
    class QueryResultDeserialization
    {
        /// <summary>
        /// Initializes a new instance of the QueryResultDeserialization class
        /// </summary>
        /// <param name="blobStorage">Blob storage</param>
        /// <param name="blobHandling">Blob handling code</param>
        /// <param name="blobEncryptionKey">Blob encryption key</param>
        /// <param name="settings">Select settings</param>
        /// <param name="cache">Select cache</param>
        /// <param name="isSyncMode">Flag indicating if sync mode is active</param>
        /// <param name="versionInfoOnly">Flag indicating if only version info is requested</param>
        public QueryResultDeserialization(BlobStorage blobStorage, BlobHandling blobHandling, byte[] blobEncryptionKey, SelectSettings settings, SelectCache cache, bool isSyncMode, bool versionInfoOnly)
        {
            this.BlobStorage = blobStorage;
            this.BlobHandling = blobHandling;
            this.BlobEncryptionKey = blobEncryptionKey;
            this.Settings = settings;
            this.Cache = cache;
            this.IsSyncMode = isSyncMode;
            this.IsVersionInfoOnly = versionInfoOnly;
        }

        /// <summary>
        /// Gets the current blob storage
        /// </summary>
        public BlobStorage BlobStorage { get; private set; }

        /// <summary>
        /// Gets the current blob handling code
        /// </summary>
        public BlobHandling BlobHandling { get; private set; }

        /// <summary>
        /// Gets the current blob encryption key
        /// </summary>
        public byte[] BlobEncryptionKey { get; private set; }

        /// <summary>
        /// Gets the current select settings
        /// </summary>
        public SelectSettings Settings { get; private set; }

        /// <summary>
        /// Gets the current select cache
        /// </summary>
        public SelectCache Cache { get; private set; }

        /// <summary>
        /// Gets a value indicating if sync mode is active
        /// </summary>
        public bool IsSyncMode { get; private set; }

        /// <summary>
        /// Gets the current flag indicating if this deserialization is for version info only
        /// </summary>
        public bool IsVersionInfoOnly { get; private set; }

        /// <summary>
        /// Deserializes a single table mapped EntityObject from the reader
        /// </summary>
        /// <param name="tableMapping">ResultTableMapping</param>
        /// <param name="row">DbDataReader</param>
        /// <param name="select">Current select instance</param>
        /// <param name="hasVariableSelectList">Flag indicating if the select list is variable</param>
        /// <returns>Deserialized EntityObject</returns>
        internal EntityObject DeserializeRow(ResultTableMapping tableMapping, System.Data.Common.DbDataReader row, AstSelect select, bool hasVariableSelectList)
        {
            EntityObject target = null;

            // A DBNull object uuid means an empty outer-joined row. The method then returns null
            // and skips permission initialization.
            var objectUuidAsObject = row[tableMapping.ObjectUuidColumnIndex];
            // If the source is null, we can simply return null
            if (objectUuidAsObject != System.DBNull.Value)
            {
                var objectUuid = (Guid)objectUuidAsObject;

                // Try to get from cache - if not, create new and add to cache
                if (this.Cache.TryGetValue(tableMapping.ModelEntity, objectUuid, out target))
                {
                    // Found in cache, but still need to check for the relations
                    DeserializeRelations(tableMapping, row, select, target);
                }
                else
                {
                    // Get from cache or create new
                    target = this.Cache.GetOrAdd(tableMapping.ModelEntity, objectUuid, g => tableMapping.ModelEntity.CreateEntityObject<EntityObject>(g, null, false, false, true, this.Settings.Environment));

                    // Read properties first - some relations might have member conditions where the
                    // condition could be true for the current entity and null for a specific read related entity, causing
                    // this entity to be nulled as the related entity is nulled out

                    // Set properties first
                    DeserializeProperties(tableMapping, row, select, hasVariableSelectList, target);

                    // Read relations next
                    DeserializeRelations(tableMapping, row, select, target);

                    // Read version info
                    if (!select.VariableSelectList)
                    {
                        // Row versions arrive most-significant byte first. They are reversed on
                        // little-endian machines so that ToUInt64 reads them correctly. For
                        // example, bytes 00 00 00 00 00 00 00 01 give 1.
                        var creationVersion = BitConverter.IsLittleEndian ? ((byte[])row[tableMapping.CreationVersionColumnIndex]).Reverse().ToArray() : (byte[])row[tableMapping.CreationVersionColumnIndex];
                        var lastUpdateVersion = BitConverter.IsLittleEndian ? ((byte[])row[tableMapping.LastUpdateVersionColumnIndex]).Reverse().ToArray() : (byte[])row[tableMapping.LastUpdateVersionColumnIndex];
                        target.CreationVersion = BitConverter.ToUInt64((byte[])creationVersion, 0);
                        target.LastUpdateVersion = BitConverter.ToUInt64((byte[])lastUpdateVersion, 0);
                        // A DBNull sync source becomes null.
                        target.CurrentSyncSource = (row[tableMapping.CurrentSyncSourceColumnIndex] is System.DBNull ? (Guid?)null : (Guid?)row[tableMapping.CurrentSyncSourceColumnIndex]);
                    }
                }

                // Initialize permissions for new entities
                if (!this.IsSyncMode && !this.Settings.SkipEveryQuerySetEvaluation)
                    PermissionEvaluator.InitializePermissions(target, this.Settings.Environment);
                else
                    PermissionEvaluator.InitializePermissions(target, this.Settings.Environment, PermissionType.Write); // Write permissions suffice for sync
            }
            
            return target;
        }

        /// <summary>
        /// Deserialize the properties for the specified table mapping
        /// </summary>
        /// <param name="tableMapping">Current results table mapping</param>
        /// <param name="row">Database reader</param>
        /// <param name="select">Select query</param>
        /// <param name="hasVariableSelectList">Flag indicating variable select list</param>
        /// <param name="entityObject">Target entity object</param>
        void DeserializeProperties(ResultTableMapping tableMapping, DbDataReader row, AstSelect select, bool hasVariableSelectList, EntityObject entityObject)
        {
            // Deserialize the properties
            foreach (var column in tableMapping.Properties)
            {
                var binaryProperty = column.ModelProperty as BinaryProperty;
                // Requests for version info only skip binary columns entirely, leaving those
                // members unset.
                if (binaryProperty != null)
                {
                    // We have to handle binary properties
                    var value = select.ReadVersionInfoOnly ? System.DBNull.Value : row[column.DbColumnIndex];
                    if (value != System.DBNull.Value)
                    {
                        // Unpack the binary value
                        if (binaryProperty.StorageType == StorageType.BlobStore && this.BlobStorage != null)
                        {
                            // Switch default behaviour for blobs
                            if (this.BlobHandling == BlobHandling.ContainBlobs)
                            {
                                var blobContent = this.BlobStorage.GetBlobContent((Guid)value, binaryProperty.OriginalParentElementGuid, binaryProperty.OriginalElementGuid);
                                var packedBlob = binaryProperty.Unpack(blobContent, this.BlobEncryptionKey);
                                entityObject.SetMember(column.ContentMapIndex, packedBlob, true, false);
                            }
                            else
                            {
                                // Leave ContentId, which is then lazy loaded...
                                entityObject.SetMember(column.ContentMapIndex, row[column.DbColumnIndex], true, false);
                            }
                        }
                        else
                        {
                            // Inline content
                            entityObject.SetMember(column.ContentMapIndex, binaryProperty.Unpack((byte[])value, this.BlobEncryptionKey), true, false);
                        }
                    }
                }
                else if (column.ModelProperty is NumericProperty)
                {
                    // We have to cast all numbers to decimals to emulate a numeric column
                    if (row.GetFieldType(column.DbColumnIndex) == typeof(decimal) && hasVariableSelectList)
                    {
                        if (!row.IsDBNull(column.DbColumnIndex))
                        {
                            var value = row.GetDecimal(column.DbColumnIndex);
                            entityObject.SetMember(column.ContentMapIndex, value, true, false);
                        }
                        else
                        {
                            entityObject.SetMember(column.ContentMapIndex, System.DBNull.Value, true, false);    // "Null" numbers will be handled as "DBNull.Value" in all cases
                        }
                    }
                    else
                    {
                        entityObject.SetMember(column.ContentMapIndex, row[column.DbColumnIndex], true, false);    // Just return the value that is set
                    }
                }
                else
                {
                    // Non binary property, set value directly
                    entityObject.SetMember(column.ContentMapIndex, row[column.DbColumnIndex], true, false);
                }
            }
        }
            
        /// <summary>
        /// Deserialize the relations for the specified table mapping
        /// </summary>
        /// <param name="tableMapping">Current results table mapping</param>
        /// <param name="row">Database reader</param>
        /// <param name="select">Select query</param>
        /// <param name="entityObject">Target entity object</param>
        void DeserializeRelations(ResultTableMapping tableMapping, DbDataReader row, AstSelect select, EntityObject entityObject)
        {
            if (!select.ReadVersionInfoOnly)
            {
                // Deserialize the related objects (objectuuid only) if the relation hasn't been set yet
                foreach (var relation in tableMapping.Relations)
                {
                    if (relation.IsIncludedRelation)
                    {
                        // We only have one relation to load...
                        var relationMapping = relation.Relations.Single();

                        // Deserialize only if not cached and empty or not added yet
                        if (entityObject.GetMemberStatus(relation.RelationIndex) == ObjectStatus.Unavailable || entityObject.RelationIdentifiers.GetMember(relation.RelationName, true) == null || entityObject.GetMember(relation.RelationIndex, true) == null)
                        {
                            // Deserialize the full object - if return object is null, set result object null
                            var relatedObject = this.DeserializeRow(relationMapping, row, select, false);
                            // A null related object leaves the member as it was and does not null
                            // it.
                            if (relatedObject != null)
                            {
                                entityObject.SetMember(relation.RelationIndex, relatedObject, true, false);
                            }
                        }
                    }
                    else
                    {
                        var relationMapping = relation.Relations.Single();

                        // If the member is not already set/deserialized as we want to keep the cache
                        if (entityObject.GetMemberStatus(relation.RelationIndex) == ObjectStatus.Unavailable)
                        {
                            // Set the data as uuid only
                            var foreignKey = row[relationMapping.ObjectUuidColumnIndex];
                            if (foreignKey != System.DBNull.Value)
                            {
                                entityObject.SetMember(relation.RelationIndex, foreignKey, true, false);
                            }
                            else
                            {
                                entityObject.SetMember(relation.RelationIndex, null, true, false);                                
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Manages a per datamodel entity cache of entity objects.
    /// </summary>
    public class SelectCache
    {
        /// <summary>
        /// Initializes a new instance of the SelectCache class.
        /// </summary>
        internal SelectCache()
        {
            this.Caches = new ConcurrentDictionary<ModelEntityBase, ConcurrentDictionary<Guid, EntityObject>>();
        }

        /// <summary>
        /// Gets or sets the caches.
        /// </summary>
        private ConcurrentDictionary<ModelEntityBase, ConcurrentDictionary<Guid, EntityObject>> Caches { get; set; }

        /// <summary>
        /// Creates a new cache instance.
        /// </summary>
        /// <returns>Initialized SelectCache.</returns>
        public static SelectCache CreateInstance()
        {
            return new SelectCache();
        }

        /// <summary>
        /// Tries to retriece the specified data model entity with the given uuid from the cache.
        /// </summary>
        /// <param name="entity">Data model entity.</param>
        /// <param name="guid">Entity objecy.</param>
        /// <param name="entityObject">Object instance.</param>
        /// <returns>True if entity is cached.</returns>
        public bool TryGetValue(ModelEntityBase entity, Guid guid, out EntityObject entityObject)
        {
            ConcurrentDictionary<Guid, EntityObject> cache = null;
            // An entity with no cache yet reports a miss without creating one.
            if (this.Caches.TryGetValue(entity, out cache))
            {
                return cache.TryGetValue(guid, out entityObject);
            }
            else
            {
                entityObject = null;
                return false;
            }
        }

        /// <summary>
        /// Get or adds the entity instance.
        /// </summary>
        /// <param name="entity">Data model entity.</param>
        /// <param name="guid">Entity Uuid.</param>
        /// <param name="factory">Factory Method that will be called if the specified entity uuid is not yet loaded.</param>
        /// <returns>Instance of entity object.</returns>
        public EntityObject GetOrAdd(ModelEntityBase entity, Guid guid, Func<Guid, EntityObject> factory)
        {
            var entityCache = this.Caches.GetOrAdd(entity, meb => new ConcurrentDictionary<Guid, EntityObject>());
            
            return entityCache.GetOrAdd(guid, factory(guid));
        }
    }
}
