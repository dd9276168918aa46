/*
 * Turns one data reader row into an EntityObject, using a ResultTableMapping of column indexes and
 * reusing objects already in the shared SelectCache, so an object repeated across rows is built
 * once. For a new object, DeserializeRow fills properties, relations and version columns; a cached
 * object only has its relations filled again. Included relations recurse back into DeserializeRow
 * on the same row with the related table's mapping. Blob settings decide whether stored blob
 * contents are fetched and unpacked, and the select settings plus sync mode decide how permissions
 * are set on every returned object.
 */
using System;
using System.Linq;
using System.Data.Common;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.Security;


#pragma warning disable CA1508 // Avoid dead conditional code - "!SkipEveryQuerySetEvaluation && !IgnorePermissions" is not always evaluated as dead code!
namespace DaldaVia.Data.Database
{
	internal class QueryResultDeserialization
	{
		public QueryResultDeserialization(BlobStorage blobStorage, BlobHandling blobHandling, byte[] blobEncryptionKey, SelectSettings settings, SelectCache cache, bool isSyncMode, bool versionInfoOnly)
		{
			BlobStorage = blobStorage;
			BlobHandling = blobHandling;
			BlobEncryptionKey = blobEncryptionKey;
			Settings = settings;
			Cache = cache;
			IsSyncMode = isSyncMode;
			IsVersionInfoOnly = versionInfoOnly;
		}

		public BlobStorage BlobStorage { get; private set; }

		public BlobHandling BlobHandling { get; private set; }

		public byte[] BlobEncryptionKey { get; private set; }

		public SelectSettings Settings { get; private set; }

		public SelectCache Cache { get; private set; }

		/// <summary>
		/// Gets a value indicating whether this instance operates in synchronization mode. The permission
		/// evaluation does not happen in this mode, because the server is discon-/reconnected on each query.
		/// </summary>
		/// <value><c>true</c> if this instance operates in synchronization mode; otherwise, <c>false</c>.</value>
		public bool IsSyncMode { get; private set; }

		/// <summary>
		/// Gets a value indicating whether the current column handling is limited to version informations.
		/// </summary>
		/// <value><c>true</c> if version information are read only; otherwise, <c>false</c>.</value>
		public bool IsVersionInfoOnly { get; private set; }

		/// <summary>
		/// Returns null when the mapped object UUID column is DBNull; DeserializeRelations relies
		/// on this to skip an included relation that has no related row.
		/// </summary>
		internal EntityObject DeserializeRow(ResultTableMapping tableMapping, DbDataReader row, AstSelect select, bool hasVariableSelectList)
		{
			EntityObject eo = null;

			object uuidValue = row[tableMapping.ObjectUuidColumnIndex];
			if (uuidValue != DBNull.Value)
			{
				var objectUuid = (Guid)uuidValue;

				EntityObject cachedEntity;
				// A cache hit skips properties and version columns, so later rows for the same
				// UUID never overwrite the first row's values; only relations are read again,
				// subject to the checks in DeserializeRelations.
				if (Cache.TryGetValue(tableMapping.ModelEntity, objectUuid, out cachedEntity))
				{
					// try to deserialize the relations first
					DeserializeRelations(tableMapping, row, select, cachedEntity);

					// only deserialize the first object id and use it from the cache after this
					eo = cachedEntity;
				}
				else
				{
					// it is not an cached entity, so deserialize it and store it in the cache
					eo = Cache.GetOrAdd(
						tableMapping.ModelEntity,
						objectUuid,
						(g) => tableMapping.ModelEntity.CreateEntityObject<EntityObject>(
							g,
							null,
							false,
							false,
							true,
							Settings.Environment));

					// The object is already in the cache here, so a recursive included relation
					// that leads back to the same UUID under the same entity finds it instead of
					// creating another.
					DeserializeProperties(tableMapping, row, select, hasVariableSelectList, eo);

					DeserializeRelations(tableMapping, row, select, eo);

					// read version info only when selected, the actual versions are 
					// not so usefull for synchronizing and the back changes are 
					// just a mess ( 0 when we want for example IdentifierDescriptions
					// and TitleDescriptions.
					if (!select.VariableSelectList)
					{
						// sqlbulktopies doesn't have the same little endian conversation
						// has the ODBC connection, so have to do this conversation till
						// the linux/mono connection is used.
						byte[] creationVersionBytes = BitConverter.IsLittleEndian ? ((byte[])row[tableMapping.CreationVersionColumnIndex]).Reverse().ToArray() : (byte[])row[tableMapping.CreationVersionColumnIndex];
						// On little-endian hosts the bytes are reversed so that ToUInt64 reads
						// them most significant byte first; e.g. column bytes 00 00 00 00 00 00 01
						// 02 yield 258 on any host.
						byte[] lastUpdateVersionBytes = BitConverter.IsLittleEndian ? ((byte[])row[tableMapping.LastUpdateVersionColumnIndex]).Reverse().ToArray() : (byte[])row[tableMapping.LastUpdateVersionColumnIndex];

						eo.CreationVersion = BitConverter.ToUInt64(creationVersionBytes, 0);
						eo.LastUpdateVersion = BitConverter.ToUInt64(lastUpdateVersionBytes, 0);
						// DBNull maps to a null sync source; any other value must be a Guid or the
						// cast throws.
						eo.CurrentSyncSource = Convert.IsDBNull(row[tableMapping.CurrentSyncSourceColumnIndex]) ? null : (Guid?)row[tableMapping.CurrentSyncSourceColumnIndex];
					}
				}

				// Sync mode, SkipEveryQuerySetEvaluation or IgnoreMemberPermissions each give the
				// object full write permission, and only when all three are off is null passed as
				// the permission type. This runs for cached and new objects alike, on every row.
				if (!IsSyncMode && !Settings.SkipEveryQuerySetEvaluation && !Settings.IgnoreMemberPermissions)
				{
					PermissionEvaluator.InitializePermissions(eo, Settings.Environment, null);
				}
				else
				{
					// set permissions to full access when permission evaluator is not called
					PermissionEvaluator.InitializePermissions(eo, Settings.Environment, PermissionType.Write);
				}
			}

			return eo;
		}

		private void DeserializeProperties(ResultTableMapping tableMapping, DbDataReader row, AstSelect select, bool hasVariableSelectList, EntityObject entityObject)
		{
			// set all property content variables
			foreach (var columnMapping in tableMapping.Properties)
			{
				var binaryProperty = columnMapping.ModelProperty as BinaryProperty;
				// Binary columns are handled here only when the select reads more than version
				// info; otherwise they fall through to the branches below.
				if (binaryProperty != null && select.ReadVersionInfoOnly == false)
				{
					object value = row[columnMapping.DbColumnIndex];
					if (value != DBNull.Value)
					{
						// With no BlobStorage configured, blob-stored properties are unpacked from
						// the column bytes like inline binaries.
						if (binaryProperty.StorageType == StorageType.BlobStore && BlobStorage != null)
						{
							// unpack the id of the blob content and try to read it
							// from the blob container
							if (BlobHandling == BlobHandling.ReadBlobs)
							{
								// The column holds the blob's Guid, not its content; the blob is
								// fetched by that Guid and the property's original parent and
								// element Guids, then unpacked with the encryption key.
								byte[] bytes = BlobStorage.GetBlobContent((Guid)value, binaryProperty.OriginalParentElementGuid, binaryProperty.OriginalElementGuid);
								object val = binaryProperty.Unpack(bytes, BlobEncryptionKey);
								entityObject.SetMember(columnMapping.ContentMapIndex, val, true, false);
							}
							else
							{
								// Without ReadBlobs, the raw column value (the blob Guid) is
								// stored as the member instead of the content.
								entityObject.SetMember(columnMapping.ContentMapIndex, row[columnMapping.DbColumnIndex], true, false);
							}
						}
						else
						{
							// unpack the byte array and fall back to handle it like
							// the prior behavior 
							entityObject.SetMember(columnMapping.ContentMapIndex, binaryProperty.Unpack((byte[])value, BlobEncryptionKey), true, false);
						}
					}
				}
				else if (columnMapping.ModelProperty is NumericProperty && row.GetFieldType(columnMapping.DbColumnIndex) == typeof(decimal) && hasVariableSelectList)
				{
					// This branch needs a numeric property, a decimal column and a variable select
					// list; GetDecimal is called because readers such as SqlDataReaderProxy
					// override it to keep the column's scale.
					if (!row.IsDBNull(columnMapping.DbColumnIndex))
					{
						// get the decimal with the mssql specific method which returns a correct scale -> therefor the string conversion in ToString will return the correct value
						var value = row.GetDecimal(columnMapping.DbColumnIndex);
						entityObject.SetMember(columnMapping.ContentMapIndex, value, true, false);
					}
					else
					{
						entityObject.SetMember(columnMapping.ContentMapIndex, DBNull.Value, true, false);
					}
				}
				else
				{
					// read the value from database and set the member in the entity object
					entityObject.SetMember(columnMapping.ContentMapIndex, row[columnMapping.DbColumnIndex], true, false);
				}
			}
		}

		/// <summary>
		/// Relations are read only when the select reads more than version info; each relation
		/// mapping must carry exactly one table mapping, or Single throws.
		/// </summary>
		private void DeserializeRelations(ResultTableMapping tableMapping, DbDataReader row, AstSelect select, EntityObject entityObject)
		{
			// Relations can not have binary properties, skip this if ReadVersionInfoOnly is true.
			if (select.ReadVersionInfoOnly == false)
			{
				// only deserialize RelationElements if is required

				foreach (var relationMapping in tableMapping.Relations)
				{
					if (relationMapping.IsIncludedRelation)
					{
						// deserialize subobject if they are supposed to be included - only set it if not set otherwise because that
						// the included objects are deserialized before alternatives from simple relations...
						var relationMappingTableMapping = relationMapping.Relations.Single();
						// The included object is set when the member is still initialized, its
						// relation identifier is null, or its value is null; otherwise the
						// existing value is kept.
						if (entityObject.GetMemberStatus(relationMapping.RelationIndex) == MemberStatus.Initialized ||
						    entityObject.RelationIdentifiers.GetMember(relationMapping.RelationName, true) == null || entityObject.GetMember(relationMapping.RelationIndex, true) == null)
						{
							// deserialize related entities which have been added as included relationships
							EntityObject includedEntityObj = DeserializeRow(relationMappingTableMapping, row, select, false);

							// A null result means the related UUID column was DBNull, and the
							// member keeps its current value.
							if (includedEntityObj != null)
							{
								entityObject.SetMember(relationMapping.RelationIndex, includedEntityObj, true, false);
							}
						}
					}
					else
					{
						// deserialize normal relations which are "object id" typed and set the object id
						// to the actual entity object.
						var relationMappingTableMapping = relationMapping.Relations.Single();
						// Plain relations are set only while the member is still unset, so a
						// value set earlier, such as an included object, is not overwritten by a
						// bare object id.
						if (entityObject.GetMemberStatus(relationMapping.RelationIndex) == MemberStatus.NotInitialized)
						{
							var objectId = row[relationMappingTableMapping.ObjectUuidColumnIndex];
							if (objectId != DBNull.Value)
							{
								entityObject.SetMember(relationMapping.RelationIndex, objectId, true, false);
							}
							else
							{
								// only allow null values if the relation target is a base type because those
								// values could be derived
								entityObject.SetMember(relationMapping.RelationIndex, null, true, false);
							}
						}
					}
				}
			}
		}
	}
}
#pragma warning restore CA1508 // Avoid dead conditional code
