using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using DaldaVia.Data.Database.StringTemplates;

namespace DaldaVia.Data.Database
{
    /// <summary>
    /// Slim implementation of a DataTable class
    /// </summary>
    public class SlimDataTable
    {
        /// <summary>
        /// Column ordinals
        /// </summary>
        Dictionary<string, int> ordinals;

        /// <summary>
        /// Row data organized by columns
        /// </summary>
        object[][] rows;

        /// <summary>
        /// Initializes a new instance of the SlimDataTable class
        /// </summary>
        /// <param name="ordinals">Column ordinals</param>
        /// <param name="rows">Data organized by rows</param>
        public SlimDataTable(Dictionary<string, int> ordinals, object[][] rows)
        {
            // Both arguments are kept by reference, not copied, so later changes by the caller
            // show through this table.
            this.ordinals = ordinals;
            this.rows = rows;
        }

        /// <summary>
        /// Gets the column ordinals and their position in the data set
        /// </summary>
        public IEnumerable<KeyValuePair<string, int>> Ordinals
        {
            get { return this.ordinals; }
        }

        /// <summary>
        /// Gets the maximum ordinal value
        /// </summary>
        public int MaxOrdinal
        {
            // This is the column count, which is one past the highest ordinal when ordinals run
            // from 0. For example, three columns give 3.
            get { return this.ordinals.Count; }
        }

        /// <summary>
        /// Gets the total row count
        /// </summary>
        public int RowCount
        {
            get { return this.rows.Length; }
        }

        /// <summary>
        /// Gets the rows of this slim data table
        /// </summary>
        public IEnumerable<object[]> Rows
        {
            get { return this.rows; }
        }

        /// <summary>
        /// Gets the ordinal position of the specified column
        /// </summary>
        /// <param name="columnName">The column name</param>
        /// <returns>Ordinal position or -1 if not found</returns>
        public int GetOrdinal(string columnName)
        {
            int position = -1;
            // TryGetValue resets position to 0 on a miss, which is why -1 is returned explicitly
            // below.
            if (this.ordinals.TryGetValue(columnName, out position))
                return position;
            return -1;
        }

        /// <summary>
        /// Gets the requested row
        /// </summary>
        /// <param name="index">Row index</param>
        /// <returns>Row data</returns>
        public object[] GetRow(int index)
        {
            // Has no bounds check of its own. An index outside 0..RowCount-1 throws
            // IndexOutOfRangeException.
            return this.rows[index];
        }

        /// <summary>
        /// Gets the value at the specified row and column ordinal
        /// </summary>
        /// <param name="row">Row index</param>
        /// <param name="ordinal">Column ordinal</param>
        /// <returns>The value at the requested row and column</returns>
        public object GetValue(int row, int ordinal)
        {
            // An ordinal of -1 from GetOrdinal is not guarded and throws IndexOutOfRangeException
            // here.
            return this.rows[row][ordinal];
        }

        /// <summary>
        /// Gets the value at the specified row and column ordinal
        /// </summary>
        /// <param name="row">Row index</param>
        /// <param name="ordinal">Column ordinal</param>
        /// <typeparam name="T">The requested type</typeparam>
        /// <returns>The value at the requested row and column</returns>
        public T GetValue<T>(int row, int ordinal)
        {
            // This is an unboxing cast. A DBNull value throws InvalidCastException for any T other
            // than object, including string.
            return (T)this.rows[row][ordinal];
        }
    }

    /// <summary>
    /// Local database variant. It issues one separate query per model table, using an empty tenant
    /// schema.
    /// </summary>
    class SqlCompactModelDeserializer : ModelDeserializer
    {
        /// <summary>
        /// Database connection
        /// </summary>
        private System.Data.SqlServerCe.SqlCeConnection connection;

        /// <summary>
        /// Database transaction
        /// </summary>
        private System.Data.Common.DbTransaction transaction;

        /// <summary>
        /// Initializes a new instance of the SqlCompactModelDeserializer class
        /// </summary>
        /// <param name="connection">Database connection</param>
        /// <param name="transaction">Database transaction</param>
        public SqlCompactModelDeserializer(System.Data.SqlServerCe.SqlCeConnection connection, System.Data.Common.DbTransaction transaction)
        {
            this.connection = connection;
            this.transaction = transaction;
        }

        /// <summary>
        /// Loads model data from the database
        /// </summary>
        /// <param name="hasBatchInstalled">Predicate returning value indicating if batch is installed for batch guid</param>
        /// <returns>Model data</returns>
        protected internal override ModelTables LoadModelData(Func<Guid, bool> hasBatchInstalled)
        {
            // The feature checks are evaluated once, and their results select the template variant
            // for each query.
            var tables = new ModelTables
            {
                // Call methods to build result
                EntitiesTable = this.LoadModelEntity(hasBatchInstalled(Database.Install.SystemComponentUuids.GenericRelationEntities)),
                PropertiesTable = this.LoadModelProperty(),
                ActionTable = this.LoadModelAction(hasBatchInstalled(Database.Install.SystemComponentUuids.ShowInFormsListsExpressions), hasBatchInstalled(Database.Install.SystemComponentUuids.ModelActionExecuteWithoutPrompt)),
                EntityViewTable = this.LoadEntityView()
            };
            SlimDataTable relationTable = null;
            SlimDataTable logicalRelationTable = null;
            // Relations must be loaded before the rest because the logical relation query depends
            // on their rows.
            this.LoadRelations(out relationTable, out logicalRelationTable);
            tables.RelationsTable = relationTable;
            tables.LogicalRelationsTable = logicalRelationTable;
            tables.ValidationRulesTable = this.LoadValidationRules();
            tables.InterfacesTable = this.LoadInterfaces();
            tables.NamedSetDefinitionsTable = this.LoadNamedSetDefinition();
            tables.PermissionsTable = this.LoadModelPermissions();
            tables.TriggerTable = this.LoadTrigger();
            tables.CulturesTable = LoadCulture();

            return tables;
        }

        /// <summary>
        /// Loads model entities
        /// </summary>
        /// <param name="hasGenericRelations">Flag indicating if generic relations are installed</param>
        /// <returns>SlimDataTable containing results of deserialization command</returns>
        private SlimDataTable LoadModelEntity(bool hasGenericRelations)
        {
            // New the model deserialization string template class for Sql compact
            var stringTemplate = new StringTemplates.ModelDeserializationTemplate(SqlDialect.SqlCompact);

            // The local database has no tenant schema, so an empty schema is passed to every
            // template.
            stringTemplate.ModelEntityDeserializationCommand(string.Empty, hasGenericRelations);
            return this.GetQueryResult(stringTemplate.TransformText());
        }

        /// <summary>
        /// Loads model properties
        /// </summary>
        /// <returns>SlimDataTable containing results of deserialization command</returns>
        private SlimDataTable LoadModelProperty()
        {
            // New the model deserialization string template class for Sql compact
            var stringTemplate = new StringTemplates.ModelDeserializationTemplate(SqlDialect.SqlCompact);

            stringTemplate.ModelPropertyDeserializationCommand(string.Empty);
            // Property rows are post-processed by DeserializePropertyXML before they are cached.
            return ModelDeserializer.DeserializePropertyXML(this.GetQueryResult(stringTemplate.TransformText()));
        }

        /// <summary>
        /// Loads model actions
        /// </summary>
        /// <param name="hasShowInFormsListsExpressions">Flag indicating if the supports show in form and lists expression is installed</param>
        /// <param name="hasExecuteWithoutPrompt">Flag indicating if the supports execute without prompt is installed</param>
        /// <returns>SlimDataTable containing results of deserialization command</returns>
        private SlimDataTable LoadModelAction(bool hasShowInFormsListsExpressions, bool hasExecuteWithoutPrompt)
        {
            // New the model deserialization string template class for Sql compact
            var stringTemplate = new StringTemplates.ModelDeserializationTemplate(SqlDialect.SqlCompact);

            stringTemplate.ModelActionDeserializationCommand(string.Empty, hasShowInFormsListsExpressions, hasExecuteWithoutPrompt);
            return this.GetQueryResult(stringTemplate.TransformText());
        }

        /// <summary>
        /// Loads model entity views
        /// </summary>
        /// <returns>SlimDataTable containing results of deserialization command</returns>
        private SlimDataTable LoadEntityView()
        {
            // New the model deserialization string template class for Sql compact
            var stringTemplate = new StringTemplates.ModelDeserializationTemplate(SqlDialect.SqlCompact);

            stringTemplate.EntityViewDeserializationCommand(string.Empty);
            return this.GetQueryResult(stringTemplate.TransformText());
        }

        /// <summary>
        /// Loads model relations
        /// </summary>
        /// <param name="relationsTable">SlimDataTable containing results of deserialization command</param>
        /// <param name="logicalRelations">SlimDataTable containing results of model logical relations deserialization command</param>
        private void LoadRelations(out SlimDataTable relationsTable, out SlimDataTable logicalRelations)
        {
            // New the model deserialization string template class for Sql compact
            var stringTemplate = new StringTemplates.ModelDeserializationTemplate(SqlDialect.SqlCompact);

            // Load model relations
            stringTemplate.ModelRelationsDeserializationCommand(string.Empty, false);
            // False is passed for the logical relations flag. Their presence is detected from the
            // rows below instead of from an installed batch.
            relationsTable = this.GetQueryResult(stringTemplate.TransformText());

            // Check for support of LogicalRelations 
            var ordinal = relationsTable.GetOrdinal("SYS_RelationTypeName");
            // A relation table with no rows leaves this false, so no second query is made.
            bool containsLogicalRelation = false;

            for (int i = 0; i < relationsTable.RowCount; i++)
            {
                // A null type name throws InvalidCastException here. A missing column gives
                // ordinal -1 and throws IndexOutOfRangeException.
                if (relationsTable.GetValue<string>(i, ordinal) == typeof(Data.DataModel.LogicalRelation).FullName)
                {
                    containsLogicalRelation = true;
                    break;
                }
            }

            if (containsLogicalRelation)
            {
                // A fresh template is used so the logical relation query is not appended to the
                // text of the first one.
                stringTemplate = new ModelDeserializationTemplate(SqlDialect.SqlCompact);
                stringTemplate.ModelLogicalRelationsDeserializationCommand(string.Empty);
                logicalRelations = this.GetQueryResult(stringTemplate.TransformText());
            }
            else
            {
                // The local variant returns null here, while SqlModelDeserializer returns an empty
                // table. Consumers must handle both.
                logicalRelations = null;
            }
        }

        /// <summary>
        /// Loads model validation rules
        /// </summary>
        /// <returns>SlimDataTable containing results of deserialization command</returns>
        private SlimDataTable LoadValidationRules()
        {
            // New the model deserialization string template class
            var stringTemplate = new StringTemplates.ModelDeserializationTemplate(SqlDialect.SqlCompact);

            stringTemplate.ModelValidationRulesDeserializationCommand(string.Empty);
            return this.GetQueryResult(stringTemplate.TransformText());
        }

        /// <summary>
        /// Loads model entity interfaces
        /// </summary>
        /// <returns>SlimDataTable containing results of deserialization command</returns>
        private SlimDataTable LoadInterfaces()
        {
            // New the model deserialization string template class
            var stringTemplate = new StringTemplates.ModelDeserializationTemplate(SqlDialect.SqlCompact);

            stringTemplate.ModelEntityInterfacesDeserializationCommand(string.Empty);
            return this.GetQueryResult(stringTemplate.TransformText());
        }

        /// <summary>
        /// Loads named set definitions
        /// </summary>
        /// <returns>SlimDataTable containing results of deserialization command</returns>
        private SlimDataTable LoadNamedSetDefinition()
        {
            // New the model deserialization string template class
            var stringTemplate = new StringTemplates.ModelDeserializationTemplate(SqlDialect.SqlCompact);

            stringTemplate.NamedSetDefinitionDeserializationCommand(string.Empty);
            return this.GetQueryResult(stringTemplate.TransformText());
        }

        /// <summary>
        /// Loads model permissions
        /// </summary>
        /// <returns>SlimDataTable containing results of deserialization command</returns>
        private SlimDataTable LoadModelPermissions()
        {
            // New the model deserialization string template class for Sql compact
            var stringTemplate = new StringTemplates.ModelDeserializationTemplate(SqlDialect.SqlCompact);

            stringTemplate.ModelPermissionsDeserializationCommand(string.Empty);
            return this.GetQueryResult(stringTemplate.TransformText());
        }

        /// <summary>
        /// Loads triggers
        /// </summary>
        /// <returns>SlimDataTable containing results of deserialization command</returns>
        private SlimDataTable LoadTrigger()
        {
            // New the model deserialization string template class for Sql compact
            var stringTemplate = new StringTemplates.ModelDeserializationTemplate(SqlDialect.SqlCompact);

            stringTemplate.TriggerDeserializationCommand(string.Empty);
            return this.GetQueryResult(stringTemplate.TransformText());
        }

        private SlimDataTable LoadCulture()
        {
            // New the model deserialization string template class for Sql compact
            var stringTemplate = new StringTemplates.ModelDeserializationTemplate(SqlDialect.SqlCompact);

            stringTemplate.CultureDeserializationCommand(string.Empty);
            return this.GetQueryResult(stringTemplate.TransformText());
        }

        /// <summary>
        /// Gets the result of the specified query as SlimDataTable
        /// </summary>
        /// <param name="commandText">SQL CE command string</param>
        /// <returns>Query result data set as SlimDataTable</returns>
        private SlimDataTable GetQueryResult(string commandText)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = commandText;
                // The cast throws if the transaction is not a SqlCeTransaction. A null transaction
                // passes through.
                command.Transaction = (System.Data.SqlServerCe.SqlCeTransaction)this.transaction;
                var ordinals = new Dictionary<string, int>();

                using (var reader = command.ExecuteReader())
                {
                    var columnCount = reader.FieldCount;

                    // Duplicate column names in one query make Dictionary.Add throw
                    // ArgumentException.
                    for (int i = 0; i < columnCount; i++)
                        ordinals.Add(reader.GetName(i), i);

                    var rows = new List<object[]>();

                    while (reader.Read())
                    {
                        object[] rowData = new object[columnCount];
                        for (int i = 0; i < columnCount; i++)
                            rowData[i] = reader[i];
                        rows.Add(rowData);
                    }

                    // A query with no rows gives an empty row array, but the column ordinals are
                    // still filled.
                    return new SlimDataTable(ordinals, rows.ToArray());
                } // using
            }
        }

    }

    /// <summary>
    /// Server variant. It sends all model queries in one batch with the tenant schema and reads the
    /// results as consecutive result sets.
    /// </summary>
    class SqlModelDeserializer : ModelDeserializer
    {
        /// <summary>
        /// Tenant schema
        /// </summary>
        private string tenantSchema;

        /// <summary>
        /// Database connection
        /// </summary>
        private System.Data.SqlClient.SqlConnection connection;

        /// <summary>
        /// Database transaction
        /// </summary>
        private System.Data.Common.DbTransaction transaction;

        /// <summary>
        /// Initializes a new instance of the SqlModelDeserializer class
        /// </summary>
        /// <param name="schema">Tenant schema</param>
        /// <param name="connection">Database connection</param>
        /// <param name="transaction">Database transaction</param>
        public SqlModelDeserializer(string schema, System.Data.SqlClient.SqlConnection connection, System.Data.Common.DbTransaction transaction)
        {
            tenantSchema = schema;
            this.connection = connection;
            this.transaction = transaction;
        }

        /// <summary>
        /// Loads model data from the database
        /// </summary>
        /// <param name="hasBatchInstalled">Predicate returning value indicating if batch is installed for batch guid</param>
        /// <returns>Model data</returns>
        protected internal override ModelTables LoadModelData(Func<Guid, bool> hasBatchInstalled)
        {
            var tables = new ModelTables();

            using (var command = this.connection.CreateCommand())
            {
                // The logical relations flag is passed to the relations query only. The extra
                // logical relation query below is driven by the returned rows.
                var hasLogicalRelations = hasBatchInstalled(Database.Install.SystemComponentUuids.LogicalRelations);
                var hasGenericRelations = hasBatchInstalled(Database.Install.SystemComponentUuids.GenericRelationEntities);
                var hasShowInFormsListsExpressions = hasBatchInstalled(Database.Install.SystemComponentUuids.ShowInFormsListsExpressions);
                var hasExecuteWithoutPrompt = hasBatchInstalled(Database.Install.SystemComponentUuids.ModelActionExecuteWithoutPrompt);

                // Prepare SQL
                var commandText = this.BuildSelectStatements(hasLogicalRelations, hasGenericRelations, hasShowInFormsListsExpressions, hasExecuteWithoutPrompt);

                command.CommandText = commandText;
                command.Connection = this.connection;
                command.Transaction = (System.Data.SqlClient.SqlTransaction)this.transaction;

                // The read order must match the statement order in BuildSelectStatements exactly,
                // because each call consumes one result set.
                using (var reader = command.ExecuteReader())
                {
                    tables.EntitiesTable = LoadSlimDataTable(reader);
                    // Property rows are post-processed by DeserializePropertyXML, as in the local
                    // variant.
                    tables.PropertiesTable = DeserializePropertyXML( LoadSlimDataTable(reader));
                    tables.ActionTable = LoadSlimDataTable(reader);
                    tables.EntityViewTable = LoadSlimDataTable(reader);
                    tables.RelationsTable = LoadSlimDataTable(reader);
                    tables.ValidationRulesTable = LoadSlimDataTable(reader);
                    tables.InterfacesTable = LoadSlimDataTable(reader);
                    tables.NamedSetDefinitionsTable = LoadSlimDataTable(reader);
                    tables.PermissionsTable = LoadSlimDataTable(reader);
                    tables.TriggerTable = LoadSlimDataTable(reader);
                    tables.CulturesTable = LoadSlimDataTable(reader);
                }
            }

            // Check if logical relations exist
            var ordinal = tables.RelationsTable.GetOrdinal("SYS_RelationTypeName");
            // The string cast throws InvalidCastException when a type name is DBNull.
            if (tables.RelationsTable.Rows.Any(x => (string)x[ordinal] == typeof(Data.DataModel.LogicalRelation).FullName))
            {
                using (var command = this.connection.CreateCommand())
                {
                    // A separate command and reader are used because the batch reader above has
                    // already been disposed.
                    var stringTemplate = new StringTemplates.ModelDeserializationTemplate(SqlDialect.SqlAzure);

                    stringTemplate.ModelLogicalRelationsDeserializationCommand(tenantSchema);
                    command.CommandText = stringTemplate.TransformText();
                    command.Connection = this.connection;
                    command.Transaction = (System.Data.SqlClient.SqlTransaction)this.transaction;

                    using (var reader = command.ExecuteReader())
                    {
                        tables.LogicalRelationsTable = LoadSlimDataTable(reader);
                    }
                }
            }
            else
            {
                // An empty table is used instead of null so that consumers of this variant always
                // get an instance.
                tables.LogicalRelationsTable = new SlimDataTable(new Dictionary<string, int>(), new List<object[]>().ToArray());
            }

            return tables;
        }

        /// <summary>
        /// Loads a slim data table from the specified reader
        /// </summary>
        /// <param name="reader">Database reader</param>
        /// <returns>A slim data table, loaded from the specified reader</returns>
        private static SlimDataTable LoadSlimDataTable(System.Data.SqlClient.SqlDataReader reader)
        {
            var ordinals = new Dictionary<string, int>();
            var columnCount = reader.FieldCount;

            for (int i = 0; i < columnCount; i++)
                ordinals.Add(reader.GetName(i), i);

            var rows = new List<object[]>();

            while (reader.Read())
            {
                object[] rowData = new object[columnCount];
                
                for (int i = 0; i < columnCount; i++)
                    rowData[i] = reader[i];

                rows.Add(rowData);
            }

            // NextResult moves to the next batch statement. It is called even after the last set,
            // where it simply returns false.
            reader.NextResult();

            return new SlimDataTable(ordinals, rows.ToArray());
        }       

        /// <summary>
        /// Builds a SQL command for load the data model
        /// </summary>
        /// <param name="hasLogicalRelations">Flag indicating if logical relations are supported</param>
        /// <param name="hasGenericRelations">Flag indicating if generic relations are supported</param>
        /// <param name="hasShowInFormsListsExpressions">Flag indicating if expressions for show in forms and lists are supported</param>
        /// <param name="hasExecuteWithoutPrompt">Flag indicating if action execution without prompt is supported</param>
        /// <returns>String containing SQL commands</returns>
        private string BuildSelectStatements(bool hasLogicalRelations, bool hasGenericRelations, bool hasShowInFormsListsExpressions, bool hasExecuteWithoutPrompt)
        {
            // Generate CommandText
            var stringTemplate = new StringTemplates.ModelDeserializationTemplate(SqlDialect.SqlAzure);

            // Every statement is terminated with ";\n" so that the batch yields one result set per
            // statement in this order.
            stringTemplate.ModelEntityDeserializationCommand(tenantSchema, hasGenericRelations);
            stringTemplate.Write(";\n");
            stringTemplate.ModelPropertyDeserializationCommand(tenantSchema);
            stringTemplate.Write(";\n");
            stringTemplate.ModelActionDeserializationCommand(tenantSchema, hasShowInFormsListsExpressions, hasExecuteWithoutPrompt);
            stringTemplate.Write(";\n");
            stringTemplate.EntityViewDeserializationCommand(tenantSchema);
            stringTemplate.Write(";\n");
            stringTemplate.ModelRelationsDeserializationCommand(tenantSchema, hasLogicalRelations);
            stringTemplate.Write(";\n");
            stringTemplate.ModelValidationRulesDeserializationCommand(tenantSchema);
            stringTemplate.Write(";\n");
            stringTemplate.ModelEntityInterfacesDeserializationCommand(tenantSchema);
            stringTemplate.Write(";\n");
            stringTemplate.NamedSetDefinitionDeserializationCommand(tenantSchema);
            stringTemplate.Write(";\n");
            stringTemplate.ModelPermissionsDeserializationCommand(tenantSchema);
            stringTemplate.Write(";\n");
            stringTemplate.TriggerDeserializationCommand(tenantSchema);
            stringTemplate.Write(";\n");
            stringTemplate.CultureDeserializationCommand(tenantSchema);
            stringTemplate.Write(";\n");
            return stringTemplate.TransformText();
        }
    }
}
