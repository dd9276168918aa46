/*
 * Turns one entity object's pending change into a DbCommand for the tenant schema, choosing
 * delete, insert or update from the object's IsNew, IsChanged and IsDeleted flags. Insert and
 * update both go through PrepareStorageColumns, which picks the columns that the target model
 * contains. PrepareCommand then adds one parameter per column, plus sync-source, optional version
 * and localization parameters. It renders the SQL with DataTemplates for the subclass's Dialect.
 * Any statements that trash changed BLOB properties are put in front of the main statement. The
 * other members wrap single template calls that return SQL text for versions, garbage BLOBs and
 * localized texts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Text;
using DaldaVia.Common;
using DaldaVia.Data.Database.StringTemplates;
using DaldaVia.Data.Database.StringTemplates.SubTemplates;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.Database
{
	/// <summary>
	/// Represents an adapter to synchronize entities between a datamodel and a database.
	/// </summary>
	internal abstract class DbDataAdapter : DbAdapter
	{
		/// <summary>
		/// Initializes a new instance of the DbDataAdapter class.
		/// </summary>
		/// <param name="tenantSchema">The name of the tenant schema for which this instance is used</param>
		protected DbDataAdapter(string tenantSchema) : base(tenantSchema) { }

		/// <summary>
		/// Passed to BinaryProperty.Pack in GetParameterValue when binary property values are
		/// turned into parameter values.
		/// </summary>
		protected internal byte[] BlobEncryptionKey { get; set; }

		#region Database Commands

		/// <summary>
		/// Gets the command to update the supplied entity.
		/// </summary>
		public virtual DbCommand GetCommandFromObject(DbConnection connection, EntityObject entityObject, ulong version, IDictionary<string, BlobIdProcessing> blobGuids, Model model)
		{
			var command = connection.CreateCommand();
			var dbParameter = command.CreateParameter();

			// For an entity named "Order" the parameter is "@OrderUuid". It is added first and is
			// shared by the delete, insert and update statements.
			dbParameter.ParameterName = string.Format(CultureInfo.InvariantCulture, "@{0}", entityObject.Entity.Name + "Uuid");
			dbParameter.Value = entityObject.ObjectUuid;
			command.Parameters.Add(dbParameter);

			// Deleted and not new leads to a delete. Deleted and new throws. New leads to an
			// insert. Not new and changed leads to an update. Any other state throws.
			if (entityObject.IsDeleted)
			{
				if (!entityObject.IsNew)
				{
					var template = new DataTemplates(this.Dialect);
					template.Delete(TenantSchema, entityObject.Entity, entityObject.Entity.DependentRelationPaths);
					var deleteStatement = template.TransformText();
					// The BLOB trash statements come before the delete, so the object's BLOB ids
					// are recorded while the row still exists.
					command.CommandText = this.GetCommandTextForTrashingBlobProperties(entityObject, null) + deleteStatement;
					AddTombstoneParameters(entityObject.ObjectUuid, entityObject.Entity.ElementGuid, entityObject.CurrentSyncSource, entityObject.CreationVersion, version, command);
				}
				else
				{
					const string exceptionString = "Object cannot be deleted because it is not created yet.";
					Logger.Write(LogLevel.Error, exceptionString);
					throw new InvalidOperationException(exceptionString);
				}
			}
			else if (entityObject.IsNew && !entityObject.IsDeleted)
			{
				var storageColumnsEnumerable = PrepareStorageColumns(entityObject, model, DatabaseOperation.Insert);

				// im insert soll die spalte SYS_OperationTimestamp nicht mit eingefügt werden
				if (entityObject.Entity.Name == "SYS_AuditTrail" && Dialect != SqlDialect.SqlCompact)
				{
					storageColumnsEnumerable = storageColumnsEnumerable.Where(c => c.Name != "SYS_OperationTimestamp");
				}

				PrepareCommand(entityObject, command, dbParameter, storageColumnsEnumerable, DatabaseOperation.Insert, version, blobGuids, model);
			}
			else if (!entityObject.IsNew && entityObject.IsChanged && !entityObject.IsDeleted)
			{
				var storageColumnsEnumerable = PrepareStorageColumns(entityObject, model, DatabaseOperation.Update);

				// This early return gives back a command that holds only the Uuid parameter and
				// has no CommandText assigned here.
				if (storageColumnsEnumerable.Count() == 0)
				{
					//All members have been changed so that actually no changes are left over.
					//(E.g. happens after FillFromDatabase has been called, when an object has been changed before).
					//Skip the update of the DC object in this case
					return command;
				}

				PrepareCommand(entityObject, command, dbParameter, storageColumnsEnumerable, DatabaseOperation.Update, version, blobGuids, model);
			}
			else
			{
				var exceptionString = string.Format(CultureInfo.InvariantCulture, "Object cannot be saved: {0}", entityObject.ToString());
				Logger.Write(LogLevel.Error, exceptionString);
				throw new InvalidOperationException(exceptionString);
			}

			return command;
		}

		public virtual string GetCommandTextForTrashingBlobProperties(EntityObject obj, IDictionary<string, BlobIdProcessing> blobGuids)
		{
			bool isInsert = obj.IsNew && !obj.IsDeleted;
			// Because && binds tighter than ||, the Changed status check below applies only to
			// updates. Inserts and deletes trash every BLOB property.
			bool isUpdate = !obj.IsNew && obj.IsChanged && !obj.IsDeleted;
			bool isDelete = obj.IsDeleted;
			var result = new StringBuilder();

			foreach (var property in obj.Entity.BinaryBlobProperties)
			{
				if (isDelete || isInsert || isUpdate && obj.GetMemberStatus(property.Name) == MemberStatus.Changed)
				{
					// Trash BLOB parts to be later captured by a garbage job
					object currentBlobId = obj.GetMember(property.Name);

					var template = new DataTemplates(this.Dialect);
					// Only a Guid member value is passed on as the current BLOB id. A null or any
					// other value is passed as null.
					template.AddBlobsToGarbageCollection(TenantSchema, obj.Entity, property, currentBlobId is Guid ? currentBlobId : null);

					result.Append(template.TransformText());
					// A GO line follows each property's statement, so every trash statement stands
					// in its own batch before the main statement.
					result.Append("\nGO\n");
				}
			}
			return result.ToString();
		}

		public virtual string GetGarbageBlobCommandText()
		{
			var template = new DataTemplates(this.Dialect);
			template.GetGarbageBlobs(TenantSchema);
			return template.TransformText();
		}

		public virtual string GetGarbageBlobCleanupCommandText()
		{
			// Uses SqlDataTemplate rather than DataTemplates. The tenant schema and dialect are
			// passed in the same way.
			var template = new SqlDataTemplate(this.Dialect);
			template.CleanupBlobGarbageCollection(this.TenantSchema);
			return template.TransformText();
		}

		public virtual string GetGetVersionInfoText(ModelEntityBase modelEntity)
		{
			var template = new DataTemplates(this.Dialect);
			template.GetVersionInfo(TenantSchema, modelEntity);
			return template.TransformText();
		}

		public virtual string GetLastUpdateVersionsOfEntitiesText(string[] entities)
		{
			var template = new DataTemplates(this.Dialect);
			template.GetLastUpdateVersionsOfEntities(TenantSchema, entities);
			return template.TransformText();
		}

		public virtual string GetGetVersionInfoOfDeadText()
		{
			var template = new DataTemplates(this.Dialect);
			template.GetVersionInfoOfDead(TenantSchema);
			return template.TransformText();
		}

		#endregion

		#region Localization

		/// <summary>
		/// Returns localized texts of all localizable propertiies.
		/// </summary>
		internal string GetReadLocalizedTextValuesCommandText(EntityObject obj, Culture[] cultures)
		{
			var template = new DataTemplates(this.Dialect);
			template.ReadLocalizedTextValues(TenantSchema, obj, cultures);
			return template.TransformText();
		}

		internal string GetStoreLocalizedTextValuesCommandText(EntityObject obj)
		{
			var template = new DataTemplates(this.Dialect);
			template.StoreLocalizedTextValues(TenantSchema, obj);
			return template.TransformText();
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Follows column.EntityObjectProperties from obj one member at a time. For example, the
		/// path ["Customer", "Name"] reads Customer from obj, then Name from that customer. A
		/// relation column yields the related object's ObjectUuid. A null end value yields DBNull.
		/// </summary>
		private static object GetParameterValue(EntityObject obj, StorageColumn column, byte[] blobEncryptionKey)
		{
			object value = obj;
			object result = DBNull.Value;

			foreach (var propertyName in column.EntityObjectProperties)
			{
				var objValue = value as EntityObject;
				// If the path reaches a value that is not an EntityObject before its end, the walk
				// stops and that value, or DBNull if it is null, is the result.
				if (objValue == null)
					break;

				value = objValue.GetActualMember(propertyName, true);

				if (!column.IsRelation)
				{
					// The lookup uses the entity of the object currently reached along the path.
					var property = objValue.Entity.Properties[propertyName] as BinaryProperty;
					if (property != null)
						value = property.Pack(value, blobEncryptionKey);
				}

				if (value == null && column.IsRelation)
				{
					// If a relation member is not loaded, the stored relation identifier for that
					// member is used in its place.
					var entityObjectRelationUuid = objValue.RelationIdentifiers[propertyName];
					if (entityObjectRelationUuid != null)
					{
						value = entityObjectRelationUuid;
					}
				}
			}
			if (value != null)
			{
				var relatedObj = value as EntityObject;
				if (column.IsRelation && relatedObj != null)
				{
					// For relations, we want the ObjectUuid, not the whole object
					result = relatedObj.ObjectUuid;
				}
				else
				{
					// For all other DataTypes, we want the value as is
					result = value;
				}
			}

			return result;
		}

		private static IEnumerable<StorageColumn> PrepareStorageColumns(EntityObject obj, Model model, DatabaseOperation operation)
		{
			// Any operation other than Insert or Update gives null.
			return operation == DatabaseOperation.Insert
					   ? PrepareStorageColumnsForInsert(obj, model)
					   : operation == DatabaseOperation.Update
							 ? PrepareStorageColumnsForUpdate(obj, model)
							 : (IEnumerable<StorageColumn>)null;
		}

		private static IEnumerable<StorageColumn> PrepareStorageColumnsForUpdate(EntityObject obj, Model model)
		{
			ModelEntityBase modelEntity = null;
			if (model.Entities.TryGetValue(obj.Entity.Name, out modelEntity))
			{
				// Takes fully persisted properties that the target model's entity also lists,
				// without the object's own Uuid property. These are joined with the changed member
				// names on the storage column name, not on the property name.
				var properties = (from p in obj.Entity.Properties.Where(p => p is PersistedProperty && p.PersistBehavior == PersistBehavior.Full && modelEntity.Properties.Contains(p.Name)).Cast<PersistedProperty>()
								  where !p.Name.Equals(obj.Entity.Name + "Uuid")
								  select p).Join(obj.GetChangedMembers(),
												 property => property.StorageColumn.Name,
												 member => member,
												 (property, member) => property.StorageColumn);
				// Relation columns match a changed member by the name "Relation_" + member. For
				// example, a changed "Owner" selects the column "Relation_Owner".
				var relationProperties = from r in obj.Entity.Relations.Where(r => r.PersistBehavior == PersistBehavior.Full && modelEntity.Relations.Contains(r.Name))
										 from column in r.StorageColumns
										 select new { relation = r, column }
											 into a
											 join member in obj.GetChangedMembers()
												on a.column.Name equals "Relation_" + member
											 select a.column;

				// ToList runs the query once, so the Count and ToArray calls made later do not run
				// the joins again.
				return properties.Concat(relationProperties).ToList();
			}
			else
			{
				Logger.Write(LogLevel.Warning, string.Format("Entity with name '{0}' does not exist in the target datamodel.", obj.Entity.Name));
				// Returns null when the object's entity is not in the target model.
				return null;
			}
		}

		private static IEnumerable<StorageColumn> PrepareStorageColumnsForInsert(EntityObject obj, Model model)
		{
			ModelEntityBase modelEntity = null;
			if (model.Entities.TryGetValue(obj.Entity.Name, out modelEntity))
			{
				// Same filters as the update case but without the changed-member join, so every
				// matching column is inserted.
				var properties = from p in obj.Entity.Properties.Where(p => p is PersistedProperty && p.PersistBehavior == PersistBehavior.Full && modelEntity.Properties.Contains(p.Name)).Cast<PersistedProperty>()
								 where !p.Name.Equals(obj.Entity.Name + "Uuid")
								 select p.StorageColumn;
				var relationProperties = from r in obj.Entity.Relations.Where(r => r.PersistBehavior == PersistBehavior.Full && modelEntity.Relations.Contains(r.Name))
										 from column in r.StorageColumns
										 select column;

				return properties.Concat(relationProperties).ToList();
			}
			else
			{
				Logger.Write(LogLevel.Warning, string.Format("Entity with name '{0}' does not exist in the target datamodel.", obj.Entity.Name));
				return null;
			}
		}

		private void PrepareCommand(EntityObject obj, DbCommand command, DbParameter dbParameter, IEnumerable<StorageColumn> storageColumns, DatabaseOperation dbOperation, ulong version, IDictionary<string, BlobIdProcessing> blobGuids, Model model)
		{
			foreach (var column in storageColumns)
			{
				dbParameter = this.CreateParameter(command, column.DataType);
				dbParameter.ParameterName = string.Format(CultureInfo.InvariantCulture, "@{0}", column.Name);

				// For a column stored on BLOB storage with an entry in blobGuids, the parameter
				// holds the entry's BlobUuid, or DBNull when the entry is null. In every other
				// case the value comes from the object itself.
				if (column.IsStoredOnBlobStorage && blobGuids != null && blobGuids.ContainsKey(column.Name))
				{
					var currentBlob = blobGuids[column.Name];
					dbParameter.Value = currentBlob == null ? DBNull.Value : (object)currentBlob.BlobUuid;
				}
				else
				{
					dbParameter.Value = GetParameterValue(obj, column, BlobEncryptionKey);
				}

				command.Parameters.Add(dbParameter);
			}

			// Only the SQL Compact adapter gets @version, as the byte form that UnsignedLongToByte
			// produces from version.
			if (this is SqlCompactDataAdapter)
			{
				// For SQL Compact, the BYTE version is explicitly generated in Insert/Update => pass it as parameter
				var paramTimestamp = CreateParameter(command, typeof(byte[]));
				paramTimestamp.ParameterName = "@version";
				paramTimestamp.Value = DbAdapter.UnsignedLongToByte(version);
				command.Parameters.Add(paramTimestamp);
			}

			// @syncSource is always added, and it is DBNull when the object has no current sync
			// source.
			var paramSyncSource = CreateParameter(command, typeof(Guid));
			paramSyncSource.ParameterName = "@syncSource";
			if (obj.CurrentSyncSource.HasValue)
				paramSyncSource.Value = obj.CurrentSyncSource;
			else
				paramSyncSource.Value = DBNull.Value;
			command.Parameters.Add(paramSyncSource);

			var dataTemplates = new DataTemplates(this.Dialect);

			if (model.HasCultures())
			{
				// Chosen from the current thread culture through the model, so the result depends
				// on the calling thread.
				dataTemplates.PrimaryCulture = model.GetDesiredCultureOrDefault(System.Threading.Thread.CurrentThread.CurrentCulture);

				if (obj.LocalizedPropertyValues != null)
				{
					foreach (var localizedProperty in obj.LocalizedPropertyValues.Values)
					{
						foreach (var localizedValue in localizedProperty.Localizations.Values)
						{
							var paramValue = this.CreateParameter(command, typeof(string));
							// For a property "Title" the name is "@Title_" followed by the
							// culture's DatabaseName. There is one parameter per property and
							// culture. Empty or null texts are stored as DBNull.
							paramValue.ParameterName = "@" + localizedProperty.Property.Name + "_" + localizedValue.Culture.DatabaseName;

							if (!string.IsNullOrEmpty(localizedValue.Value))
								paramValue.Value = localizedValue.Value;
							else
								paramValue.Value = DBNull.Value;

							command.Parameters.Add(paramValue);
						}
					}
				}
			}

			if (dbOperation == DatabaseOperation.Insert)
			{
				dataTemplates.Insert(TenantSchema, obj.Entity, storageColumns.ToArray());
				// Localization statements are appended after every insert or update, whether or
				// not the model has cultures.
				AddLocalizationCode(obj, dataTemplates);
			}
			else if (dbOperation == DatabaseOperation.Update)
			{
				dataTemplates.Update(TenantSchema, obj.Entity, storageColumns.ToArray());
				AddLocalizationCode(obj, dataTemplates);
			}

			// The BLOB trash text goes first and receives blobGuids. The insert or update and the
			// localization statements follow it.
			command.CommandText = GetCommandTextForTrashingBlobProperties(obj, blobGuids) + dataTemplates.TransformText();
		}

		private void AddLocalizationCode(EntityObject obj, DataTemplates dataTemplates)
		{
			// A blank line, a GO line and a blank line separate the main statement from the
			// localized-text statements.
			dataTemplates.WriteLine();
			dataTemplates.GO();
			dataTemplates.WriteLine();

			dataTemplates.StoreLocalizedTextValues(TenantSchema, obj);
		}

		#endregion

		#region SqlDialect

		/// <summary>
		/// Decides the SQL flavor for every template this adapter renders. Both the SYS_AuditTrail
		/// rule and the template output depend on it.
		/// </summary>
		public abstract SqlDialect Dialect { get; }

		#endregion
	}
}
