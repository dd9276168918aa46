namespace DaldaVia.Data.Database
{
    /// <summary>
    /// Data reader proxy for SQL Server Compact.
    /// </summary>
    internal class SqlCeDataReaderProxy : DataReaderProxy<System.Data.SqlServerCe.SqlCeDataReader>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:SqlCeDataReaderProxy" /> class.
        /// </summary>
        /// <param name="dataReader">The data reader.</param>
        internal SqlCeDataReaderProxy(System.Data.SqlServerCe.SqlCeDataReader dataReader)
            : base(dataReader)
        {
        }

        /// <summary>
        /// Returns the Decimal value corresponding to the given field index.
        /// </summary>
        /// <param name="ordinal">The order.</param>
        /// <returns>
        /// The decimal value.
        /// </returns>
        public override decimal GetDecimal(int ordinal)
        {
            // The value is read as a SqlDecimal and then trimmed, instead of using the reader's
            // own decimal conversion.
            var sqlDecimal = Reader.GetSqlDecimal(ordinal);
            return TrimDecimal(sqlDecimal);
        }
    }
}
