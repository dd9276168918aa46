/*
 * Wraps a SqlDataReader and changes only GetDecimal, which reads the value as SqlDecimal and
 * converts it through TrimDecimal.
 */
using System.Data.SqlTypes;

namespace DaldaVia.Data.Database
{
    internal class SqlDataReaderProxy : DataReaderProxy<Microsoft.Data.SqlClient.SqlDataReader>
    {
        internal SqlDataReaderProxy(Microsoft.Data.SqlClient.SqlDataReader dataReader)
            : base(dataReader)
        {
		}

		#region DBDataReader Overrides

		public override decimal GetDecimal(int ordinal)
		{
			// the ADO.NET specific decimal implementation in SqlDecimal trims the scale, so we use the mssql method to get the correct sql
			SqlDecimal dec = Reader.GetSqlDecimal(ordinal);
			return TrimDecimal(dec);
		}
		#endregion
	}
}
