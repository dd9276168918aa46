/*
 * Creates a uniquely named ".tic" database file in the temp folder through SqlCeEngine and keeps
 * one SqlCeConnection open on it for the object's lifetime. Execute, Scalar and Rows all go
 * through Command, which binds the passed values to @p0, @p1 and onward. Dispose closes the
 * connection and deletes the database file and any other file whose name begins with it.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.IO;

namespace DaldaVia.Tests.SqlServerCe
{
    /// <summary>A new database file with an open connection, as the local client creates it.</summary>
    public sealed class SqlCeDatabase : IDisposable
    {
        public SqlCeDatabase()
        {
            // A fresh Guid names each file, so test instances never share a database.
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".tic");
            ConnectionString = new SqlCeConnectionStringBuilder { DataSource = Path }.ConnectionString;
            using (var engine = new SqlCeEngine(ConnectionString))
            {
                engine.CreateDatabase();
            }

            Connection = new SqlCeConnection(ConnectionString);
            Connection.Open();
        }

        public string Path { get; }

        public string ConnectionString { get; }

        public SqlCeConnection Connection { get; }

        /// <summary>
        /// Returns the affected row count reported by ExecuteNonQuery.
        /// </summary>
        public int Execute(string sql, params object[] values) => Command(sql, values).ExecuteNonQuery();

        public object Scalar(string sql, params object[] values) => Command(sql, values).ExecuteScalar();

        /// <summary>
        /// Reads every row of the first result into an object array sized to FieldCount.
        /// </summary>
        public List<object[]> Rows(string sql, params object[] values)
        {
            var rows = new List<object[]>();
            using (var reader = Command(sql, values).ExecuteReader())
            {
                while (reader.Read())
                {
                    var row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    rows.Add(row);
                }
            }

            return rows;
        }

        /// <summary>Runs a script the way DbClient does: one command per batch between "go"s.</summary>
        public void Script(string script)
        {
            // "\sgo\s" needs whitespace on both sides, so "go" inside a word is not split, and a
            // "go" at the very start or end of the script stays in its batch; case is ignored.
            foreach (var batch in System.Text.RegularExpressions.Regex.Split(script, @"\sgo\s", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                // Empty or whitespace-only pieces, such as the text before a leading separator,
                // are skipped.
                if (!string.IsNullOrWhiteSpace(batch))
                {
                    Execute(batch);
                }
            }
        }

        public SqlCeCommand Command(string sql, params object[] values)
        {
            var command = Connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
            {
                // Values bind positionally: the first value is @p0, and AddWithValue infers each
                // parameter's type from the value.
                command.Parameters.AddWithValue("@p" + i, values[i]);
            }

            return command;
        }

        public void Dispose()
        {
            Connection.Dispose();
            // The "*" suffix also catches files named with the database's full file name as
            // prefix.
            foreach (var file in Directory.GetFiles(System.IO.Path.GetDirectoryName(Path), System.IO.Path.GetFileName(Path) + "*"))
            {
                File.Delete(file);
            }
        }
    }
}
