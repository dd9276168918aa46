using System;
using System.Data.Common;
using System.Data.SqlServerCe;
using DaldaVia.Data.Database.StringTemplates;

namespace DaldaVia.Data.Database
{
    /// <summary>
    /// SqlCompactSchemaAdapter provides adaptation to SqlCompact DBMS specific SQL language, schema retrieval and DBMS-Type variations.
    /// </summary>
    internal class SqlCompactSchemaAdapter : DbSchemaAdapter
    {
        #region Construction

        /// <summary>
        /// Constructor without tenant schema argument
        /// </summary>
        public SqlCompactSchemaAdapter()
            : this(string.Empty)
        {
        }

        /// <summary>
        /// Constructor with tenant schema argument
        /// </summary>
        /// <param name="tenantSchema">Name of tenant schema</param>
        public SqlCompactSchemaAdapter(string tenantSchema)
            : base(tenantSchema)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Dialect property.
        /// Denotes the supported SQL dialect by adapter class
        /// </summary>
        public override SqlDialect Dialect
        {
            // The dialect value is what selects SQL Compact specific syntax; it must agree with
            // the parameter factory below so both target the same engine.
            get { return SqlDialect.SqlCompact; }
        }

        /// <summary>
        /// ParameterFactory property
        /// Allows adaptation of parameter type adding during command preparation.
        /// </summary>
        internal override Func<DbCommand, Type, DbParameter> ParameterFactory
        {
            // Parameters are built by the SQL Compact data adapter so their types match what
            // SqlServerCe accepts, rather than the server-side factory.
            get { return SqlCompactDataAdapter.CreateParameter; }
        }

        /// <summary>
        /// AdapterName property.
        /// Friendly name of adapter used in info method
        /// </summary>
        protected override string AdapterName
        {
            // Only a display name used in info output; it plays no part in SQL generation.
            get { return "SqlCompact"; }
        }

        #endregion

    }
}
