/*
 * Builds SQL Server specific commands and parameters: explicit parameter types for binary and date
 * values, and a delete command for a set of objects whose text first moves each blob property's
 * content to garbage collection and then runs the delete. Both command texts come from
 * DataTemplates with this adapter's dialect and tenant schema, and their batches are separated by
 * go lines.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Common;
using DaldaVia.Common;
using DaldaVia.Data.Database.StringTemplates;
using DaldaVia.Data.Database.Install;
using DaldaVia.Data.DataModel;
using Microsoft.Data.SqlClient;

namespace DaldaVia.Data.Database
{
	/// <summary>
	/// SQL DbDataAdapter - for SQL Server 2012 and higher.
	/// </summary>
	internal class SqlDataAdapter : DbDataAdapter
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SqlDataAdapter"/> class.
		/// </summary>
		public SqlDataAdapter()  : this(string.Empty)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SqlDataAdapter"/> class.
		/// </summary>
		/// <param name="tenantSchema"></param>
		public SqlDataAdapter(string tenantSchema)
            : base(tenantSchema)
		{
		}

		/// <summary>
		/// Gets the SQL dialect.
		/// </summary>
		/// <value>The SQL dialect.</value>
		public override SqlDialect Dialect
		{
			get
			{
				// This adapter always renders templates in the SqlAzure dialect.
				return SqlDialect.SqlAzure;
			}
		}

		/// <summary>
		/// Gets the name of the adapter.
		/// </summary>
		/// <value>The name of the adapter.</value>
		internal override string AdapterName
		{
			get { return "Sql"; }
		}

		/// <summary>
		/// Created a database command parameter with an initialized value based on the CLR type.
		/// </summary>
		internal static DbParameter CreateParameterStatic(DbCommand command, Type clrType)
		{
			// The command must be a SqlCommand, or the cast throws InvalidCastException.
			var parameter = ((SqlCommand)command).CreateParameter();
			if (clrType == typeof(byte[]))
			{
				// Only byte arrays and DateTime get an explicit type; other CLR types keep the
				// provider's default, which SqlParameter infers from the value assigned later.
				parameter.SqlDbType = System.Data.SqlDbType.Binary;
			}
			else if (clrType == typeof(DateTime))
			{
				parameter.SqlDbType = System.Data.SqlDbType.DateTime2;
			}
			return parameter;
		}

		/// <summary>
		/// Created a database command parameter with an initialized value based on the CLR type.
		/// </summary>
		internal override DbParameter CreateParameter(DbCommand command, Type clrType)
		{
			return SqlDataAdapter.CreateParameterStatic(command, clrType);
		}

		/// <summary>
		/// Creates the delete command.
		/// </summary>
		internal DbCommand GetCommandFromObjects(DbConnection connection, ModelEntityBase entity, DataTable deleteParameterTable, Guid? currentSyncSource)
		{
			// create the command text using the DirectDeleteComplete template
			var dataTemplate = new DataTemplates(this.Dialect);
			dataTemplate.DeleteMultiple(TenantSchema, entity);

			// create the sql command with the delete command text
			// before delete, all blob properties must be collected into the garbage collection
			DbCommand originCommand = connection.CreateCommand();

			// The go separators match the pattern that SqlDbClient.ExecuteDatabaseOperation
			// replaces with newlines; with no blob properties the text starts with the separator
			// alone.
			originCommand.CommandText = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}\n go \n{1}",
									GetCommandTextForTrashingAllBlobProperties(entity),
									dataTemplate.TransformText());

			originCommand.CommandType = CommandType.Text;

			// create the predicate parameter with the content of the specific parameter table
			var parameter = originCommand.CreateParameter();
			parameter.ParameterName = "@DeleteParameterTable";
			parameter.Direction = ParameterDirection.Input;
			// A table-valued parameter of the schema's SYS_GuidList type; the DataTable supplies
			// the UUIDs of the objects to delete.
			parameter.Value = deleteParameterTable;
			((SqlParameter)parameter).SqlDbType = System.Data.SqlDbType.Structured;
			((SqlParameter)parameter).TypeName = $"{TenantSchema}.SYS_GuidList";
			originCommand.Parameters.Add(parameter);

			// create the sync source parameter with the content of provided Guid
			parameter = originCommand.CreateParameter();
			parameter.ParameterName = "@SyncSource";
			parameter.Direction = ParameterDirection.Input;
			// A missing sync source is sent as DBNull.
			parameter.Value = currentSyncSource.HasValue ? currentSyncSource : (object)DBNull.Value;
			parameter.DbType = DbType.Guid;
			originCommand.Parameters.Add(parameter);

			// create the deletion date parameter with the content of provided DateTime
			var deletionDateParam = originCommand.CreateParameter();
			deletionDateParam.ParameterName = "@deletionDate";
			deletionDateParam.Direction = ParameterDirection.Input;
			// Taken once in UTC when the command is built, so the value is fixed at build time,
			// not at execution.
			var deletionDate = DateTime.UtcNow;
			deletionDateParam.Value = deletionDate;
			deletionDateParam.DbType = DbType.DateTime;
			originCommand.Parameters.Add(deletionDateParam);

			return originCommand;
		}

		/// <summary>
		///  Creates the command to trash all blob properties for given entity.
		/// </summary>
		internal string GetCommandTextForTrashingAllBlobProperties(ModelEntityBase entity)
		{
			// Renders one garbage-collection batch per binary blob property, each followed by a GO
			// line; e.g. two blob properties give two batches and two separators, and none give an
			// empty string.
			var sb = new StringBuilder();

			// add all binary blob properties to the garbage collection
			foreach (var binaryProperty in entity.BinaryBlobProperties)
			{
				var dataTemplates = new DataTemplates(Dialect);
				dataTemplates.AddBlobsOfObjectsToGarbageCollection(TenantSchema, entity, binaryProperty);
				sb.Append(dataTemplates.TransformText());
				sb.Append("\nGO\n");
			}

			return sb.ToString();
		}
	}
}
