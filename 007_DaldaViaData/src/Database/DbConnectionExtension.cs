/*
 * Provides one schema-query entry point for both SQL Server and SQL Server Compact connections.
 * The public GetSchemaExt overloads check the runtime connection type and pass the call on: a
 * SqlCeConnection gets a hand-built INFORMATION_SCHEMA query, and any other connection is cast to
 * SqlConnection and uses the provider's own GetSchema. The Compact path supports the collections
 * "Columns", "Tables" and "ForeignKeys". It always reads four restriction values, in the order
 * catalog, owner, name and a fourth filter.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace DaldaVia.Data.Database
{
	public static class DbConnectionExtension
	{
		public static DataTable GetSchemaExt(this DbConnection connection, string schemaName)
		{
			var sqlCeConnection = connection as SqlCeConnection;
			if (sqlCeConnection != null)
				return GetSchemaExt(sqlCeConnection, schemaName);

			// Any connection that is not a SqlCeConnection is cast to SqlConnection, which throws
			// InvalidCastException for other providers.
			return GetSchemaExt((SqlConnection)connection, schemaName);
		}

		public static DataTable GetSchemaExt(this DbConnection connection, string schemaName, string[] restrictionValues)
		{
			var sqlCeConnection = connection as SqlCeConnection;
			if (sqlCeConnection != null)
				return GetSchemaExt(sqlCeConnection, schemaName, restrictionValues);

			return GetSchemaExt((SqlConnection)connection, schemaName, restrictionValues);
		}

		static DataTable GetSchemaExt(this SqlConnection connection, string schemaName)
		{
			return connection.GetSchema(schemaName);
		}

		static DataTable GetSchemaExt(this SqlConnection connection, string schemaName, string[] restrictionValues)
		{
			return connection.GetSchema(schemaName, restrictionValues);
		}

		static DataTable GetSchemaExt(this SqlCeConnection connection, string schemaName)
		{
			// A new string[4] holds only nulls, so every parameter becomes DBNull, each "or (@x is
			// null)" clause is true, and the query returns every row of the chosen view.
			return GetSchemaExt(connection, schemaName, new string[4]);
		}

		/// <summary>
		/// restrictionValues must have at least four elements, because indexes 0 to 3 are read
		/// below. A null element turns off that filter.
		/// </summary>
		static DataTable GetSchemaExt(this SqlCeConnection connection, string schemaName, string[] restrictionValues)
		{
			var queryToExecute = string.Empty;
			switch (schemaName)
			{
				case "Columns":
					// For Columns, the fourth restriction is bound to @TableType but compared with
					// COLUMN_NAME.
					queryToExecute = " SELECT * FROM INFORMATION_SCHEMA.Columns " +
									 " WHERE (TABLE_CATALOG = @Catalog or (@Catalog is null)) and (TABLE_SCHEMA = @Owner or (@Owner is null)) and (TABLE_NAME = @Name or (@Name is null)) and (COLUMN_NAME = @TableType or (@TableType is null)) ";
					break;
				case "Tables":
					queryToExecute = " SELECT * FROM INFORMATION_SCHEMA.Tables " +
									 " WHERE (TABLE_CATALOG = @Catalog or (@Catalog is null)) and (TABLE_SCHEMA = @Owner or (@Owner is null)) and (TABLE_NAME = @Name or (@Name is null)) and (TABLE_TYPE = @TableType or (@TableType is null)) ";
					break;
				case "ForeignKeys":
					// Foreign keys come from TABLE_CONSTRAINTS filtered to 'FOREIGN KEY', and the
					// fourth restriction matches CONSTRAINT_NAME.
					queryToExecute = " SELECT * FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS " +
									 "WHERE CONSTRAINT_TYPE = 'FOREIGN KEY' " +
									 " AND (TABLE_CATALOG = @Catalog or (@Catalog is null)) and (TABLE_SCHEMA = @Owner or (@Owner is null)) and (TABLE_NAME = @Name or (@Name is null)) and (CONSTRAINT_NAME = @TableType or (@TableType is null)) " +
									 " ORDER BY CONSTRAINT_CATALOG, CONSTRAINT_SCHEMA, CONSTRAINT_NAME";
					break;
			}

			using (var command = connection.CreateCommand())
			{
				command.CommandText = queryToExecute;
				// A null restriction is sent as DBNull so that the SQL "is null" test succeeds.
				// The DbType is set to String explicitly so the parameter is still typed when its
				// value is DBNull.
				command.Parameters.AddWithValue("@Catalog", restrictionValues[0] ?? Convert.DBNull).DbType = System.Data.DbType.String;
				command.Parameters.AddWithValue("@Owner", restrictionValues[1] ?? Convert.DBNull).DbType = System.Data.DbType.String;
				command.Parameters.AddWithValue("@Name", restrictionValues[2] ?? Convert.DBNull).DbType = System.Data.DbType.String;
				command.Parameters.AddWithValue("@TableType", restrictionValues[3] ?? Convert.DBNull).DbType = System.Data.DbType.String;

				var adapter = new SqlCeDataAdapter(command);
				var dataSet = new DataSet { Locale = CultureInfo.InvariantCulture };
				adapter.Fill(dataSet);
				// A single SELECT fills exactly one table, so index 0 is the result.
				return dataSet.Tables[0];
			}
		}
	}
}
