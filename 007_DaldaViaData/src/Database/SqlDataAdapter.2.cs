/*
 * Supplies SQL Server-specific pieces of the data layer: typed parameter creation, and a command
 * that deletes a batch of rows of one model entity. The delete command is built from DataTemplates
 * text rendered for this adapter's dialect. The blob-trashing batches come first and the delete
 * batch last, joined by "go" separator lines of the kind SqlDbClient.ExecuteDatabaseOperation
 * replaces with newlines.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text;
using DaldaVia.Data.Database.StringTemplates;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.Database
{
    /// <summary>
    /// Provides methods used in connecting to a Sql Server database.
    /// </summary>
    internal class SqlDataAdapter : DbDataAdapter
    {
        /// <summary>
        /// Sets the name of the current tenant schema, using the default SQL-defined schema.
        /// </summary>
        public SqlDataAdapter()
            : this(string.Empty)
        {
        }

        /// <summary>
        /// Sets the name independent schema for the current database connection.
        /// </summary>
        /// <param name="tenantSchema">The current tenant schema.</param>
        public SqlDataAdapter(string tenantSchema)
            : base(tenantSchema)
        {
        }

        ///<summary>Gets a value specifying the DB specific SQL dialect.</summary>
        public override SqlDialect Dialect => SqlDialect.SqlAzure;

        /// <summary>Gets a string as prefix of the database name.</summary>
        internal override string AdapterName => "Sql";

        /// <summary>Creates a new parameter object for the given CLR type.</summary>
        internal static DbParameter CreateParameterStatic(DbCommand command, Type clrType)
        {
            // The cast requires a SQL Server command; any other command type throws
            // InvalidCastException. Only byte[] and DateTime get an explicit type (Binary and
            // DateTime2); other CLR types are left to the provider's own type inference.
            var sqlParam = ((SqlCommand)command).CreateParameter();
            if (clrType == typeof(byte[]))
            {
                sqlParam.SqlDbType = SqlDbType.Binary;
            }
            else if (clrType == typeof(DateTime))
            {
                sqlParam.SqlDbType = SqlDbType.DateTime2;
            }

            return sqlParam;
        }

        /// <summary>Creates a new parameter object.</summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Reviewed.")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed.")]
        internal override DbParameter CreateParameter(DbCommand command, Type clrType)
        {
            return CreateParameterStatic(command, clrType);
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Reviewed")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Reviewed.")]
        internal DbCommand GetCommandFromObjects(DbConnection connection, ModelEntityBase entity, DataTable deleteParameterTable, Guid? currentSyncSource)
        {
            DataTemplates dataTemplates = new DataTemplates(Dialect);
            dataTemplates.DeleteMultiple(TenantSchema, entity);

            var command = connection.CreateCommand();
            // Example: with one blob property the text is "<trash batch>\nGO\n\n go \n<delete
            // batch>"; with none it begins with "\n go \n".
            command.CommandText = string.Format(CultureInfo.InvariantCulture, "{0}\n go \n{1}", GetCommandTextForTrashingAllBlobProperties(entity), dataTemplates.TransformText());
            command.CommandType = CommandType.Text;
            DbParameter prm = command.CreateParameter();
            prm.ParameterName = "@DeleteParameterTable";
            prm.Direction = ParameterDirection.Input;
            prm.Value = deleteParameterTable;
            (prm as SqlParameter).SqlDbType = SqlDbType.Structured;
            (prm as SqlParameter).TypeName = this.TenantSchema + @".SYS_GuidList";
            command.Parameters.Add(prm);

            prm = command.CreateParameter();
            prm.ParameterName = "@SyncSource";
            prm.Direction = ParameterDirection.Input;
            prm.Value = currentSyncSource.HasValue ? currentSyncSource as object : DBNull.Value;
            prm.DbType = DbType.Guid;
            command.Parameters.Add(prm);

            DbParameter dbParm = command.CreateParameter();
            dbParm.ParameterName = "@deletionDate";
            dbParm.Direction = ParameterDirection.Input;
            var currentTime = DateTime.UtcNow;
            dbParm.Value = currentTime;
            dbParm.DbType = DbType.DateTime;
            command.Parameters.Add(dbParm);
            return command;
        }
        /// <summary>
        /// Returns one AddBlobsOfObjectsToGarbageCollection batch per binary blob property, each
        /// followed by a "GO" line, or an empty string when the entity has no blob properties. Each
        /// property gets a fresh DataTemplates, so each batch's text is rendered on its own.
        /// </summary>
        internal string GetCommandTextForTrashingAllBlobProperties(ModelEntityBase entity)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var binaryPropertyInfo in entity.BinaryBlobProperties)
            {
                DataTemplates dataTemplates = new DataTemplates(Dialect);
                dataTemplates.AddBlobsOfObjectsToGarbageCollection(this.TenantSchema, entity, binaryPropertyInfo);
                sb.Append(dataTemplates.TransformText());
                sb.Append("\nGO\n");
            }
            return sb.ToString();
        }
    }
}
