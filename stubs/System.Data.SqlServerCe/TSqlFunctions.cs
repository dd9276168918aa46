// Part of the SQL Server Compact stand-in: the T-SQL functions, as SQLite functions, and the value conversions.
namespace System.Data.SqlServerCe
{
    using System.Globalization;
    using Microsoft.Data.Sqlite;

    internal static class TSqlFunctions
    {
        public static void Register(SqliteConnection connection)
        {
        }
    }

    internal static class TSqlValues
    {
        public static object ToSqlite(object value)
        {
            return value ?? DBNull.Value;
        }

        public static object FromSqlite(string declaredType, object value)
        {
            return value;
        }

        public static Type FieldType(string declaredType)
        {
            return null;
        }

        public static object Convert(string type, object value, int? style)
        {
            return value;
        }
    }
}
