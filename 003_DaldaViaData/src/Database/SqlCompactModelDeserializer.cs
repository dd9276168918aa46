/*
 * Reads each part of the application's data model from the SQL Server Compact database into
 * in-memory SlimDataTable instances. LoadModelData sets the order: it asks the caller's predicate
 * whether particular install batches have run, and passes those answers as options to the entity
 * and action query templates. Each loader builds a SqlCompact-dialect
 * ModelDeserializationTemplate, configures one command on it and turns it into SQL text.
 * GetQueryResult runs that SQL on the connection and transaction given to the constructor and
 * copies every row. Logical relations are queried only when the relation rows show at least one
 * logical relation.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlServerCe;

using DaldaVia.Data.Database.StringTemplates;

namespace DaldaVia.Data.Database
{
    /// <summary>
    /// Holds no state beyond the connection and transaction, so every query it runs shares them.
    /// </summary>
    internal class SqlCompactModelDeserializer : ModelDeserializer
    {
        /// <summary>
        /// The connection.
        /// </summary>
        private SqlCeConnection connection;

        /// <summary>
        /// The transaction.
        /// </summary>
        private DbTransaction transaction;

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlCompactModelDeserializer"/> class.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="transaction">The transaction.</param>
        public SqlCompactModelDeserializer(SqlCeConnection connection, DbTransaction transaction)
        {
            this.connection = connection;
            // Both values are stored as given. GetQueryResult later casts the transaction to
            // SqlCeTransaction, so any other DbTransaction type throws InvalidCastException there;
            // a null transaction passes the cast as null.
            this.transaction = transaction;
        }

        /// <summary>
        /// Load all model data.
        /// </summary>
        /// <param name="hasBatchInstalled">Indicates if the specified batch was already executed at least one time.</param>
        /// <returns>Return all model tables.</returns>
        protected internal override ModelDeserializer.ModelTables LoadModelData(Func<Guid, bool> hasBatchInstalled)
        {
            // The tables are filled one query at a time in this order, so an error in any query
            // stops the method before the remaining tables are loaded.
            ModelDeserializer.ModelTables data = new ModelDeserializer.ModelTables();
            // The predicate is called once per batch id, and its result only changes how the
            // entity query is generated.
            data.EntitiesTable = LoadModelEntity(hasBatchInstalled(Install.SystemComponentUuids.GenericRelationEntities));
            data.PropertiesTable = LoadModelProperty();
            
            // Both flags are evaluated before the action query is built; each batch id gets its
            // own predicate call.
            data.ActionTable = LoadModelAction(
                hasBatchInstalled(Install.SystemComponentUuids.ShowInFormsListsExpressions),
                hasBatchInstalled(Install.SystemComponentUuids.ModelActionExecuteWithoutPrompt));
            
            data.EntityViewTable = LoadEntityView();
            SlimDataTable relations;
            SlimDataTable logicalRelations;
            // Relations and logical relations come from one call because whether the second query
            // runs depends on the rows of the first.
            this.LoadRelations(out relations, out logicalRelations);
            data.RelationsTable = relations;
            // This stays null when no relation row names the logical relation type, so readers of
            // LogicalRelationsTable must allow for null.
            data.LogicalRelationsTable = logicalRelations;
            data.ValidationRulesTable = LoadValidationRules();
            data.InterfacesTable = LoadInterfaces();
            data.NamedSetDefinitionsTable = LoadNamedSetDefinition();
            data.PermissionsTable = this.LoadModelPermissions();
            data.TriggerTable = this.LoadTrigger();
            data.CulturesTable = this.LoadCulture();
            return data;
        }

        /// <summary>
        /// Loads the model entities.
        /// </summary>
        /// <param name="hasGenericRelations">If set to <c>true</c> generic relations are supported.</param>
        /// <returns>Returns the entity data.</returns>
        private SlimDataTable LoadModelEntity(bool hasGenericRelations)
        {
            // Every loader below follows the same pattern: a fresh template, one configuring call,
            // then TransformText to produce the query passed to GetQueryResult.
            var t = new ModelDeserializationTemplate(SqlDialect.SqlCompact);
            t.ModelEntityDeserializationCommand(string.Empty, hasGenericRelations);
            return GetQueryResult(t.TransformText());
        }

        /// <summary>
        /// Loads the model properties.
        /// </summary>
        /// <returns>Returns the model property definitions.</returns>
        private SlimDataTable LoadModelProperty()
        {
            var t = new ModelDeserializationTemplate(SqlDialect.SqlCompact);
            t.ModelPropertyDeserializationCommand(string.Empty);
            var result = this.GetQueryResult(t.TransformText());
            // Unlike the other tables, the property rows are handed to DeserializePropertyXML
            // before being returned.
            return DeserializePropertyXML(result);
        }

        /// <summary>
        /// Loads the model action.
        /// </summary>
        /// <param name="hasShowInFormsListsExpressions">If set to true, ShowInFormsListsExpressions are supported.</param>
        /// <param name="hasExecuteWithoutPrompt">If set to true, ExecuteWithoutPrompt is supported.</param>
        /// <returns>Returns the model action definition.</returns>
        private SlimDataTable LoadModelAction(bool hasShowInFormsListsExpressions, bool hasExecuteWithoutPrompt)
        {
            var t = new ModelDeserializationTemplate(SqlDialect.SqlCompact);
            t.ModelActionDeserializationCommand(string.Empty, hasShowInFormsListsExpressions, hasExecuteWithoutPrompt);
            return this.GetQueryResult(t.TransformText());
        }

        /// <summary>
        /// Loads the entity view.
        /// </summary>
        /// <returns>Returns the entity view definition.</returns>
        private SlimDataTable LoadEntityView()
        {
            var t = new ModelDeserializationTemplate(SqlDialect.SqlCompact);
            t.EntityViewDeserializationCommand(string.Empty);
            var result = this.GetQueryResult(t.TransformText());
            return result;
        }

        /// <summary>
        /// Loads the model relations.
        /// </summary>
        /// <param name="relationsTable">Returns the model relations.</param>
        /// <param name="logicalRelations">Returns the model logical relations.</param>
        private void LoadRelations(out SlimDataTable relationsTable, out SlimDataTable logicalRelations)
        {
            var t = new ModelDeserializationTemplate(SqlDialect.SqlCompact);
            t.ModelRelationsDeserializationCommand(string.Empty, false);
            relationsTable = this.GetQueryResult(t.TransformText());

            // The ordinal is looked up once so the loop below reads the type name by position
            // instead of by name.
            var index = relationsTable.GetOrdinal("SYS_RelationTypeName");
            var hasLogicalRelations = false;
            // The scan stops at the first match. For rows typed X, LogicalRelation, Y it stops at
            // index 1. An empty table leaves the flag false.
            for (var i = 0; i < relationsTable.RowCount; i++)
            {
                // This is an exact, case-sensitive comparison with the full type name of
                // DataModel.LogicalRelation. A short name or a differently cased name would not
                // count as a match.
                if (relationsTable.GetValue<string>(i, index) == typeof(DataModel.LogicalRelation).FullName)
                {
                    hasLogicalRelations = true;
                    break;
                }
            }

            if (hasLogicalRelations)
            {
                var tl = new ModelDeserializationTemplate(SqlDialect.SqlCompact);
                tl.ModelLogicalRelationsDeserializationCommand(string.Empty);
                // A separate template instance is used for the second query, so the first
                // template's configuration does not carry over.
                logicalRelations = this.GetQueryResult(tl.TransformText());
            }
            else
            {
                logicalRelations = null;
            }
        }

        /// <summary>
        /// Loads the model validation rules.
        /// </summary>
        /// <returns>Returns the model validation rules.</returns>
        private SlimDataTable LoadValidationRules()
        {
            var t = new ModelDeserializationTemplate(SqlDialect.SqlCompact);
            t.ModelValidationRulesDeserializationCommand(string.Empty);
            var result = this.GetQueryResult(t.TransformText());
            return result;
        }

        /// <summary>
        /// Loads the model interfaces.
        /// </summary>
        /// <returns>Returns the model interfaces.</returns>
        private SlimDataTable LoadInterfaces()
        {
            var t = new ModelDeserializationTemplate(SqlDialect.SqlCompact);
            t.ModelEntityInterfacesDeserializationCommand(string.Empty);
            var result = this.GetQueryResult(t.TransformText());
            return result;
        }

        /// <summary>
        /// Loads the model named set definitions.
        /// </summary>
        /// <returns>Returns the named set definitions.</returns>
        private SlimDataTable LoadNamedSetDefinition()
        {
            var t = new ModelDeserializationTemplate(SqlDialect.SqlCompact);
            t.NamedSetDefinitionDeserializationCommand(string.Empty);
            var result = this.GetQueryResult(t.TransformText());
            return result;
        }

        /// <summary>
        /// Loads the model permissions.
        /// </summary>
        /// <returns>Returns the model permissions.</returns>
        private SlimDataTable LoadModelPermissions()
        {
            var t = new ModelDeserializationTemplate(SqlDialect.SqlCompact);
            t.ModelPermissionsDeserializationCommand(string.Empty);
            var result = this.GetQueryResult(t.TransformText());
            return result;
        }

        /// <summary>
        /// Loads the model triggers.
        /// </summary>
        /// <returns>Returns the model triggers.</returns>
        private SlimDataTable LoadTrigger()
        {
            var t = new ModelDeserializationTemplate(SqlDialect.SqlCompact);
            t.TriggerDeserializationCommand(string.Empty);
            var result = this.GetQueryResult(t.TransformText());
            return result;
        }

        /// <summary>
        /// Loads the model culture code.
        /// </summary>
        /// <returns>Returns the culture codes.</returns>
        private SlimDataTable LoadCulture()
        {
            var t = new ModelDeserializationTemplate(SqlDialect.SqlCompact);
            t.CultureDeserializationCommand(string.Empty);
            var result = this.GetQueryResult(t.TransformText());
            return result;
        }

        /// <summary>
        /// Executes an SqlCeCommand based on the specified commandText and passes the column mapping
        /// and the row values to a SlimDataTable.
        /// </summary>
        /// <param name="commandText">The commandText used in the DataReader.</param>
        /// <returns>Returns the query data.</returns>
        private SlimDataTable GetQueryResult(string commandText)
        {
            // The command is disposed only after the nested reader has been closed and the table
            // has been returned.
            using (SqlCeCommand command = connection.CreateCommand())
            {
                command.CommandText = commandText;
                //The reader need to be created within the execution scope of the transaction to work properly.
                command.Transaction = (SqlCeTransaction)this.transaction;

                // Maps each column name to its ordinal, so the SlimDataTable can resolve names
                // such as SYS_RelationTypeName to positions.
                var columnMapping = new Dictionary<string, int>();

                using (SqlCeDataReader reader = command.ExecuteReader())
                {
                    var fieldCount = reader.FieldCount;

                    for (var i = 0; i < fieldCount; i++)
                    {
                        // Dictionary.Add throws ArgumentException on a duplicate key. A query that
                        // returns two columns with the same name therefore fails here before any
                        // row is read.
                        columnMapping.Add(reader.GetName(i), i);
                    }

                    var data = new List<object[]>();

                    while (reader.Read())
                    {
                        // A new array is allocated for every row, so stored rows never share
                        // storage. Database nulls are copied as DBNull.Value, not as null.
                        var values = new object[fieldCount];
                        for (var i = 0; i < fieldCount; i++)
                        {
                            values[i] = reader[i];
                        }

                        data.Add(values);
                    }

                    // All rows are copied out before the reader is disposed, so the returned table
                    // does not depend on the open reader. With zero rows it still carries the full
                    // column mapping and an empty row array.
                    return new SlimDataTable(columnMapping, data.ToArray());
                }
            }
        }
    }
}
