// Part of the SQL Server Compact stand-in: the schema changes SQLite's ALTER TABLE lacks.
namespace System.Data.SqlServerCe
{
    internal sealed class TSqlSchema
    {
        private readonly SqlCeConnection connection;

        public TSqlSchema(SqlCeConnection connection)
        {
            this.connection = connection;
        }
    }
}
