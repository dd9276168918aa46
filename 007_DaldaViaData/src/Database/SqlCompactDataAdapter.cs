namespace DaldaVia.Data.Database
{
    using System;
    using System.Data;
    using System.Data.SqlServerCe;
    using System.Linq;
    using DaldaVia.Data.Database.StringTemplates;
    using DaldaVia.Data.DataModel;    

    /// <summary>
    /// Data adapter for SQL Server Compact.
    /// </summary>
    internal class SqlCompactDataAdapter : DbDataAdapter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:SqlCompactDataAdapter" /> class.
        /// </summary>
        public SqlCompactDataAdapter()
            : this(string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:SqlCompactDataAdapter" /> class.
        /// </summary>
        /// <param name="tenantSchema">The tenant schema.</param>
        public SqlCompactDataAdapter(string tenantSchema)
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
                return SqlDialect.SqlCompact;
            }
        }
        /// <summary>
        /// Adapter identifier that is kept apart from the Dialect enum value.
        /// </summary>
        internal override string AdapterName { get { return "SqlCompact"; } }

        /// <summary>
        /// Gets the command text for adding a blob to the fetch queue.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public string GetAddBlobToFetchQueueCommandText()
        {
            // A new template is created on each call, so the generated text always reflects the
            // current tenant schema.
            var template = new DataTemplates(this.Dialect);
            // The command is scoped to the tenant schema given in the constructor; the
            // parameterless constructor uses an empty schema.
            template.AddBlobToFetchQueueCommand(this.TenantSchema);

            return template.TransformText();
        }

        /// <summary>
        /// Gets the command text for reading blobs from the fetch queue.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public string GetBlobsFromFetchQueueCommandText()
        {
            var template = new DataTemplates(this.Dialect);
            template.GetBlobsFromFetchQueueCommand(this.TenantSchema);

            return template.TransformText();
        }

        /// <summary>
        /// Gets the command text for removing blobs from the fetch queue.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public string GetRemoveBlobsFromFetchQueueCommandText()
        {
            var template = new DataTemplates(this.Dialect);
            template.RemoveBlobsFromFetchQueueCommand(this.TenantSchema);

            return template.TransformText();
        }

        /// <summary>
        /// The create parameter static.
        /// </summary>
        /// <param name="command">
        /// The command.
        /// </param>
        /// <param name="clrType">
        /// The CLR type.
        /// </param>
        /// <returns>
        /// The <see cref="System.Data.Common.DbParameter"/>.
        /// </returns>
        internal static System.Data.Common.DbParameter CreateParameterStatic(System.Data.Common.DbCommand command, Type clrType)
        {
            // The cast means that the command must be a SqlCeCommand; any other command type
            // throws InvalidCastException.
            var parameter = ((SqlCeCommand)command).CreateParameter();
            if (clrType == typeof(byte[]))
            {
                // Byte arrays are mapped to Image, the SQL Server Compact type for large binary
                // data; every other type keeps the provider's default inference.
                parameter.SqlDbType = SqlDbType.Image;
            }

            return parameter;
        }

        /// <summary>
        /// The create parameter.
        /// </summary>
        /// <param name="command">
        /// The command.
        /// </param>
        /// <param name="type">
        /// The type.
        /// </param>
        /// <returns>
        /// The <see cref="System.Data.Common.DbParameter"/>.
        /// </returns>
        internal override System.Data.Common.DbParameter CreateParameter(System.Data.Common.DbCommand command, Type type)
        {
            return CreateParameterStatic(command, type);
        }
    }
}
