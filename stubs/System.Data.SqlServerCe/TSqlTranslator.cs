// Part of the SQL Server Compact stand-in: turns the T-SQL the data layer sends into SQLite statements.
namespace System.Data.SqlServerCe
{
    using System.Collections.Generic;

    /// <summary>One statement to run: SQLite text, or schema work done in code.</summary>
    internal sealed class TSqlStep
    {
        public string Sql { get; set; }

        public Action<TSqlSchema> Ddl { get; set; }
    }

    internal static class TSqlTranslator
    {
        public static List<TSqlStep> Translate(string text)
        {
            return new List<TSqlStep> { new TSqlStep { Sql = text } };
        }
    }
}
