/*
 * Turns schema-change operations on model elements into parameterized database commands.
 * GetCommandFromOperation picks a builder method from the element's runtime type. Each builder
 * checks the element's identifier on create and update. It then has a SchemaTemplates instance for
 * the adapter's dialect write the create, update or drop text for the tenant schema, and fills the
 * command with the element's metadata parameters. Delete builders also add tombstone parameters,
 * and the dispatcher then appends shared @creationVersion, @version and @syncSource parameters.
 * Most parameters go through the wrapped adapter's CreateParameter and the two AddParameter
 * overloads, which map null or empty values to DBNull or to a fallback name.
 */
namespace DaldaVia.Data.Database
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Text;
    using System.Xml;

    using DaldaVia.Common;
    using DaldaVia.Data.Database.StringTemplates;
    using DaldaVia.Data.DataModel;
    using DaldaVia.Data.DataModel.Actions;
    using DaldaVia.Data.DataModel.Triggers;
    using DaldaVia.Data.Security;

    /// <summary>
    /// The database schema adapter implements database operation generation for schema changes.
    /// </summary>
    internal class DbSchemaAdapter
    {
        /// <summary>
        /// The database adapter.
        /// </summary>
        private DbDataAdapter dbadapter;

        /// <summary>
        /// Is version parameter required.
        /// </summary>
        private bool requiresVersionParameter;

        /// <summary>
        /// Initializes a new instance of the <see cref="DbSchemaAdapter"/> class.
        /// </summary>
        /// <param name="dbadapter">The database adapter.</param>
        /// <param name="requiresVersionParameter">Is version parameter required.</param>
        internal DbSchemaAdapter(DbDataAdapter dbadapter, bool requiresVersionParameter)
        {
            // The adapter supplies the dialect, the tenant schema and typed parameter creation,
            // and every builder below draws on all three.
            this.dbadapter = dbadapter;
            // When true, GetCommandFromOperation adds a @version binary parameter to every command
            // it returns. When false, that parameter is left off entirely rather than set to
            // DBNull.
            this.requiresVersionParameter = requiresVersionParameter;
        }

        /// <summary>
        /// Gets the Dialect.
        /// </summary>
        public SqlDialect Dialect
        {
            get
            {
                // Passes through the wrapped adapter's dialect, the same one that each
                // SchemaTemplates instance in this class is built with.
                return this.dbadapter.Dialect;
            }
        }

        /// <summary>
        /// Builds the command from the operation.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="operation">The operation.</param>
        /// <param name="version">The version.</param>
        /// <param name="currentSyncSource">The current sync source.</param>
        /// <param name="dbClient">The database client.</param>
        /// <returns>
        /// A new <see cref="DbCommand" /> instance..
        /// </returns>
        /// <exception cref="System.ArgumentException">The specified element type of the operation is not supported.</exception>
        public virtual DbCommand GetCommandFromOperation(DbConnection connection, Operation operation, ulong version, Guid? currentSyncSource, DbClient dbClient)
        {
            // Holds the builder's result. The Model branch returns null before any of the shared
            // parameters below are added, and every other path either assigns this or throws.
            DbCommand command = null;

            // Model
            if (operation.Element is ModelEntityBase)
            {
                // The checks run top to bottom and the first matching type wins. An element whose
                // type derives from more than one listed type goes to the earliest branch, so
                // reordering these branches changes which builder runs.
                command = this.GetCommandFromModelEntityOperation(connection, operation);
            }

            // ModelValidationRule
            else if (operation.Element is ValidationRule)
            {
                command = this.GetCommandFromModelValidationRuleOperation(connection, operation);
            }

            // ModelProperty
            else if (operation.Element is ModelProperty)
            {
                // Only the property and culture builders receive dbClient, because they ask the
                // database which localized columns already exist before deciding which per-culture
                // columns to create, update or drop.
                command = this.GetCommandFromModelPropertyOperation(connection, operation, dbClient);
            }

            // Relation, LogicalRelation
            else if (operation.Element is RelationBase)
            {
                // RelationBase covers both Relation and LogicalRelation, and the relation builder
                // tells the two apart itself through an isLogical flag.
                command = this.GetCommandFromModelRelationOperation(connection, operation);
            }

            // ModelEntityInterface
            else if (operation.Element is ModelEntityInterface)
            {
                command = this.GetCommandFromModelEntityInterfaceOperation(connection, operation);
            }

            // ModelAction
            else if (operation.Element is ModelAction)
            {
                command = this.GetCommandFromModelActionOperation(connection, operation);
            }

            // EntityView
            else if (operation.Element is EntityView)
            {
                command = this.GetCommandFromEntityViewOperation(connection, operation);
            }

            // Permission
            else if (operation.Element is Permission)
            {
                command = this.GetCommandFromPermissionOperation(connection, operation);
            }

            // NamedSetDefinition
            else if (operation.Element is NamedSetDefinition)
            {
                command = this.GetCommandFromNamedSetDefinitionOperation(connection, operation);
            }

            // Trigger
            else if (operation.Element is Trigger)
            {
                command = this.GetCommandFromTriggerOperation(connection, operation);
            }

            // Culture
            else if (operation.Element is Culture)
            {
                // A Model element itself produces no command: the next branch returns null without
                // touching parameters, so callers must expect a null result for that case.
                command = this.GetCommandFromCultureOperation(connection, operation, dbClient);
            }

            // Model
            else if (operation.Element is Model)
            {
                // just ignore the model.
                return null;
            }

            // UnkownType
            else
            {
                // Any other element type is logged at error level and rejected with an
                // ArgumentException. The message formats the element, so its ToString output
                // appears both in the log and in the exception.
                string message = string.Format(CultureInfo.InvariantCulture, "The specified element type of the operation is not supported: {0}", operation.Element);
                Logger.Write(LogLevel.Error, message);
                throw new ArgumentException(message, "operation");
            }

            // Delete commands also carry the deleted element's creation version as a byte array.
            // The builder has already added its tombstone parameters, so this parameter comes
            // after them in the collection.
            if (operation is DeleteOperation)
            {
                DbParameter parameter = this.dbadapter.CreateParameter(command, typeof(byte[]));
                parameter.ParameterName = "@creationVersion";
                parameter.Value = DbAdapter.UnsignedLongToByte(operation.Element.CreationVersion);
                command.Parameters.Add(parameter);
            }

            // @version carries the version argument, converted to bytes the same way as
            // @creationVersion, and is added only when the instance was built with
            // requiresVersionParameter set.
            if (this.requiresVersionParameter)
            {
                DbParameter parameterVersion = this.dbadapter.CreateParameter(command, typeof(byte[]));
                parameterVersion.ParameterName = "@version";
                parameterVersion.Value = DbAdapter.UnsignedLongToByte(version);
                command.Parameters.Add(parameterVersion);
            }

            // @syncSource is added to every command, so the generated text can always refer to it.
            // A missing sync source is bound as DBNull rather than as a null value.
            DbParameter parameterSyncSource = this.dbadapter.CreateParameter(command, typeof(Guid));
            parameterSyncSource.ParameterName = "@syncSource";
            if (!currentSyncSource.HasValue)
            {
                parameterSyncSource.Value = DBNull.Value;
            }
            else
            {
                parameterSyncSource.Value = currentSyncSource;
            }

            command.Parameters.Add(parameterSyncSource);

            // The returned command was created on the caller's connection and is not executed or
            // disposed here.
            return command;
        }

        /// <summary>
        /// Gets the local model version command text.
        /// </summary>
        /// <returns>a <see cref="string"/> with the command text.</returns>
        public virtual string GetLocalModelVersionCommandText()
        {
            // Builds only the SQL text that reads the tenant schema's local model version. No
            // command or parameters are created, so the caller binds and runs it.
            SchemaTemplates templates = new SchemaTemplates(this.dbadapter.Dialect);
            templates.GetLocalModelVersion(this.dbadapter.TenantSchema);
            return templates.TransformText();
        }

        /// <summary>
        /// Serializes a object into string.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>a <see cref="string"/> with the serialized object</returns>
        internal static string SerializeObject(object obj)
        {
            // Serializes against the object's runtime type, so a derived type is written with its
            // own data contract rather than a base one. A null obj throws NullReferenceException
            // at GetType.
            Type t = obj.GetType();
            return DbSchemaAdapter.SerializeObject(obj, t);
        }

        /// <summary>
        /// Checks if an identifier is Ok.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="identifier">The identifier.</param>
        private static void CheckIdentifier(string message, string identifier)
        {
            // Throws for any name that ModelElement.IsValidIdentifier refuses. Every builder that
            // calls this does so before a template is created, so an invalid name stops command
            // building before any SQL text exists.
            if (!ModelElement.IsValidIdentifier(identifier))
            {
                throw new InvalidIdentifierException(message, identifier);
            }
        }

        /// <summary>
        /// Serializes a object into string.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="t">The object type.</param>
        /// <returns>a <see cref="string"/> with the serialized object.</returns>
        private static string SerializeObject(object obj, Type t)
        {
            // The XML is written into memory as UTF-16 and then decoded with the same encoding
            // object, so the byte form never leaves this method and only the string is returned.
            var memoryStream = new MemoryStream();
            var uEncoding = new UnicodeEncoding();

            var xmlTextWriter = new XmlTextWriter(memoryStream, uEncoding);
            // The serializer is bound to the given type. WriteObject throws if the object cannot
            // be written under that data contract.
            var contractSerializer = new DataContractSerializer(t);
            contractSerializer.WriteObject(xmlTextWriter, obj);

            // Closing the writer flushes its buffered output into the memory stream, and reading
            // the array before that could miss the end of the XML. MemoryStream.ToArray still
            // works after the stream is closed.
            xmlTextWriter.Close();
            memoryStream.Close();

            return uEncoding.GetString(memoryStream.ToArray());
        }

        /// <summary>
        /// Gets the command from model entity operation.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="operation">The operation.</param>
        /// <returns> A <see cref="DbCommand"/> with the operation.</returns>
        /// <exception cref="System.ArgumentException">The specified element type of the operation is not supported..</exception>
        private DbCommand GetCommandFromModelEntityOperation(DbConnection connection, Operation operation)
        {
            // The exact runtime type of the operation is compared below. An instance of a subclass
            // of CreateOperation, UpdateOperation or DeleteOperation therefore matches none of the
            // branches and ends in the ArgumentException at the bottom.
            Type type = operation.GetType();
            ModelEntityBase entity = operation.Element as ModelEntityBase;
            bool isDelete = operation is DeleteOperation;

            if (entity != null)
            {
                // Identifier checks apply only to create and update, so an entity is dropped
                // whatever its name is.
                if (!isDelete)
                {
                    DbSchemaAdapter.CheckIdentifier(string.Format("'{0}' is not a valid identifier", entity.NonPrefixedName), entity.NonPrefixedName);
                }

                if (type == typeof(CreateOperation))
                {
                    SchemaTemplates createEntity = new SchemaTemplates(this.dbadapter.Dialect);
                    // The template receives the tenant schema and the entity itself.
                    // AddEntityParameters then binds the same entity's metadata, and the generated
                    // text refers to those parameter names.
                    createEntity.CreateEntity(this.dbadapter.TenantSchema, entity);

                    DbCommand command = connection.CreateCommand();

                    this.AddEntityParameters(entity, command);

                    command.CommandText = createEntity.TransformText();
                    return command;
                }
                else if (type == typeof(UpdateOperation))
                {
                    SchemaTemplates updateEntity = new SchemaTemplates(this.dbadapter.Dialect);
                    // Update binds exactly the same parameter set as create, so the update text
                    // can use the same names.
                    updateEntity.UpdateEntity(this.dbadapter.TenantSchema, entity);

                    DbCommand command = connection.CreateCommand();

                    this.AddEntityParameters(entity, command);

                    command.CommandText = updateEntity.TransformText();
                    return command;
                }
                else if (type == typeof(DeleteOperation))
                {
                    SchemaTemplates dropEntity = new SchemaTemplates(this.dbadapter.Dialect);

                    DeleteOperation deleteOperation = operation as DeleteOperation;

                    // Each property in BinaryBlobProperties is registered for garbage collection
                    // before the entity is dropped, and each registration is followed by a GO
                    // line. Example: with two such properties, the text holds registration, GO,
                    // registration, GO, then the drop statement.
                    foreach (BinaryProperty property in ((ModelEntityBase)deleteOperation.Element).BinaryBlobProperties)
                    {
                        dropEntity.AddBlobColumnToGarbageCollection(this.dbadapter.TenantSchema, (ModelEntityBase)deleteOperation.Element, property);
                        dropEntity.Write("\nGO\n");
                    }

                    // The delete operation's parent is read as the Model. The tombstone step below
                    // uses it to look up the model entity keyed Entity, so it relies on
                    // ParentElement being that Model.
                    Model model = deleteOperation.ParentElement as Model;

                    // drop entity
                    dropEntity.DropEntity(this.dbadapter.TenantSchema, entity);

                    DbCommand command = connection.CreateCommand();

                    this.AddEntityParameters(entity, command);

                    // After the text is set, tombstone parameters are added. The dead UUID is the
                    // entity's own GUID, and the entity UUID is the GUID of the model's entity
                    // keyed Entity.
                    command.CommandText = dropEntity.TransformText();

                    // add tombstone
                    this.AddTombstoneUuidParameters(entity.ElementGuid, model.Entities["Entity"].ElementGuid, command);

                    return command;
                }
            }

            // Reached when the element is not a ModelEntityBase or the operation is none of the
            // three exact types.
            throw new ArgumentException("The specified element type of the operation is not supported.", "operation");
        }

        /// <summary>
        /// Gets the command from model property operation.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="operation">The operation.</param>
        /// <param name="dbClient">The database client.</param>
        /// <returns> A <see cref="DbCommand"/> with the operation.</returns>
        /// <exception cref="System.ArgumentException">The specified element type of the operation is not supported..</exception>
        private DbCommand GetCommandFromModelPropertyOperation(DbConnection connection, Operation operation, DbClient dbClient)
        {
            Type type = operation.GetType();
            DeleteOperation deleteOperation = operation as DeleteOperation;
            // On delete the model is resolved from ParentElement, and otherwise from the property
            // itself. The delete branch checks it for null before using its cultures, and the
            // create and update branches read it only for localized text properties.
            var model = operation is DeleteOperation ? Model.GetModel(deleteOperation.ParentElement) : Model.GetModel(operation.Element);
            ModelProperty property = operation.Element as ModelProperty;
            bool isDelete = operation is DeleteOperation;

            if (property != null)
            {
                if (!isDelete)
                {
                    // Create and update require a valid non-prefixed name. Delete skips the check,
                    // so a property with a name that is now invalid can still be dropped.
                    DbSchemaAdapter.CheckIdentifier(string.Format("'{0}' is not a valid identifier", property.NonPrefixedName), property.NonPrefixedName);
                }

                // A property that is not a PersistedProperty leaves this null. It then gets no
                // storage columns and no length or precision value.
                PersistedProperty persistedProperty = property as PersistedProperty;

                if (type == typeof(CreateOperation) || type == typeof(UpdateOperation))
                {
                    DbCommand command = connection.CreateCommand();

                    // For create and update, the whole property is serialized to XML into
                    // @MetadataXml. This parameter comes from the command's own CreateParameter
                    // with DbType String, not from the adapter's typed CreateParameter.
                    DbParameter metadataXmlParameter = command.CreateParameter();
                    metadataXmlParameter.ParameterName = "@MetadataXml";
                    metadataXmlParameter.DbType = DbType.String;
                    metadataXmlParameter.Value = DbSchemaAdapter.SerializeObject(operation.Element);
                    command.Parameters.Add(metadataXmlParameter);

                    object lengthPrecisionParameterValue = null;

                    StorageColumn[] storageColumns = null;

                    if (persistedProperty != null)
                    {
                        // A persisted property contributes its single storage column, wrapped in
                        // an array because the template methods take an array.
                        storageColumns = new StorageColumn[] { persistedProperty.StorageColumn };

                        // Reflection finds the public properties of the runtime type that carry a
                        // SchemaDatabaseMappingAttribute marked PropertyLengthPrecision. Each
                        // property subclass can then expose its own length or precision member
                        // without this method knowing the member's name.
                        var properties =
                            from p in property.GetType().GetProperties()
                            where (from a in p.GetCustomAttributes(true) where a is SchemaDatabaseMappingAttribute && ((SchemaDatabaseMappingAttribute)a).SchemaDatabaseColumn == SchemaDatabaseColumn.PropertyLengthPrecision select a).Count() > 0
                            select p;

                        if (properties != null && properties.Count() > 0)
                        {
                            // Only the first matching member is read, by invoking its getter on
                            // the property instance. If no member matches, the value stays null
                            // and the template receives null.
                            lengthPrecisionParameterValue = property.GetType().InvokeMember(properties.First().Name, BindingFlags.GetProperty, null, property, new object[] { }, CultureInfo.InvariantCulture);
                        }
                    }

                    // Templates
                    SchemaTemplates dropProperty = new SchemaTemplates(this.dbadapter.Dialect);

                    // Creating a localized text property asks the database which per-culture
                    // columns already exist and passes only the missing cultures. Example:
                    // property Title and cultures with DatabaseName de and fr; if Title_de is
                    // reported, only the fr culture reaches CreateProperty.
                    if (type == typeof(CreateOperation))
                    {
                        // if culture tables already exist, dont create columns locally
                        if (operation.Element is TextProperty textProperty && textProperty.IsLocalized)
                        {
                            var existingLocalizedColumns = dbClient.GetExistingLocalizedColumnsForProperty(model.Cultures, textProperty);
                            var cultures = model.Cultures.Where(c => !existingLocalizedColumns.Contains(textProperty.Name + "_" + c.DatabaseName)).ToArray();
                            dropProperty.CreateProperty(this.dbadapter.TenantSchema, property, storageColumns, lengthPrecisionParameterValue, cultures);
                        }
                        else
                        {
                            // A property that is not a localized text property gets null cultures,
                            // so no per-culture columns are requested.
                            dropProperty.CreateProperty(this.dbadapter.TenantSchema, property, storageColumns, lengthPrecisionParameterValue, null);
                        }
                    }
                    else
                    {
                        // if culture tables already exist, dont create columns locally                       
                        if (operation.Element is TextProperty textProperty && textProperty.IsLocalized)
                        {
                            // For an update, the model's cultures are split by the same
                            // Name_DatabaseName test. Missing columns go to culturesToCreate,
                            // existing ones to culturesToUpdate, and the model's default culture
                            // is passed alongside. Example: with Title_de present, de is updated
                            // and fr is created.
                            var existingLocalizedColumns = dbClient.GetExistingLocalizedColumnsForProperty(model.Cultures, textProperty);
                            var culturesToCreate = model.Cultures.Where(c => !existingLocalizedColumns.Contains(textProperty.Name + "_" + c.DatabaseName)).ToArray();
                            var culturesToUpdate = model.Cultures.Where(c => existingLocalizedColumns.Contains(textProperty.Name + "_" + c.DatabaseName)).ToArray();
                            var defaultCulture = model.GetDefaultCulture();

                            dropProperty.UpdateProperty(this.dbadapter.TenantSchema, property, storageColumns, lengthPrecisionParameterValue, culturesToCreate, culturesToUpdate, defaultCulture);
                        }
                        else
                        {
                            // An update of a property that is not localized passes null for all
                            // three culture arguments.
                            dropProperty.UpdateProperty(this.dbadapter.TenantSchema, property, storageColumns, lengthPrecisionParameterValue, null, null, null);
                        }
                    }

                    // Property parameters are bound after the template has run. The text refers to
                    // them by name, so they must match the names the templates use.
                    this.AddPropertyParameters(property, command);

                    command.CommandText = dropProperty.TransformText();
                    return command;
                }
                else if (type == typeof(DeleteOperation))
                {
                    DbCommand command = connection.CreateCommand();
                    SchemaTemplates dropProperty = new SchemaTemplates(this.dbadapter.Dialect);

                    // Only a binary property whose StorageType is BlobStore is queued for garbage
                    // collection, followed by a GO line, before its column is dropped. Other
                    // binary properties go straight to the drop.
                    var binaryProperty = deleteOperation.Element as BinaryProperty;

                    if (binaryProperty != null && binaryProperty.StorageType == StorageType.BlobStore)
                    {
                        dropProperty.AddBlobColumnToGarbageCollection(this.dbadapter.TenantSchema, deleteOperation.ParentElement as ModelEntityBase, deleteOperation.Element as BinaryProperty);
                        dropProperty.Write("\nGO\n");
                    }
                    
                    // When the model is known, all of its cultures are passed to DropProperty
                    // along with the storage column and the delete operation. Without a model,
                    // null is passed for cultures.
                    if (model != null)
                    {
                        // drop property
                        dropProperty.DropProperty(this.dbadapter.TenantSchema, 
                            deleteOperation, 
                            persistedProperty != null ? new StorageColumn[] { persistedProperty.StorageColumn } : null, 
                            property, 
                            model.Cultures.ToArray());
                    }
                    else
                    {
                        // drop property
                        dropProperty.DropProperty(this.dbadapter.TenantSchema,
                            deleteOperation,
                            persistedProperty != null ? new StorageColumn[] { persistedProperty.StorageColumn } : null,
                            property,
                            null);
                    }

                    // Property parameters are bound on delete too, so the drop command carries the
                    // same property values that create and update bind.
                    this.AddPropertyParameters(property, command);

                    // The tombstone's entity UUID comes from deleteOperation.Model keyed Property,
                    // not from the model looked up at the top of this method.
                    command.CommandText = dropProperty.TransformText();

                    // add tombstone
                    this.AddTombstoneUuidParameters(property.ElementGuid, deleteOperation.Model.Entities["Property"].ElementGuid, command);

                    return command;
                }
            }

            // Reached when the element is not a ModelProperty or the operation is none of the
            // three exact types.
            throw new ArgumentException("The specified element type of the operation is not supported.", "operation");
        }

        /// <summary>
        /// Gets the command from model relation operation.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="operation">The operation.</param>
        /// <returns> A <see cref="DbCommand"/> with the operation.</returns>
        /// <exception cref="System.ArgumentException">The specified element type of the operation is not supported..</exception>
        private DbCommand GetCommandFromModelRelationOperation(DbConnection connection, Operation operation)
        {
            Type type = operation.GetType();

            RelationBase relation = operation.Element as RelationBase;

            bool isDelete = operation is DeleteOperation;

            if (relation != null)
            {
                if (!isDelete)
                {
                    // On create and update, both the relation's name and its target's name must be
                    // valid identifiers. The messages show the full names, while the checks test
                    // the non-prefixed ones.
                    DbSchemaAdapter.CheckIdentifier(string.Format("modelRelation does not contain a valid identifier: '{0}'", relation.Name), relation.NonPrefixedName);
                    DbSchemaAdapter.CheckIdentifier(string.Format("modelRelation.Target does not contain a valid identifier: '{0}'", relation.Target.Name), relation.Target.NonPrefixedName);
                }

                // The command and template are shared by all three branches. The text is read once
                // after whichever branch ran has written to the template.
                DbCommand command = connection.CreateCommand();
                SchemaTemplates dropRelation = new SchemaTemplates(this.dbadapter.Dialect);

                // isLogical tells the create and update templates whether the relation is a
                // LogicalRelation. Delete does not use it.
                bool isLogical = relation is LogicalRelation;

                // Create and update bind the full relation parameter set. Delete binds only the
                // tombstone parameters, so the drop text can use nothing else.
                if (type == typeof(CreateOperation))
                {
                    dropRelation.CreateRelation(this.dbadapter.TenantSchema, relation, isLogical);
                    this.AddRelationParameters(relation, command);
                }
                else if (type == typeof(UpdateOperation))
                {
                    dropRelation.UpdateRelation(this.dbadapter.TenantSchema, relation, isLogical);
                    this.AddRelationParameters(relation, command);
                }
                else if (type == typeof(DeleteOperation))
                {
                    // DropRelation receives the whole delete operation rather than the relation.
                    // The tombstone's entity UUID is the operation model's entity keyed Relation.
                    var deleteOperation = operation as DeleteOperation;

                    // drop FK 
                    dropRelation.DropRelation(this.dbadapter.TenantSchema, deleteOperation);

                    var relationEntityGuid = ((DeleteOperation)operation).Model.Entities["Relation"].ElementGuid;

                    // add tombstone
                    this.AddTombstoneUuidParameters(relation.ElementGuid, relationEntityGuid, command);
                }

                // An operation type none of the branches matched still gets a command here, with
                // the template's output after no section was written.
                command.CommandText = dropRelation.TransformText();

                return command;
            }

            throw new ArgumentException("The specified element type of the operation is not supported.", "operation");
        }

        /// <summary>
        /// Gets the command from model validation rule operation.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="operation">The operation.</param>
        /// <returns>A new <see cref="DbCommand" /> instance.
        /// </returns>
        /// <exception cref="System.ArgumentException">The specified element type of the operation is not supported.</exception>
        private DbCommand GetCommandFromModelValidationRuleOperation(DbConnection connection, Operation operation)
        {
            Type type = operation.GetType();

            // The element is used as a plain ModelElement. The dispatcher routed it here because
            // it is a ValidationRule, and the cast at the parameter step relies on that.
            ModelElement rule = operation.Element;
            bool isDelete = operation is DeleteOperation;

            if (rule != null)
            {
                if (!isDelete)
                {
                    // Create and update reject an invalid non-prefixed rule name before any SQL
                    // text is produced.
                    DbSchemaAdapter.CheckIdentifier(string.Format("'{0}' is not a valid identifier", rule.NonPrefixedName), rule.NonPrefixedName);
                }

                DbCommand command = connection.CreateCommand();
                SchemaTemplates dropValidationRule = new SchemaTemplates(this.dbadapter.Dialect);

                // The rule template calls take only the tenant schema, so all rule-specific data
                // reaches the statement through the parameters added after the text.
                if (type == typeof(CreateOperation))
                {
                    dropValidationRule.CreateValidationRule(this.dbadapter.TenantSchema);
                }
                else if (type == typeof(UpdateOperation))
                {
                    dropValidationRule.UpdateValidationRule(this.dbadapter.TenantSchema);
                }
                else if (type == typeof(DeleteOperation))
                {
                    // On delete, the tombstone parameters are added first and the rule parameters
                    // after them, so the delete command carries both sets.
                    DeleteOperation del = operation as DeleteOperation;
                    // The operation's model supplies the entity keyed ValidationRule, whose GUID
                    // becomes the tombstone's entity UUID.
                    var valRuleEntityGuid = del.Model.Entities["ValidationRule"].ElementGuid;

                    // add tombstone
                    this.AddTombstoneUuidParameters(rule.ElementGuid, valRuleEntityGuid, command);

                    dropValidationRule.DropValidationRule(this.dbadapter.TenantSchema);
                }

                command.CommandText = dropValidationRule.TransformText();

                // The rule parameters are bound for every operation kind, including delete.
                this.AddValidationRuleParameters(rule as ValidationRule, command);

                return command;
            }

            throw new ArgumentException("The specified element type of the operation is not supported.", "operation");
        }

        /// <summary>
        /// Gets the command from model entity interface operation.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="operation">The operation.</param>
        /// <returns>A new <see cref="DbCommand" /> instance.
        /// </returns>
        /// <exception cref="System.ArgumentException">The specified element type of the operation is not supported.</exception>
        private DbCommand GetCommandFromModelEntityInterfaceOperation(DbConnection connection, Operation operation)
        {
            Type type = operation.GetType();

            // Interfaces skip the identifier check that the entity, property, relation, rule,
            // permission and named set builders apply.
            ModelElement interfaceElement = operation.Element;

            if (interfaceElement != null)
            {
                DbCommand command = connection.CreateCommand();
                SchemaTemplates dropModelEntityInterface = new SchemaTemplates(this.dbadapter.Dialect);

                // Only create and delete write template text. An UpdateOperation reaches the
                // parameter step with nothing written to the template.
                if (type == typeof(CreateOperation))
                {
                    dropModelEntityInterface.CreateModelEntityInterface(this.dbadapter.TenantSchema, interfaceElement as ModelEntityInterface);
                }
                else if (type == typeof(DeleteOperation))
                {
                    DeleteOperation del = operation as DeleteOperation;

                    // The drop template gets the delete operation itself. The tombstone then uses
                    // the operation's model entity keyed ModelEntityInterface.
                    dropModelEntityInterface.DropModelEntityInterface(this.dbadapter.TenantSchema, del);

                    var interfaceEntityGuid = del.Model.Entities["ModelEntityInterface"].ElementGuid;

                    // add tombstone
                    this.AddTombstoneUuidParameters(interfaceElement.ElementGuid, interfaceEntityGuid, command);
                }

                // Interface parameters, including the full name of the interface type, are bound
                // whichever branch ran.
                this.AddModelEntityInterface(interfaceElement as ModelEntityInterface, command);

                command.CommandText = dropModelEntityInterface.TransformText();
                return command;
            }

            throw new ArgumentException("The specified element type of the operation is not supported.", "operation");
        }

        /// <summary>
        /// Gets the command from model action operation.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="operation">The operation.</param>
        /// <returns>A new <see cref="DbCommand" /> instance.
        /// </returns>
        /// <exception cref="System.ArgumentException">The specified element type of the operation is not supported.</exception>
        private DbCommand GetCommandFromModelActionOperation(DbConnection connection, Operation operation)
        {
            Type type = operation.GetType();

            ModelAction action = operation.Element as ModelAction;

            if (action != null)
            {
                DbCommand command = connection.CreateCommand();
                SchemaTemplates dropModelEntityInterface = new SchemaTemplates(this.dbadapter.Dialect);

                // As with rules, the action templates take only the tenant schema. The action's
                // data arrives through AddModelActionParameters, which runs for every operation
                // kind.
                if (type == typeof(CreateOperation))
                {
                    dropModelEntityInterface.CreateModelAction(this.dbadapter.TenantSchema);
                }
                else if (type == typeof(UpdateOperation))
                {
                    dropModelEntityInterface.UpdateModelAction(this.dbadapter.TenantSchema);
                }
                else if (type == typeof(DeleteOperation))
                {
                    // The model is resolved from the delete operation's parent through
                    // Model.GetModel, and its entity keyed ModelAction supplies the tombstone's
                    // entity UUID.
                    var model = Model.GetModel(((DeleteOperation)operation).ParentElement);
                    var modelActionEntityGuid = model.Entities["ModelAction"].ElementGuid;

                    // add tombstone
                    this.AddTombstoneUuidParameters(action.ElementGuid, modelActionEntityGuid, command);

                    dropModelEntityInterface.DropModelAction(this.dbadapter.TenantSchema);
                }

                command.CommandText = dropModelEntityInterface.TransformText();

                // Action parameters follow the tombstone parameters on delete, so a delete command
                // carries both.
                this.AddModelActionParameters(action, command);

                return command;
            }

            throw new ArgumentException("The specified element type of the operation is not supported.", "operation");
        }

        /// <summary>
        /// Gets the command from trigger operation.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="operation">The operation.</param>
        /// <returns>A new <see cref="DbCommand" /> instance.
        /// </returns>
        /// <exception cref="System.ArgumentException">The specified element type of the operation is not supported.</exception>
        private DbCommand GetCommandFromTriggerOperation(DbConnection connection, Operation operation)
        {
            Type type = operation.GetType();

            Trigger trigger = operation.Element as Trigger;

            if (trigger != null)
            {
                DbCommand command = connection.CreateCommand();
                SchemaTemplates dropModelEntityInterface = new SchemaTemplates(this.dbadapter.Dialect);

                // Trigger templates, like action templates, take only the tenant schema and depend
                // on the trigger parameters bound after the text.
                if (type == typeof(CreateOperation))
                {
                    dropModelEntityInterface.CreateTrigger(this.dbadapter.TenantSchema);
                }
                else if (type == typeof(UpdateOperation))
                {
                    dropModelEntityInterface.UpdateTrigger(this.dbadapter.TenantSchema);
                }
                else if (type == typeof(DeleteOperation))
                {
                    // The model comes from the delete operation's parent, and its entity keyed
                    // Trigger supplies the tombstone's entity UUID.
                    var model = Model.GetModel(((DeleteOperation)operation).ParentElement);
                    var triggerEntityGuid = model.Entities["Trigger"].ElementGuid;

                    // add tombstone
                    this.AddTombstoneUuidParameters(trigger.ElementGuid, triggerEntityGuid, command);

                    dropModelEntityInterface.DropTrigger(this.dbadapter.TenantSchema);
                }

                command.CommandText = dropModelEntityInterface.TransformText();

                // Trigger parameters are bound for create, update and delete alike.
                this.AddTriggerParameters(trigger, command);

                return command;
            }

            throw new ArgumentException("The specified element type of the operation is not supported.", "operation");
        }

        /// <summary>
        /// Gets the command from culture operation.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="operation">The operation.</param>
        /// <param name="dbClient">The database client.</param>
        /// <returns>A new <see cref="DbCommand" /> instance.
        /// </returns>
        /// <exception cref="System.ArgumentException">The specified element type of the operation is not supported.</exception>
        private DbCommand GetCommandFromCultureOperation(DbConnection connection, Operation operation, DbClient dbClient)
        {
            Type type = operation.GetType();

            DeleteOperation del = operation as DeleteOperation;
            // Collects every localized text property across all entities of the owning model,
            // resolved from the parent on delete and from the culture otherwise. The query is
            // deferred, so each later use runs it again, and the model lookup happens for update
            // as well.
            var allTextProperties = (operation is DeleteOperation ? Model.GetModel(del.ParentElement) : Model.GetModel(operation.Element)).Entities.SelectMany(e => e.Properties.OfType<TextProperty>().Where(p => p.IsLocalized));

            Culture culture = operation.Element as Culture;

            if (culture != null)
            {
                DbCommand command = connection.CreateCommand();
                SchemaTemplates dropModelEntityInterface = new SchemaTemplates(this.dbadapter.Dialect);

                // Create keeps only the localized properties whose Name_DatabaseName column is not
                // reported for this culture. Example: culture fr with localized properties Title
                // and Body; if Title_fr already exists, only Body is passed to CreateCulture.
                if (type == typeof(CreateOperation))
                {
                    // if culture tables already exist, dont create columns locally
                    var existingLocalizedColumns = dbClient.GetExistingLocalizedColumnsForProperties(new Culture[] { culture }, allTextProperties);
                    var textProperties = allTextProperties.Where(p => !existingLocalizedColumns.Contains(p.Name + "_" + culture.DatabaseName)).ToArray();
                    // HaveColumnsBeenLocalized returns entries with a boolean Value. Only the
                    // entries whose Value is false are kept and handed to the template as
                    // createdCultures.
                    var createdCultures = dbClient.HaveColumnsBeenLocalized(new Culture[] { culture }, allTextProperties).Where(x => !x.Value).ToArray();

                    dropModelEntityInterface.CreateCulture(this.dbadapter.TenantSchema, textProperties, createdCultures, culture);
                }
                else if (type == typeof(UpdateOperation))
                {
                    // Update writes only schema-level text, and the culture's data comes from the
                    // parameters bound after it.
                    dropModelEntityInterface.UpdateCulture(this.dbadapter.TenantSchema);
                }
                else if (type == typeof(DeleteOperation))
                {
                    // The tombstone's entity UUID is the GUID of the model's entity keyed Culture,
                    // with the model resolved from the delete operation's parent.
                    var cultureEntityGuid = Model.GetModel(del.ParentElement).Entities["Culture"].ElementGuid;

                    this.AddTombstoneUuidParameters(culture.ElementGuid, cultureEntityGuid, command);

                    // Delete applies the inverse filter: only properties whose per-culture column
                    // exists for this culture are passed to DropCulture.
                    var existingLocalizedColumns = dbClient.GetExistingLocalizedColumnsForProperties(new Culture[] { culture }, allTextProperties);
                    var textProperties = allTextProperties.Where(p => existingLocalizedColumns.Contains(p.Name + "_" + culture.DatabaseName)).ToArray();

                    // drop culture
                    dropModelEntityInterface.DropCulture(this.dbadapter.TenantSchema, textProperties.ToArray(), culture);
                }

                command.CommandText = dropModelEntityInterface.TransformText();

                // Culture parameters are bound for every operation kind, after the text has been
                // produced.
                this.AddCultureParameters(culture, command);

                return command;
            }

            throw new ArgumentException("The specified element type of the operation is not supported.", "operation");
        }

        /// <summary>
        /// Gets the command from entity view operation.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="operation">The operation.</param>
        /// <returns> A <see cref="DbCommand" /> with the operation.</returns>
        /// <exception cref="System.ArgumentException">The specified element type of the operation is not supported.</exception>
        private DbCommand GetCommandFromEntityViewOperation(DbConnection connection, Operation operation)
        {
            Type type = operation.GetType();

            EntityView entityView = operation.Element as EntityView;

            if (entityView != null)
            {
                DbCommand command = connection.CreateCommand();
                SchemaTemplates dropModelEntityInterface = new SchemaTemplates(this.dbadapter.Dialect);

                if (type == typeof(CreateOperation))
                {
                    // Entity view templates take only the tenant schema, and the view's data
                    // reaches the statement through AddEntityViewParameters.
                    dropModelEntityInterface.CreateEntityView(this.dbadapter.TenantSchema);
                }
                else if (type == typeof(UpdateOperation))
                {
                    dropModelEntityInterface.UpdateEntityView(this.dbadapter.TenantSchema);
                }
                else if (type == typeof(DeleteOperation))
                {
                    // The tombstone's entity UUID comes from the model entity keyed
                    // SYS_EntityView. Here the key is not the element type's name, unlike in most
                    // of the other builders.
                    var entityViewEntityGuid = Model.GetModel(((DeleteOperation)operation).ParentElement).Entities["SYS_EntityView"].ElementGuid;

                    // add tombstone
                    this.AddTombstoneUuidParameters(entityView.ElementGuid, entityViewEntityGuid, command);

                    dropModelEntityInterface.DropEntityView(this.dbadapter.TenantSchema);
                }             

                command.CommandText = dropModelEntityInterface.TransformText();

                // Entity view parameters are bound on create, update and delete.
                this.AddEntityViewParameters(entityView, command);

                return command;
            }

            throw new ArgumentException("The specified element type of the operation is not supported.", "operation");
        }

        /// <summary>
        /// Gets the command from permission operation.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="operation">The operation.</param>
        /// <returns>A new <see cref="DbCommand" /> instance.
        /// </returns>
        /// <exception cref="System.ArgumentException">The specified element type of the operation is not supported.</exception>
        private DbCommand GetCommandFromPermissionOperation(DbConnection connection, Operation operation)
        {
            Type type = operation.GetType();

            ModelElement permission = operation.Element;

            bool isDelete = operation is DeleteOperation;

            if (permission != null)
            {
                if (!isDelete)
                {
                    // Create and update reject an invalid non-prefixed permission name before any
                    // SQL text is produced.
                    DbSchemaAdapter.CheckIdentifier(string.Format("'{0}' is not a valid identifier", permission.NonPrefixedName), permission.NonPrefixedName);
                }

                DbCommand command = connection.CreateCommand();

                SchemaTemplates dropPermission = new SchemaTemplates(this.dbadapter.Dialect);

                if (type == typeof(CreateOperation))
                {
                    dropPermission.CreatePermission(this.dbadapter.TenantSchema);
                }
                else if (type == typeof(UpdateOperation))
                {
                    dropPermission.UpdatePermission(this.dbadapter.TenantSchema);
                }
                else if (type == typeof(DeleteOperation))
                {
                    // The drop text is written before the tombstone parameters are added. The text
                    // is read out only after all parameters are bound, so this order has no effect
                    // on the result.
                    dropPermission.DropPermission(this.dbadapter.TenantSchema);
                    var permEntityGuid = ((DeleteOperation)operation).Model.Entities["Permission"].ElementGuid;

                    // add tombstone
                    this.AddTombstoneUuidParameters(permission.ElementGuid, permEntityGuid, command);
                }

                // The dispatcher guarantees a Permission here. AddPermissionParameters binds all
                // five relation slots whatever the parent is.
                this.AddPermissionParameters(permission as Permission, command);

                command.CommandText = dropPermission.TransformText();

                return command;
            }

            throw new ArgumentException("The specified element type of the operation is not supported.", "operation");
        }

        /// <summary>
        /// Gets the command from named set definition operation.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="operation">The operation.</param>
        /// <returns>A new <see cref="DbCommand" /> instance.
        /// </returns>
        /// <exception cref="System.ArgumentException">The specified element type of the operation is not supported.</exception>
        private DbCommand GetCommandFromNamedSetDefinitionOperation(DbConnection connection, Operation operation)
        {
            Type type = operation.GetType();

            ModelElement namedSetDefinition = operation.Element;

            bool isDelete = operation is DeleteOperation;

            if (namedSetDefinition != null)
            {
                if (!isDelete)
                {
                    // Create and update reject an invalid non-prefixed name for the named set
                    // definition.
                    DbSchemaAdapter.CheckIdentifier(string.Format("'{0}' is not a valid identifier", namedSetDefinition.NonPrefixedName), namedSetDefinition.NonPrefixedName);
                }

                DbCommand command = connection.CreateCommand();

                SchemaTemplates dropNamedSetDefinition = new SchemaTemplates(this.dbadapter.Dialect);

                if (type == typeof(CreateOperation))
                {
                    dropNamedSetDefinition.CreateNamedSetDefinition(this.dbadapter.TenantSchema);
                }
                else if (type == typeof(UpdateOperation))
                {
                    dropNamedSetDefinition.UpdateNamedSetDefinition(this.dbadapter.TenantSchema);
                }
                else if (type == typeof(DeleteOperation))
                {
                    // On delete, the tombstone's entity UUID comes from the operation model's
                    // entity keyed NamedSetDefinition.
                    dropNamedSetDefinition.DropNamedSetDefinition(this.dbadapter.TenantSchema);
                    var namedSetDefinitionEntityGuid = ((DeleteOperation)operation).Model.Entities["NamedSetDefinition"].ElementGuid;

                    // add tombstone
                    this.AddTombstoneUuidParameters(namedSetDefinition.ElementGuid, namedSetDefinitionEntityGuid, command);
                }

                command.CommandText = dropNamedSetDefinition.TransformText();

                // Named set parameters are bound for every operation kind.
                this.AddNamedSetDefinitionParameters(namedSetDefinition as NamedSetDefinition, command);

                return command;
            }

            throw new ArgumentException("The specified element type of the operation is not supported.", "operation");
        }

        /// <summary>
        /// Adds the tombstone uuid parameters.
        /// </summary>
        /// <param name="deadUuid">The dead uuid.</param>
        /// <param name="entityUuid">The entity uuid.</param>
        /// <param name="command">The command.</param>
        private void AddTombstoneUuidParameters(Guid deadUuid, Guid entityUuid, DbCommand command)
        {
            // Adds the three parameters that every delete command carries. @deadUuid is the
            // removed element's GUID, and @entityUuid is the model entity GUID the caller looked
            // up for that element kind.
            DbParameter elementGuidParameter = this.dbadapter.CreateParameter(command, typeof(Guid));
            elementGuidParameter.ParameterName = string.Format(CultureInfo.InvariantCulture, "@{0}", "deadUuid");
            elementGuidParameter.Value = deadUuid;
            command.Parameters.Add(elementGuidParameter);

            DbParameter parentElementGuidParameter = this.dbadapter.CreateParameter(command, typeof(Guid));
            parentElementGuidParameter.ParameterName = string.Format(CultureInfo.InvariantCulture, "@{0}", "entityUuid");
            parentElementGuidParameter.Value = entityUuid;
            command.Parameters.Add(parentElementGuidParameter);

            // The deletion date is read from DateTime.UtcNow when the command is built, not when
            // it runs. A command held for a while before execution therefore records its build
            // time.
            DbParameter deletionDateParameter = this.dbadapter.CreateParameter(command, typeof(DateTime));
            deletionDateParameter.ParameterName = string.Format(CultureInfo.InvariantCulture, "@{0}", "deletionDate");
            deletionDateParameter.DbType = DbType.DateTime;
            var utcNow = DateTime.UtcNow;
            deletionDateParameter.Value = utcNow;
            command.Parameters.Add(deletionDateParameter);
        }

        /// <summary>
        /// Adds the entity parameters.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="command">The command.</param>
        private void AddEntityParameters(ModelEntityBase entity, DbCommand command)
        {
            // Binds the entity's metadata under fixed names that the create, update and drop
            // templates refer to. Enum values are stored as their member names through ToString.
            this.AddParameter("elementGuid", entity.ElementGuid, typeof(Guid), command);
            this.AddParameter("modelEntityName", entity.Name, typeof(string), command);
            this.AddParameter("typeName", entity.GetType().FullName, entity.GetType(), command);
            // A null or empty InvariantFriendlyName falls back to NonPrefixedName rather than
            // DBNull. Example: an entity with no friendly name and non-prefixed name Order binds
            // Order here.
            this.AddParameter("invariantFriendlyName", entity.InvariantFriendlyName, entity.NonPrefixedName, () => !string.IsNullOrEmpty(entity.InvariantFriendlyName), typeof(string), command);
            this.AddParameter("ownership", entity.Ownership.ToString(), typeof(string), command);
            this.AddParameter("syncBehavior", entity.SyncBehavior.ToString(), typeof(string), command);
            this.AddParameter("persistBehavior", entity.PersistBehavior.ToString(), typeof(string), command);
            // The optional expression and the default form and list names become DBNull when null
            // or empty, so an empty string is never bound for them.
            this.AddParameter("readOnlyExpression", entity.ReadOnlyExpression, DBNull.Value, () => !string.IsNullOrEmpty(entity.ReadOnlyExpression), typeof(string), command);
            this.AddParameter("defaultFormName", entity.DefaultFormName, DBNull.Value, () => !string.IsNullOrEmpty(entity.DefaultFormName), typeof(string), command);
            this.AddParameter("defaultListName", entity.DefaultListName, DBNull.Value, () => !string.IsNullOrEmpty(entity.DefaultListName), typeof(string), command);
            this.AddParameter("defaultRelationListName", entity.DefaultRelationListName, DBNull.Value, () => !string.IsNullOrEmpty(entity.DefaultRelationListName), typeof(string), command);
            this.AddParameter("auditMode", entity.AuditMode.ToString(), typeof(string), command);
            // The generic-relation flag is bound as a boolean.
            this.AddParameter("isGenericRelationEntity", entity.IsGenericRelationEntity, typeof(bool), command);
        }

        /// <summary>
        /// Adds the property parameters.
        /// </summary>
        /// <param name="property">The property.</param>
        /// <param name="command">The command.</param>
        private void AddPropertyParameters(ModelProperty property, DbCommand command)
        {
            // Binds the property's metadata under names prefixed with property in most cases. The
            // ownership name is shared with the other element kinds, but each command holds only
            // one kind's set.
            this.AddParameter("propertyElementGuid", property.ElementGuid, typeof(Guid), command);
            // Default value and evaluation-time expressions become DBNull when null or empty.
            this.AddParameter("propertyDefaultValueExpression", property.DefaultValueExpression, DBNull.Value, () => !string.IsNullOrEmpty(property.DefaultValueExpression), typeof(string), command);
            this.AddParameter("propertyDefaultValueEvaluationTimeExpression", property.EvaluateDefaultValueExpression, DBNull.Value, () => !string.IsNullOrEmpty(property.EvaluateDefaultValueExpression), typeof(string), command);
            // A property without a parent gets no @propertyParentElementGuid parameter at all,
            // rather than a DBNull one.
            if (property.Parent != null)
            {
                this.AddParameter("propertyParentElementGuid", property.Parent.ElementGuid, typeof(Guid), command);
            }

            this.AddParameter("propertyName", property.Name, typeof(string), command);
            this.AddParameter("propertyTypeName", property.GetType().FullName, typeof(string), command);
            this.AddParameter("propertyIsNullable", property.IsNullable, typeof(bool), command);
            // An empty friendly name falls back to the non-prefixed name, as for entities.
            this.AddParameter("propertyInvariantFriendlyName", property.InvariantFriendlyName, property.NonPrefixedName, () => !string.IsNullOrEmpty(property.InvariantFriendlyName), typeof(string), command);
            this.AddParameter("isDefaultDisplayProperty", property.IsDefaultDisplayProperty, typeof(bool), command);
            this.AddParameter("propertyPersistBehavior", property.PersistBehavior.ToString(), typeof(string), command);
            this.AddParameter("ownership", property.Ownership.ToString(), typeof(string), command);
            // The default aggregate function is bound as its enum member name.
            this.AddParameter("defaultAggregateFunction", property.DefaultAggregateFunction.ToString(), typeof(string), command);
        }

        /// <summary>
        /// Adds the relation parameters.
        /// </summary>
        /// <param name="relationBase">The relation base.</param>
        /// <param name="command">The command.</param>
        private void AddRelationParameters(RelationBase relationBase, DbCommand command)
        {
            this.AddParameter("relationElementGuid", relationBase.ElementGuid, typeof(Guid), command);
            // Like properties, a relation without a parent simply omits the parent GUID parameter.
            if (relationBase.Parent != null)
            {
                this.AddParameter("relationParentElementGuid", relationBase.Parent.ElementGuid, typeof(Guid), command);
            }

            // The target's GUID is always bound, so the relation must have a target.
            this.AddParameter("relationTargetElementGuid", relationBase.Target.ElementGuid, typeof(Guid), command);
            this.AddParameter("relationName", relationBase.Name, typeof(string), command);
            this.AddParameter("relationTypeName", relationBase.GetType().FullName, typeof(string), command);
            // An empty friendly name falls back to the relation's non-prefixed name.
            this.AddParameter("relationInvariantFriendlyName", relationBase.InvariantFriendlyName, relationBase.NonPrefixedName, () => !string.IsNullOrEmpty(relationBase.InvariantFriendlyName), typeof(string), command);
            this.AddParameter("relationPersistBehavior", relationBase.PersistBehavior, typeof(string), command);
            this.AddParameter("ownership", relationBase.Ownership.ToString(), typeof(string), command);
            this.AddParameter("nullable", relationBase.IsNullable, typeof(bool), command);

            // Relation and LogicalRelation bind the same seven extra names, each with the other
            // kind's values set to DBNull, so the text sees the same parameter set either way. A
            // RelationBase of neither kind gets none of these seven.
            Relation relation = relationBase as Relation;
            LogicalRelation logicalRelation = relationBase as LogicalRelation;

            if (relation != null)
            {
                this.AddParameter("relationDefaultValueExpression", relation.DefaultValueExpression, DBNull.Value, () => !string.IsNullOrEmpty(relation.DefaultValueExpression), typeof(string), command);
                this.AddParameter("relationDefaultValueEvaluationTimeExpression", relation.EvaluateDefaultValueExpression, DBNull.Value, () => !string.IsNullOrEmpty(relation.EvaluateDefaultValueExpression), typeof(string), command);
                // The back-reference name is bound as given, while its friendly name becomes
                // DBNull when empty.
                this.AddParameter("relationBackReferenceName", relation.BackReferenceName, typeof(string), command);
                this.AddParameter("backReferenceInvariantFriendlyName", relation.BackReferenceInvariantFriendlyName, DBNull.Value, () => !string.IsNullOrEmpty(relation.BackReferenceInvariantFriendlyName), typeof(string), command);
                this.AddParameter("deleteAction", relation.OnDeleteAction.ToString(), typeof(string), command);
                // A physical relation has no condition and no corresponding relation, so both are
                // bound as DBNull.
                this.AddParameter("condition", DBNull.Value, typeof(string), command);
                this.AddParameter("correspondingRelation", DBNull.Value, typeof(Guid?), command);
            }
            else if (logicalRelation != null)
            {
                // A logical relation has no default value, back reference or delete action, so
                // those five slots are DBNull.
                this.AddParameter("relationDefaultValueExpression", DBNull.Value, typeof(string), command);
                this.AddParameter("relationDefaultValueEvaluationTimeExpression", DBNull.Value, typeof(string), command);
                this.AddParameter("relationBackReferenceName", DBNull.Value, typeof(string), command);
                this.AddParameter("backReferenceInvariantFriendlyName", DBNull.Value, typeof(string), command);
                this.AddParameter("deleteAction", DBNull.Value, typeof(string), command);

                this.AddParameter("condition", logicalRelation.Condition, typeof(string), command);
                // A logical relation without a corresponding relation binds DBNull; otherwise it
                // binds that relation's GUID.
                object correspondingRelation = DBNull.Value;
                if (logicalRelation.CorrespondingRelation != null)
                {
                    correspondingRelation = logicalRelation.CorrespondingRelation.ElementGuid;
                }

                this.AddParameter("correspondingRelation", correspondingRelation, typeof(Guid), command);
            }
        }

        /// <summary>
        /// Adds the validation rule parameters.
        /// </summary>
        /// <param name="rule">The rule.</param>
        /// <param name="command">The command.</param>
        private void AddValidationRuleParameters(ValidationRule rule, DbCommand command)
        {
            // Binds the rule's metadata. The rule is taken as already cast, so a null rule throws
            // here.
            this.AddParameter("ruleElementGuid", rule.ElementGuid, typeof(Guid), command);
            // Both parent parameters, the GUID and the name, are present only when the rule has a
            // parent.
            if (rule.Parent != null)
            {
                this.AddParameter("ruleParentElementGuid", rule.Parent.ElementGuid, typeof(Guid), command);
                this.AddParameter("ruleParentElementName", rule.Parent.Name, typeof(string), command);
            }

            this.AddParameter("ruleName", rule.Name, typeof(string), command);
            // Condition, perpetrator and message each become DBNull when null or empty.
            this.AddParameter("ruleCondition", rule.Condition, DBNull.Value, () => !string.IsNullOrEmpty(rule.Condition), typeof(string), command);
            this.AddParameter("rulePerpetrator", rule.Perpetrator, DBNull.Value, () => !string.IsNullOrEmpty(rule.Perpetrator), typeof(string), command);
            this.AddParameter("ruleMessage", rule.Message, DBNull.Value, () => !string.IsNullOrEmpty(rule.Message), typeof(string), command);
            this.AddParameter("ownership", rule.Ownership.ToString(), typeof(string), command);
            // The disabled flag is bound as a boolean under the name disabled, which permissions
            // also use.
            this.AddParameter("disabled", rule.IsDisabled, typeof(bool), command);
        }

        /// <summary>
        /// Adds the model entity interface
        /// </summary>
        /// <param name="entityInterface">The entity interface.</param>
        /// <param name="command">The command.</param>
        private void AddModelEntityInterface(ModelEntityInterface entityInterface, DbCommand command)
        {
            // Binds the interface's GUID, an optional parent GUID, its CLR type's full name and
            // its ownership.
            this.AddParameter("interfaceElementGuid", entityInterface.ElementGuid, typeof(Guid), command);

            if (entityInterface.Parent != null)
            {
                this.AddParameter("interfaceParentElementGuid", entityInterface.Parent.ElementGuid, typeof(Guid), command);
            }

            // The interface's type must be set, because its FullName is read without a null check.
            this.AddParameter("interfaceFullName", entityInterface.InterfaceType.FullName, typeof(string), command);
            this.AddParameter("ownership", entityInterface.Ownership.ToString(), typeof(string), command);
        }

        /// <summary>
        /// Adds the model action parameters.
        /// </summary>
        /// <param name="entityAction">The entity action.</param>
        /// <param name="command">The command.</param>
        private void AddModelActionParameters(ModelAction entityAction, DbCommand command)
        {
            // Binds the action's metadata, with the binary slots holding XML serialized by
            // SerializeObject and then encoded as UTF-8 bytes.
            this.AddParameter("modelActionUuid", entityAction.ElementGuid, typeof(Guid), command);
            this.AddParameter("modelActionName", entityAction.Name, typeof(string), command);
            // An empty friendly name falls back to the action's non-prefixed name.
            this.AddParameter("modelActionInvariantFriendlyName", entityAction.InvariantFriendlyName, entityAction.NonPrefixedName, () => !string.IsNullOrEmpty(entityAction.InvariantFriendlyName), typeof(string), command);
            // A non-null Conditions is serialized to XML and encoded as UTF-8 bytes. A null one
            // passes null as the primary value, and the predicate then selects DBNull.
            this.AddParameter("executionCondition", entityAction.Conditions != null ? (object)Encoding.UTF8.GetBytes(DbSchemaAdapter.SerializeObject(entityAction.Conditions)) : null, DBNull.Value, () => entityAction.Conditions != null, typeof(byte[]), command);
            // Parameter and Binding are each wrapped in a one-element list before serializing, so
            // the stored XML is a list. The serialization runs during argument evaluation even
            // when the predicate then selects DBNull.
            this.AddParameter("parameter", Encoding.UTF8.GetBytes(DbSchemaAdapter.SerializeObject(new List<ModelActionParameterDefinition>() { entityAction.Parameter })), DBNull.Value, () => entityAction.Parameter != null, typeof(byte[]), command);
            this.AddParameter("binding", Encoding.UTF8.GetBytes(DbSchemaAdapter.SerializeObject(new List<ModelActionBinding>() { entityAction.Binding })), DBNull.Value, () => entityAction.Binding != null, typeof(byte[]), command);
            this.AddParameter("runsOnUIThread", entityAction.RunsOnUIThread, typeof(bool), command);
            this.AddParameter("ownership", entityAction.Ownership.ToString(), typeof(string), command);
            // Null show expressions become DBNull through the null-coalescing operator instead of
            // the predicate overload, so an empty string is kept as it is.
            this.AddParameter("showInFormsExpression", (object)entityAction.ShowInFormsExpression ?? DBNull.Value, typeof(string), command);
            this.AddParameter("showInListsExpression", (object)entityAction.ShowInListsExpression ?? DBNull.Value, typeof(string), command);
            // The UI-thread and prompt flags are bound as booleans.
            this.AddParameter("executeWithoutPrompt", entityAction.ExecuteWithoutPrompt, typeof(bool), command);
        }

        /// <summary>
        /// Adds the trigger parameters.
        /// </summary>
        /// <param name="trigger">The trigger.</param>
        /// <param name="command">The command.</param>
        private void AddTriggerParameters(Trigger trigger, DbCommand command)
        {
            // Binds the trigger's metadata, with its type, execution mode and execution time
            // stored as enum member names.
            this.AddParameter("triggerUuid", trigger.ElementGuid, typeof(Guid), command);
            // A trigger without a parent omits @parentEntityUuid instead of binding DBNull.
            if (trigger.Parent != null)
            {
                this.AddParameter("parentEntityUuid", trigger.Parent.ElementGuid, typeof(Guid), command);
            }

            this.AddParameter("triggerName", trigger.Name, typeof(string), command);
            this.AddParameter("triggerType", trigger.TriggerType.ToString(), typeof(string), command);
            // An empty friendly name falls back to the trigger's non-prefixed name.
            this.AddParameter("triggerInvariantFriendlyName", trigger.InvariantFriendlyName, trigger.NonPrefixedName, () => !string.IsNullOrEmpty(trigger.InvariantFriendlyName), typeof(string), command);
            this.AddParameter("triggerExecutionMode", trigger.ExecutionMode.ToString(), typeof(string), command);
            this.AddParameter("triggerExecutionTime", trigger.ExecutionTime.ToString(), typeof(string), command);
            this.AddParameter("triggerUseTransaction", trigger.UseTransaction, typeof(bool), command);
            this.AddParameter("triggerIsDisabled", trigger.IsDisabled, typeof(bool), command);
            // The binding is wrapped in a one-element list and serialized to UTF-8 XML bytes.
            // DBNull is bound instead when the trigger has no binding.
            this.AddParameter("triggerBinding", Encoding.UTF8.GetBytes(DbSchemaAdapter.SerializeObject(new List<ModelActionBinding>() { trigger.Binding })), DBNull.Value, () => trigger.Binding != null, typeof(byte[]), command);
            this.AddParameter("ownership", trigger.Ownership.ToString(), typeof(string), command);
        }

        /// <summary>
        /// Adds the entity view parameters.
        /// </summary>
        /// <param name="entityView">The entity view.</param>
        /// <param name="command">The command.</param>
        private void AddEntityViewParameters(EntityView entityView, DbCommand command)
        {
            // Binds the view's metadata. The configuration markup and type name are bound as
            // given.
            this.AddParameter("entityViewUuid", entityView.ElementGuid, typeof(Guid), command);
            this.AddParameter("entityViewName", entityView.Name, typeof(string), command);
            // An empty friendly name falls back to the view's non-prefixed name.
            this.AddParameter("entityViewInvariantFriendlyName", entityView.InvariantFriendlyName, entityView.NonPrefixedName, () => !string.IsNullOrEmpty(entityView.InvariantFriendlyName), typeof(string), command);
            this.AddParameter("entityViewTypeName", entityView.TypeName, typeof(string), command);
            this.AddParameter("configuration", entityView.ConfigurationMarkup, typeof(string), command);
            this.AddParameter("ownership", entityView.Ownership.ToString(), typeof(string), command);
            // A missing target entity first yields null, and the predicate then selects DBNull. A
            // present target binds its GUID, boxed so the conditional expression has a single
            // type.
            this.AddParameter("targetEntityUuid", entityView.TargetEntity != null ? (object)entityView.TargetEntity.ElementGuid : null, DBNull.Value, () => entityView.TargetEntity != null, typeof(Guid), command);
        }

        /// <summary>
        /// Adds the permission parameters.
        /// </summary>
        /// <param name="permission">The permission.</param>
        /// <param name="command">The command.</param>
        private void AddPermissionParameters(Permission permission, DbCommand command)
        {
            // Binds the permission's metadata using the names uuid, name and
            // invariantFriendlyName, which named set definitions also use.
            this.AddParameter("uuid", permission.ElementGuid, typeof(Guid), command);
            this.AddParameter("name", permission.Name, typeof(string), command);
            this.AddParameter("invariantFriendlyName", permission.InvariantFriendlyName, permission.NonPrefixedName, () => !string.IsNullOrEmpty(permission.InvariantFriendlyName), typeof(string), command);
            this.AddParameter("typeName", permission.GetType().FullName, typeof(string), command);
            // The condition is bound as given, without the DBNull mapping that the message below
            // receives.
            this.AddParameter("condition", permission.Condition, typeof(string), command);
            this.AddParameter("accessType", permission.AccessType.ToString(), typeof(string), command);
            this.AddParameter("ownership", permission.Ownership.ToString(), typeof(string), command);
            this.AddParameter("message", permission.Message, DBNull.Value, () => !string.IsNullOrEmpty(permission.Message), typeof(string), command);
            this.AddParameter("disabled", permission.IsDisabled, typeof(bool), command);

            // Exactly one of the five relation parameters carries the parent's GUID and the other
            // four are DBNull. A parent of none of these types sets all five to DBNull, so every
            // permission command binds the same five names.
            if (permission.Parent is ModelEntityBase)
            {
                this.AddParameter("relationEntity", permission.Parent.ElementGuid, typeof(Guid), command);
                this.AddParameter("relationProperty", DBNull.Value, typeof(Guid), command);
                this.AddParameter("relationRelation", DBNull.Value, typeof(Guid), command);
                this.AddParameter("relationAction", DBNull.Value, typeof(Guid), command);
                this.AddParameter("relationEntityView", DBNull.Value, typeof(Guid), command);
            }
            else if (permission.Parent is ModelProperty)
            {
                this.AddParameter("relationProperty", permission.Parent.ElementGuid, typeof(Guid), command);
                this.AddParameter("relationEntity", DBNull.Value, typeof(Guid), command);
                this.AddParameter("relationRelation", DBNull.Value, typeof(Guid), command);
                this.AddParameter("relationAction", DBNull.Value, typeof(Guid), command);
                this.AddParameter("relationEntityView", DBNull.Value, typeof(Guid), command);
            }
            else if (permission.Parent is Relation)
            {
                // The checks run in order, so a parent that matches more than one listed type
                // takes the first matching branch.
                this.AddParameter("relationRelation", permission.Parent.ElementGuid, typeof(Guid), command);
                this.AddParameter("relationProperty", DBNull.Value, typeof(Guid), command);
                this.AddParameter("relationEntity", DBNull.Value, typeof(Guid), command);
                this.AddParameter("relationAction", DBNull.Value, typeof(Guid), command);
                this.AddParameter("relationEntityView", DBNull.Value, typeof(Guid), command);
            }
            else if (permission.Parent is ModelAction)
            {
                this.AddParameter("relationAction", permission.Parent.ElementGuid, typeof(Guid), command);
                this.AddParameter("relationProperty", DBNull.Value, typeof(Guid), command);
                this.AddParameter("relationRelation", DBNull.Value, typeof(Guid), command);
                this.AddParameter("relationEntity", DBNull.Value, typeof(Guid), command);
                this.AddParameter("relationEntityView", DBNull.Value, typeof(Guid), command);
            }
            else if (permission.Parent is EntityView)
            {
                this.AddParameter("relationEntityView", permission.Parent.ElementGuid, typeof(Guid), command);
                this.AddParameter("relationAction", DBNull.Value, typeof(Guid), command);
                this.AddParameter("relationProperty", DBNull.Value, typeof(Guid), command);
                this.AddParameter("relationRelation", DBNull.Value, typeof(Guid), command);
                this.AddParameter("relationEntity", DBNull.Value, typeof(Guid), command);
            }
            else
            {
                // A permission with no parent, or one whose parent is of another kind, binds all
                // five relation slots as DBNull.
                this.AddParameter("relationAction", DBNull.Value, typeof(Guid), command);
                this.AddParameter("relationProperty", DBNull.Value, typeof(Guid), command);
                this.AddParameter("relationRelation", DBNull.Value, typeof(Guid), command);
                this.AddParameter("relationEntity", DBNull.Value, typeof(Guid), command);
                this.AddParameter("relationEntityView", DBNull.Value, typeof(Guid), command);
            }
        }

        /// <summary>
        /// Adds the culture parameters.
        /// </summary>
        /// <param name="culture">The culture.</param>
        /// <param name="command">The command.</param>
        private void AddCultureParameters(Culture culture, DbCommand command)
        {
            // Binds the culture's GUID, name, friendly name and ownership, followed by its
            // fallback and default flag.
            this.AddParameter("cultureUuid", culture.ElementGuid, typeof(Guid), command);
            this.AddParameter("cultureName", culture.Name, typeof(string), command);
            // An empty friendly name falls back to the culture's non-prefixed name.
            this.AddParameter("cultureInvariantFriendlyName", culture.InvariantFriendlyName, culture.NonPrefixedName, () => !string.IsNullOrEmpty(culture.InvariantFriendlyName), typeof(string), command);
            this.AddParameter("ownership", culture.Ownership.ToString(), typeof(string), command);

            // The fallback culture's GUID is bound when one is set; otherwise the slot is DBNull,
            // so the parameter is always present.
            if (culture.FallbackCulture != null)
            {
                this.AddParameter("cultureFallbackCulture", culture.FallbackCulture.ElementGuid, typeof(Guid), command);
            }
            else
            {
                this.AddParameter("cultureFallbackCulture", DBNull.Value, typeof(Guid), command);
            }

            // The default-culture flag is bound as a boolean.
            this.AddParameter("isDefaultCulture", culture.IsDefaultCulture, typeof(bool), command);
        }

        /// <summary>
        /// Adds the named set definition parameters.
        /// </summary>
        /// <param name="namedSetDefinition">The named set definition.</param>
        /// <param name="command">The command.</param>
        private void AddNamedSetDefinitionParameters(NamedSetDefinition namedSetDefinition, DbCommand command)
        {
            // Binds the named set's GUID, name, friendly name, query, evaluation policy and
            // ownership. The query is bound as given.
            this.AddParameter("uuid", namedSetDefinition.ElementGuid, typeof(Guid), command);
            this.AddParameter("name", namedSetDefinition.Name, typeof(string), command);
            // An empty friendly name falls back to the definition's non-prefixed name.
            this.AddParameter("invariantFriendlyName", namedSetDefinition.InvariantFriendlyName, namedSetDefinition.NonPrefixedName, () => !string.IsNullOrEmpty(namedSetDefinition.InvariantFriendlyName), typeof(string), command);
            this.AddParameter("query", namedSetDefinition.Query, typeof(string), command);
            this.AddParameter("evaluationPolicy", namedSetDefinition.EvaluationPolicy.ToString(), typeof(string), command);
            this.AddParameter("ownership", namedSetDefinition.Ownership.ToString(), typeof(string), command);
        }

        /// <summary>
        /// Adds the parameter.
        /// </summary>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="parameterValue">The parameter value.</param>
        /// <param name="parameterType">Type of the parameter.</param>
        /// <param name="command">The command.</param>
        private void AddParameter(string parameterName, object parameterValue, Type parameterType, DbCommand command)
        {
            // The adapter creates the parameter typed for parameterType. The name gets an @
            // prefix, so callers pass bare names such as elementGuid and the command holds
            // @elementGuid.
            DbParameter parameter = this.dbadapter.CreateParameter(command, parameterType);
            parameter.ParameterName = string.Format(CultureInfo.InvariantCulture, "@{0}", parameterName);
            // The value is stored without any mapping, so callers pass DBNull.Value themselves for
            // slots that should be empty.
            parameter.Value = parameterValue;
            command.Parameters.Add(parameter);
        }

        /// <summary>
        /// Adds the parameter.
        /// </summary>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="parameterValue">The parameter value.</param>
        /// <param name="alternateParameterValue">The alternate parameter value.</param>
        /// <param name="predicate">The predicate.</param>
        /// <param name="parameterType">Type of the parameter.</param>
        /// <param name="command">The command.</param>
        private void AddParameter(string parameterName, object parameterValue, object alternateParameterValue, Func<bool> predicate, Type parameterType, DbCommand command)
        {
            // Creates the parameter the same way as the simpler overload, then picks which value
            // to bind.
            DbParameter parameter = this.dbadapter.CreateParameter(command, parameterType);
            parameter.ParameterName = string.Format(CultureInfo.InvariantCulture, "@{0}", parameterName);

            // The predicate runs once, when the parameter is added. If it returns false the
            // alternate value is bound, and a null predicate always binds the primary value.
            // Example: readOnlyExpression with an empty string makes the predicate return false,
            // so DBNull is bound.
            if (predicate != null && !predicate.Invoke())
            {
                parameter.Value = alternateParameterValue;
            }
            else
            {
                parameter.Value = parameterValue;
            }

            // The parameter is added to the command's collection in call order, after any the
            // caller added earlier.
            command.Parameters.Add(parameter);
        }
    }
}
