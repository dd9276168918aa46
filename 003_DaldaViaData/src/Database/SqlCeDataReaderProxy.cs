/*
 * Wraps a SQL Server Compact data reader and changes only how decimals are read; all other reads
 * are left to the DataReaderProxy base.
 */
using System.Data.SqlServerCe;
using System.Data.SqlTypes;

namespace DaldaVia.Data.Database
{
    /// <summary>
    /// Implementation of the <see cref="IDataReader"/> for SQL Compact databases.
    /// </summary>
    internal class SqlCeDataReaderProxy : DataReaderProxy<SqlCeDataReader>
    {
        /// <summary>
        /// Creates a new instance of <see cref="SqlCeDataReaderProxy"/>.
        /// </summary>
        /// <param name="dataReader">The <see cref="SqlCeDataReader"/> the proxy should connect to.</param>
        internal SqlCeDataReaderProxy(SqlCeDataReader dataReader)
            : base(dataReader)
        {
            // No-op
        }

        #region IDataReader

        #region DataReaderProxy<SqlCeDataReader>

        public override decimal GetDecimal(int ordinal)
        {
            // Reads the column as SqlDecimal and hands it to the base TrimDecimal for conversion,
            // rather than using the reader's own GetDecimal.
            var sqlDecimal = this.Reader.GetSqlDecimal(ordinal);
            return base.TrimDecimal(sqlDecimal);
        }

        #endregion

        #endregion
    }
}
