/*
 * Runs T-SQL as the SqlCompact dialect writes it through SqlCeCommand and checks results against
 * T-SQL semantics: paging, string concatenation, CONVERT and CAST styles, date and string
 * functions, Guid and binary handling, multi-statement commands and the native error numbers of
 * failures. Each test instance gets a fresh database holding the same three Customer rows from the
 * constructor. Many assertions compare a boxed result with a C# literal, so the CLR type returned
 * (int, Guid, byte[], DateTime) is checked along with the value.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.Linq;
using Xunit;

namespace DaldaVia.Tests.SqlServerCe
{
    /// <summary>The T-SQL of the SqlCompact dialect, run through SqlCeCommand on SQLite.</summary>
    public class TranslationTests : IDisposable
    {
        private readonly SqlCeDatabase db = new SqlCeDatabase();

        public TranslationTests()
        {
            // The binary(8) version columns default to 0, and CurrentSyncSource is a nullable
            // uniqueidentifier.
            db.Execute("CREATE TABLE [Customer] ([CustomerUuid] UNIQUEIDENTIFIER NOT NULL CONSTRAINT [DF_Customer_CustomerUuid] PRIMARY KEY DEFAULT (newid()), "
                + "[Name] NVARCHAR(4000), [Title] [nvarchar](64), [Amount] DECIMAL(10, 2), [Created] DATETIME, [Flag] BIT, "
                + "CreationVersion binary (8) NOT NULL default (0), LastUpdateVersion binary (8) NOT NULL default (0), CurrentSyncSource uniqueidentifier )");
            // Three inserts run in one command, each with its own date parameter; Bert's Title
            // stays NULL.
            db.Execute("INSERT INTO [Customer] (Name, Title, Amount, Created, Flag) VALUES (N'Anna', 'Dr', 12.5, @p0, 1); "
                + "INSERT INTO [Customer] (Name, Title, Amount, Created, Flag) VALUES (N'Bert', NULL, 3, @p1, 0); "
                + "INSERT INTO [Customer] (Name, Title, Amount, Created, Flag) VALUES (N'Cleo', 'Prof', 7.25, @p2, 1)",
                new DateTime(2020, 1, 15, 10, 30, 0), new DateTime(2020, 2, 29, 23, 59, 59), new DateTime(2021, 12, 31, 0, 0, 0));
        }

        public void Dispose() => db.Dispose();

        [Fact]
        public void Factory_is_found_by_its_invariant_name_and_opens_only_existing_files()
        {
            // Registers the factory before DbProviderFactories is asked for its invariant name.
            SqlCeProviderFactory.Register();
            var factory = DbProviderFactories.GetFactory("System.Data.SqlServerCe.4.0");
            using (var connection = factory.CreateConnection())
            {
                connection.ConnectionString = db.ConnectionString.Replace(".tic", ".missing.tic");
                // A missing file is not created on Open; it fails with native error 25046.
                Assert.Equal(25046, Assert.Throws<SqlCeException>(() => connection.Open()).NativeError);
                connection.ConnectionString = db.ConnectionString;
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = "SELECT COUNT(*) FROM [Customer]";
                Assert.Equal(3, command.ExecuteScalar());
            }
        }

        [Fact]
        public void Top_and_offset_fetch_become_limit_and_offset()
        {
            // TOP (2) ordered ascending yields Anna and Bert.
            Assert.Equal(new object[] { "Anna", "Bert" }, db.Rows("SELECT TOP (2) X.Name FROM [Customer] X ORDER BY X.Name ASC").Select(r => r[0]));
            // Skipping one row and fetching one yields the second name, Bert.
            Assert.Equal(new object[] { "Bert" }, db.Rows("SELECT X.Name FROM [Customer] X ORDER BY X.Name ASC OFFSET 1 ROWS FETCH NEXT 1 ROWS ONLY").Select(r => r[0]));
            // TOP 1 inside an IN subquery, ordered descending, picks Cleo.
            Assert.Equal("Cleo", db.Scalar("SELECT Name FROM [Customer] WHERE Name IN (SELECT TOP 1 Name FROM [Customer] ORDER BY Name DESC)"));
        }

        [Fact]
        public void Plus_joins_strings_and_adds_numbers_with_t_sql_precedence()
        {
            var row = db.Rows("SELECT (N'Mr. ' + X.Name + '!'), X.Amount + 1 * 2, ISNULL(X.Title + ' ', '') + X.Name FROM [Customer] X WHERE X.Name = N'Bert'").Single();
            // Amount 3 + 1 * 2 gives 5 because multiplication binds first, returned as an Int32;
            // NULL + ' ' stays NULL, so ISNULL yields '' and the last column is just "Bert".
            Assert.Equal(new object[] { "Mr. Bert!", 5, "Bert" }, row);
        }

        [Fact]
        public void Convert_and_cast_follow_types_and_styles()
        {
            // Anna's Created equals the first bound exactly and Cleo's the second, and both
            // comparisons are strict, so only Bert counts.
            Assert.Equal(1, db.Scalar("SELECT COUNT(*) FROM [Customer] X WHERE (X.Created > CONVERT(datetime,'2020-01-15 10:30:00',120)) AND X.Created < CONVERT(DATETIME, CONVERT(NVARCHAR, '12/31/2021', 101), 101)"));
            // Style 111 writes the date with slashes, which REPLACE turns into dashes.
            Assert.Equal("2020-02-29", db.Scalar("SELECT REPLACE(CONVERT(NVARCHAR(10), CONVERT(DATETIME, Created, 120), 111), '/', '-') FROM [Customer] WHERE Name = 'Bert'"));
            // CONVERT(bit, 'True') is 1, matching Anna and Cleo.
            Assert.Equal(2, db.Scalar("SELECT COUNT(*) FROM [Customer] X WHERE X.Flag = CONVERT(bit, 'True')"));
            // The decimal divisor keeps the fraction: 5400 / 3600 = 1.5 instead of integer
            // division's 1.
            Assert.Equal(1.5m, Convert.ToDecimal(db.Scalar("SELECT (5400 / CAST(3600 AS DECIMAL(38)))")));
            var uuid = db.Scalar("SELECT CustomerUuid FROM [Customer] WHERE Name = 'Cleo'");
            // The uppercase text form cast to uniqueidentifier still matches the stored Guid.
            Assert.Equal("Cleo", db.Scalar("SELECT Name FROM [Customer] WHERE CustomerUuid = CAST(@p0 as uniqueidentifier)", uuid.ToString().ToUpperInvariant()));
        }

        [Fact]
        public void Date_functions_count_like_t_sql()
        {
            // DATEDIFF(mm, 0, …) counts months from day zero, so adding them back gives the
            // month's first day, one more month with day -1 gives its last day, and the dd variant
            // drops the time of day.
            var row = db.Rows("SELECT (DATEADD(mm, DATEDIFF(mm,0,Created), 0)), (DATEADD(mm, DATEDIFF(mm,0,Created)+1, -1)), DATEADD(dd, 0, DATEDIFF(dd, 0, Created)), "
                + "DATEPART(qq, Created), ((DATEPART(weekday, Created) % 8) - 1), DATEDIFF(SS, Created, DATEADD(day, 1, Created)), DATEPART(yyyy, GETDATE()) FROM [Customer] WHERE Name = 'Bert'").Single();
            Assert.Equal(new DateTime(2020, 2, 1), row[0]);
            Assert.Equal(new DateTime(2020, 2, 29), row[1]);
            Assert.Equal(new DateTime(2020, 2, 29), row[2]);
            // Bert's date falls in the first quarter, (7 % 8) - 1 gives Saturday's 6, and one day
            // is 86400 seconds.
            Assert.Equal(new object[] { 1, (int)DayOfWeek.Saturday, 86400, DateTime.Now.Year }, row.Skip(3));
            // A bound DateTime parameter round-trips to the second.
            Assert.Equal(new DateTime(2020, 2, 29, 23, 59, 59), db.Scalar("SELECT @p0", new DateTime(2020, 2, 29, 23, 59, 59)));
        }

        [Fact]
        public void String_functions_behave_as_in_t_sql()
        {
            var row = db.Rows("SELECT LEN(N'ab  '), CHARINDEX('E', Name), SUBSTRING(Name, 2, 2), REPLACE(Name, 'e', 'a'), UPPER(Name), SOUNDEX('Robert'), ISNULL(Title, N'-') FROM [Customer] WHERE Name = 'Bert'").Single();
            // LEN ignores trailing spaces (2), CHARINDEX finds 'E' at position 2 regardless of
            // case, SUBSTRING is 1-based, and the NULL Title becomes "-".
            Assert.Equal(new object[] { 2, 2, "er", "Bart", "BERT", "R163", "-" }, row);
        }

        [Fact]
        public void Guids_are_bound_compared_and_read_back_as_guids()
        {
            var id = Guid.NewGuid();
            // The same @p0 fills both Guid columns.
            db.Execute("INSERT INTO [Customer] (CustomerUuid, Name, CurrentSyncSource) VALUES (@p0, 'Dora', @p0)", id);
            // An uppercase Guid literal in the SQL text matches the bound value.
            Assert.Equal("Dora", db.Scalar("SELECT Name FROM [Customer] WHERE CustomerUuid = '" + id.ToString().ToUpperInvariant() + "'"));
            using (var reader = db.Command("SELECT CustomerUuid, CurrentSyncSource, newid() as [X_ObjectUuid] FROM [Customer] WHERE CustomerUuid = @p0", id).ExecuteReader())
            {
                Assert.True(reader.Read());
                Assert.Equal(id, reader.GetValue(0));
                Assert.Equal(id, reader.GetGuid(1));
                Assert.Equal(typeof(Guid), reader.GetFieldType(0));
                // A newid() expression column is typed Guid as well.
                Assert.IsType<Guid>(reader["X_ObjectUuid"]);
            }

            Assert.All(db.Rows("SELECT CustomerUuid FROM [Customer]"), r => Assert.IsType<Guid>(r[0]));
        }

        [Fact]
        public void Binary_versions_default_to_zero_and_compare_bytewise()
        {
            // The default 0 comes back as eight zero bytes, with TOP (1) and the UpdLock hint
            // accepted.
            Assert.Equal(new byte[8], db.Scalar("SELECT TOP (1) CreationVersion FROM [Customer] With (UpdLock)"));
            var command = db.Command("UPDATE [Customer] SET LastUpdateVersion = @version WHERE Name = 'Cleo'");
            var version = command.CreateParameter();
            version.ParameterName = "@version";
            // The byte array is bound as SqlDbType.Image.
            version.SqlDbType = SqlDbType.Image;
            version.Value = new byte[] { 0, 0, 0, 0, 0, 0, 1, 0 };
            command.Parameters.Add(version);
            command.ExecuteNonQuery();
            // Compared byte by byte from the first byte: the seventh byte, 1 against 0, decides
            // before the final 255 is reached.
            Assert.Equal("Cleo", db.Scalar("SELECT Name FROM [Customer] WHERE LastUpdateVersion > @p0", new byte[] { 0, 0, 0, 0, 0, 0, 0, 255 }));
            Assert.Equal(version.Value, db.Scalar("SELECT MAX(LastUpdateVersion) FROM [Customer]"));
        }

        [Fact]
        public void Several_statements_run_in_one_command_and_the_reader_reads_the_last()
        {
            // The count is the sum over both statements: one row inserted plus one deleted.
            Assert.Equal(2, db.Execute("INSERT INTO [Customer] (Name) VALUES (N'Emil'); DELETE FROM [Customer] WHERE Name = 'Anna';"));
            // Scalar reads the last statement's result: three rows, since Emil was added and none
            // removed.
            Assert.Equal(3, db.Scalar("UPDATE [Customer] SET Title = 'x' WHERE Name = 'Emil'; SELECT COUNT(*) FROM [Customer]"));
        }

        [Fact]
        public void Sqlite_errors_carry_the_native_errors_the_callers_branch_on()
        {
            var id = db.Scalar("SELECT CustomerUuid FROM [Customer] WHERE Name = 'Anna'");
            // Inserting Anna's CustomerUuid again violates the primary key, native error 25016.
            Assert.Equal(25016, Assert.Throws<SqlCeException>(() => db.Execute("INSERT INTO [Customer] (CustomerUuid) VALUES (@p0)", id)).NativeError);
            Assert.Equal(25155, Assert.Throws<SqlCeException>(() => db.Scalar("SELECT Missing FROM [Customer]")).NativeError);

            // The second connection waits at most 100 ms for a lock; the transaction is disposed
            // uncommitted, so its update is rolled back.
            using (var other = new SqlCeConnection(db.ConnectionString + ";Default Lock Timeout=100"))
            using (var transaction = db.Connection.BeginTransaction())
            {
                var command = db.Command("UPDATE [Customer] SET Title = 'x'");
                command.Transaction = transaction;
                command.ExecuteNonQuery();
                other.Open();
                var write = other.CreateCommand();
                write.CommandText = "UPDATE [Customer] SET Title = 'y'";
                // The first connection's uncommitted update holds the rows, so the other write
                // times out with SqlCeLockTimeoutException and native error 25090.
                var e = Assert.Throws<SqlCeLockTimeoutException>(() => write.ExecuteNonQuery());
                Assert.Equal(25090, e.NativeError);
            }
        }
    }
}
