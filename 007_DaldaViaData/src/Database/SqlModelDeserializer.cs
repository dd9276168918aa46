/*
 * Reads a tenant's stored model from SQL Server into in-memory tables, one per model part.
 * LoadModelData asks the caller which system batches are installed. BuildSelectStatements turns
 * those flags into one batch of eleven SELECTs. LoadSlimDataTable then reads the result sets in
 * order, copying each one and advancing the reader. Logical relations come from a second query,
 * which runs only when a loaded relation needs it.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Microsoft.Data.SqlClient;
using DaldaVia.Data.Database.Install;
using DaldaVia.Data.Database.StringTemplates;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.Database
{
  internal class SqlModelDeserializer : ModelDeserializer
  {
    private string tenantSchema;
    private SqlConnection connection;
    /// <summary>
    /// Cast to SqlTransaction before each command runs, so it must be null or a SqlTransaction on
    /// this connection; any other DbTransaction throws InvalidCastException.
    /// </summary>
    private DbTransaction transaction;

    public SqlModelDeserializer(string schema, SqlConnection connection, DbTransaction transaction)
    {
      this.tenantSchema = schema;
      this.connection = connection;
      this.transaction = transaction;
    }


    #region load model data
    protected internal override ModelTables LoadModelData(Func<Guid, bool> hasBatchInstalled)
    {
      var tables = new ModelTables();
      using (SqlCommand command = connection.CreateCommand())
      {
        // Each flag only picks a variant of one generated statement in BuildSelectStatements.
        // hasLogicalRelations shapes the relations query, not whether the second query below runs.
        bool hasLogicalRelations = hasBatchInstalled(SystemComponentUuids.LogicalRelations);
        bool hasGenericRelations = hasBatchInstalled(SystemComponentUuids.GenericRelationEntities);
        bool hasShowInFormsListsExpressions = hasBatchInstalled(SystemComponentUuids.ShowInFormsListsExpressions);
        bool hasExecuteWithoutPrompt = hasBatchInstalled(SystemComponentUuids.ModelActionExecuteWithoutPrompt);
        string text = BuildSelectStatements(hasLogicalRelations, hasGenericRelations, hasShowInFormsListsExpressions, hasExecuteWithoutPrompt);
        command.CommandText = text;
        command.Connection = connection;
        command.Transaction = (SqlTransaction)transaction;
        // These reads must follow the statement order in BuildSelectStatements. Each
        // LoadSlimDataTable call consumes one result set and moves to the next, so reordering
        // either side puts data into the wrong table without any error.
        using (SqlDataReader dataReader = command.ExecuteReader())
        {
          tables.EntitiesTable = LoadSlimDataTable(dataReader);
          tables.PropertiesTable = DeserializePropertyXML(LoadSlimDataTable(dataReader));
          tables.ActionTable = LoadSlimDataTable(dataReader);
          tables.EntityViewTable = LoadSlimDataTable(dataReader);
          tables.RelationsTable = LoadSlimDataTable(dataReader);
          tables.ValidationRulesTable = LoadSlimDataTable(dataReader);
          tables.InterfacesTable = LoadSlimDataTable(dataReader);
          tables.NamedSetDefinitionsTable = LoadSlimDataTable(dataReader);
          tables.PermissionsTable = LoadSlimDataTable(dataReader);
          tables.TriggerTable = LoadSlimDataTable(dataReader);
          tables.CulturesTable = LoadSlimDataTable(dataReader);
        }
      }

      // The second query runs only when at least one relation row names LogicalRelation as its
      // type. For example, three rows of other relation types leave the logical relations table
      // empty without another round trip.
      var typeIndex = tables.RelationsTable.GetOrdinal("SYS_RelationTypeName");
      var anyLogicalRelations = tables.RelationsTable.Rows.Any(x => ((string)x[typeIndex]) == typeof(LogicalRelation).FullName);
      if (anyLogicalRelations)
      {
        using (SqlCommand command = connection.CreateCommand())
        {
          var template = new ModelDeserializationTemplate(SqlDialect.SqlAzure);
          template.ModelLogicalRelationsDeserializationCommand(tenantSchema);
          command.CommandText = template.TransformText();
          command.Connection = connection;
          command.Transaction = (SqlTransaction)transaction;
          using (SqlDataReader dataReader = command.ExecuteReader())
          {
            tables.LogicalRelationsTable = LoadSlimDataTable(dataReader);
          }
        }
      }
      else
      {
        // An empty table with no columns keeps LogicalRelationsTable non-null for callers.
        tables.LogicalRelationsTable = new SlimDataTable(new Dictionary<string, int>(), new List<object[]>().ToArray());
      }

      return tables;
    }
    #endregion


    #region private helpers
    /// <summary>
    /// Copies every row of the reader's current result set into object arrays, with column ordinals
    /// looked up by name, then calls NextResult so the next call sees the following set. SQL NULL
    /// values are kept as DBNull.Value. Duplicate column names in one set make Dictionary.Add throw
    /// ArgumentException.
    /// </summary>
    private static SlimDataTable LoadSlimDataTable(SqlDataReader reader)
    {
      var columnOrdinals = new Dictionary<string, int>();
      int numberOfColumns = reader.FieldCount;
      for (int i = 0; i < numberOfColumns; i++)
      {
        columnOrdinals.Add(reader.GetName(i), i);
      }

      var result = new List<object[]>();
      while (reader.Read())
      {
        var row = new object[numberOfColumns];
        for (int i = 0; i < numberOfColumns; i++)
        {
          row[i] = reader[i];
        }
        result.Add(row);
      }

      reader.NextResult();
      return new SlimDataTable(columnOrdinals, result.ToArray());
    }

    /// <summary>
    /// Builds the T-SQL statements to load the model data from the database.
    /// </summary>
    /// <returns>The string.</returns>
    private string BuildSelectStatements(bool hasLogicalRelations, bool hasGenericRelations, bool hasShowInFormsListsExpressions, bool hasExecuteWithoutPrompt)
    {
      // Every command appends its SELECT and a separator to the same template, so TransformText
      // yields one batch whose result sets arrive in exactly this order.
      var tt = new ModelDeserializationTemplate(SqlDialect.SqlAzure);
      tt.ModelEntityDeserializationCommand(tenantSchema, hasGenericRelations); tt.Write(";\n");
      tt.ModelPropertyDeserializationCommand(tenantSchema); tt.Write(";\n");
      tt.ModelActionDeserializationCommand(tenantSchema, hasShowInFormsListsExpressions, hasExecuteWithoutPrompt); tt.Write(";\n");
      tt.EntityViewDeserializationCommand(tenantSchema); tt.Write(";\n");
      tt.ModelRelationsDeserializationCommand(tenantSchema, hasLogicalRelations); tt.Write(";\n");
      tt.ModelValidationRulesDeserializationCommand(tenantSchema); tt.Write(";\n");
      tt.ModelEntityInterfacesDeserializationCommand(tenantSchema); tt.Write(";\n");
      tt.NamedSetDefinitionDeserializationCommand(tenantSchema); tt.Write(";\n");
      tt.ModelPermissionsDeserializationCommand(tenantSchema); tt.Write(";\n");
      tt.TriggerDeserializationCommand(tenantSchema);  tt.Write(";\n");
      tt.CultureDeserializationCommand(tenantSchema); tt.Write(";\n");

      return tt.TransformText();
    }
    #endregion

  }
}
