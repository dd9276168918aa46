namespace DaldaVia.Data.Database
{
    using System.Data.SqlTypes;

    /// <summary>
    /// Data reader proxy for SQL Server.
    /// </summary>
    internal class SqlDataReaderProxy : DataReaderProxy<System.Data.SqlClient.SqlDataReader>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:SqlDataReaderProxy" /> class.
        /// </summary>
        /// <param name="dataReader">The data reader.</param>
        internal SqlDataReaderProxy(System.Data.SqlClient.SqlDataReader dataReader)
            : base(dataReader)
        {
        }
    
        /// <summary>
        /// Returns the System.Decimal value corresponding to the given field index.
        /// </summary>
        /// <param name="ordinal">The order.</param>
        /// <returns>The decimal value.</returns>
        public override decimal GetDecimal(int ordinal)
        {
            // Reading through SqlDecimal and trimming keeps the decimal handling the same as in
            // the SQL Server Compact proxy.
            var sqlDecimal = Reader.GetSqlDecimal(ordinal);
            return TrimDecimal(sqlDecimal);
        }

    }
}
