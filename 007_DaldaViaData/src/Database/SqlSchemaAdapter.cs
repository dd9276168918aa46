using System;
using System.Data.Common;
using DaldaVia.Data.Database.StringTemplates;

namespace DaldaVia.Data.Database
{
    /// <summary>
    /// SqlSchemaAdapter provides adaptation to SQL Azure or SqlServer specific SQL syntax, schema retrieval and DBMS-Type variations.
    /// </summary>
    internal class SqlSchemaAdapter : DbSchemaAdapter
    {
        #region Construction

        /// <summary>
        /// Constructor without tenant schema argument
        /// </summary>
        public SqlSchemaAdapter() : this(string.Empty) { }

        /// <summary>
        /// Constructor with tenant schema argument
        /// </summary>
        /// <param name="tenantSchema">Name of tenant schema</param>
        public SqlSchemaAdapter(string tenantSchema)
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
            // Server and cloud databases share one dialect value, so both get identical generated
            // SQL.
            get { return SqlDialect.SqlAzure; }
        }

        /// <summary>
        /// ParameterFactory property
        /// Allows adaptation of parameter type adding during command preparation.
        /// </summary>
        internal override Func<DbCommand, Type, DbParameter> ParameterFactory
        {
            // Must stay paired with the dialect above; mixing in the compact factory would create
            // parameters for the wrong provider.
            get { return SqlDataAdapter.CreateParameter; }
        }

        /// <summary>
        /// AdapterName property.
        /// Friendly name of adapter used in info method
        /// </summary>
        protected override string AdapterName
        {
            // Display name only, reported by the info method.
            get { return "Sql"; }
        }
        #endregion
    }
}
