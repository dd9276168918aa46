/*
 * Runs schema statements of the SqlCompact dialect against a SqlCeDatabase and checks the
 * resulting tables, defaults, keys and constraints: a whole install script with existence probes,
 * ALTER TABLE changes to columns and constraints, INFORMATION_SCHEMA queries, and SqlCeEngine
 * verify, compact and create. xUnit creates a new instance per test, so every test gets its own
 * database file through the db field, and Dispose removes it. Several assertions compare a boxed
 * result with a C# literal, so the CLR type that comes back matters as much as its value.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using Xunit;

namespace DaldaVia.Tests.SqlServerCe
{
    /// <summary>Schema work of the SqlCompact dialect: the install steps, ALTER TABLE, INFORMATION_SCHEMA and the engine.</summary>
    public class SchemaTests : IDisposable
    {
        /// <summary>
        /// New database file for each test instance.
        /// </summary>
        private readonly SqlCeDatabase db = new SqlCeDatabase();

        public void Dispose() => db.Dispose();

        [Fact]
        public void Install_steps_of_the_compact_dialect_run_and_their_probes_then_match()
        {
            // Statements as InstallSystemObjectsTemplates writes them for SqlDialect.SqlCompact.
            const string TableProbe = "(select 1 from information_schema.tables where [table_name] = 'SYS_Entity' AND 1 = 1)";
            // The probe keeps a line break inside its predicate, so the statement must run with
            // the CRLF in the middle of the WHERE clause.
            const string ColumnProbe = "(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_Ownership' and t.[table_name] = 'SYS_Entity' AND \r\n1 = 1)";
            const string ConstraintProbe = "(select 1 from information_schema.table_constraints where [constraint_name] = 'FK_SYS_Property_SYS_Entity' AND 1 = 1)";
            // Convert.ToInt32 turns a null scalar into 0, so a missing table reads as 0 here.
            Assert.Equal(0, Convert.ToInt32(db.Scalar(TableProbe)));

            // Split on whitespace-delimited "go"; the ownership column is added nullable with a
            // default, set for system rows, then made NOT NULL, and TEMPCOL is added, filled and
            // dropped again.
            db.Script(@"
            create table [SYS_Entity](
                [SYS_EntityUuid] [uniqueidentifier] not null constraint [DF_SYS_Entity_SYS_EntityUuid]  primary key default newid(),
                [SYS_EntityName] [nvarchar](64) not null,
                [SYS_SystemEntity] [bit] not null constraint [DF_SYS_Entity_SYS_SystemEntity] default 0,
                [CreationVersion] binary(8)  NOT NULL default 0,
                [SYS_SyncContent] [nvarchar] (64) not null constraint [DF_SYS_Entity_SYS_SyncContent] default 'None'
            )
            go
            create table [SYS_Property](
                [SYS_PropertyUuid] [uniqueidentifier] NOT NULL constraint [DF_SYS_Property_SYS_PropertyUuid]  primary key default newid(),
                [Relation_SYS_Entity] [uniqueidentifier] NOT NULL,
                [SYS_PropertyName] [nvarchar](64) NOT NULL
            )
            go
            alter table [SYS_Property] /*with check*/ add constraint [FK_SYS_Property_SYS_Entity] foreign key([Relation_SYS_Entity])
            references [SYS_Entity] ([SYS_EntityUuid])
            on delete cascade
            go
            insert into [SYS_Entity] (SYS_EntityUuid, SYS_EntityName, SYS_SystemEntity)
            values ('80A4AD0E-5FF8-46C5-8680-563A4C2F3894', 'SYS_Entity', 1)
            go
            insert into [SYS_Entity] (SYS_EntityName) values ('Customer')
            go
            insert into [SYS_Property] (Relation_SYS_Entity, SYS_PropertyName)
            select SYS_EntityUuid, 'SYS_EntityName' from [SYS_Entity] where SYS_EntityName = 'SYS_Entity'
            go
            ALTER TABLE [SYS_Entity] ADD SYS_Ownership [nvarchar](50) NULL DEFAULT 'User'
            go
            UPDATE [SYS_Entity] SET [SYS_Ownership] = 'System' WHERE SYS_SystemEntity = 1
            go
            ALTER TABLE [SYS_Entity] ALTER COLUMN [SYS_Ownership] [nvarchar](50) NOT NULL
            go
            UPDATE [SYS_Property]
            SET [SYS_Property].SYS_PropertyName = 'EntityName'
            WHERE Relation_SYS_Entity IN ('80A4AD0E-5FF8-46C5-8680-563A4C2F3894', 'C85C6805-FB84-4DCE-A697-8A780E61392C')
            go
            CREATE TABLE [SYS_SyncConfig] (
                [SYS_ReplicaUuid] [uniqueidentifier] NOT NULL constraint [DF_SYS_SyncConfig_ReplicaUuId] primary key default newid(),
                [SYS_CurrentVersion] [binary](8) NOT NULL
            )
            go
            INSERT INTO [SYS_SyncConfig] (SYS_ReplicaUuid, SYS_CurrentVersion) VALUES (newid(), 0)
            go
            CREATE TABLE [SYS_ChunkFetchQueue](
                [SYS_Direction] nchar(1) not null,
                [SYS_BlobUuid] [uniqueidentifier] not null,
                [SYS_Timestamp] [datetime] default getdate()
            )
            go
            ALTER TABLE [SYS_ChunkFetchQueue]
            ADD CONSTRAINT DF_ChunkFetchQueue_SYS_Direction DEFAULT N'D' FOR SYS_Direction
            go
            ALTER TABLE [SYS_ChunkFetchQueue] 
            ADD CONSTRAINT PK_SYS_ChunkFetchQueue PRIMARY KEY (SYS_Direction, SYS_BlobUuid)
            go
            ALTER TABLE [SYS_Entity] ADD TEMPCOL ntext
            go
            UPDATE [SYS_Entity] SET TEMPCOL = SYS_SyncContent
            go
            ALTER TABLE [SYS_Entity] DROP COLUMN TEMPCOL");

            // Table, column and foreign key now exist, so each probe yields 1.
            Assert.Equal(new[] { 1, 1, 1 }, new[] { TableProbe, ColumnProbe, ConstraintProbe }.Select(p => Convert.ToInt32(db.Scalar(p))));
            // The Customer row relies on defaults: SYS_SystemEntity 0 reads back as false,
            // CreationVersion 0 as eight zero bytes, and ADD ... DEFAULT 'User' filled
            // SYS_Ownership for this existing row.
            Assert.Equal(new object[] { "Customer", "User", "None", false, new byte[8] }, db.Rows("SELECT SYS_EntityName, SYS_Ownership, SYS_SyncContent, SYS_SystemEntity, CreationVersion FROM [SYS_Entity] WHERE SYS_SystemEntity = 0").Single());
            // The only property row was renamed because its Relation_SYS_Entity is the system
            // entity's fixed UUID in the IN list.
            Assert.Equal("EntityName", db.Scalar("SELECT SYS_PropertyName FROM [SYS_Property]"));
            // The UpdLock hint is accepted, and the 0 inserted into binary(8) comes back as eight
            // zero bytes.
            Assert.Equal(new byte[8], db.Scalar("SELECT [SYS_CurrentVersion] FROM [SYS_SyncConfig] With (UpdLock)"));
            // SYS_Direction is omitted, so the constraint added later supplies N'D'.
            db.Execute("INSERT INTO [SYS_ChunkFetchQueue] (SYS_BlobUuid) VALUES (@p0)", Guid.Empty);
            // Giving 'D' explicitly with the same blob id repeats the composite primary key, which
            // must fail with native error 25016.
            Assert.Equal(25016, Assert.Throws<SqlCeException>(() => db.Execute("INSERT INTO [SYS_ChunkFetchQueue] (SYS_Direction, SYS_BlobUuid) VALUES ('D', @p0)", Guid.Empty)).NativeError);
            // SYS_Timestamp was filled by its getdate() default.
            Assert.IsType<DateTime>(db.Scalar("SELECT SYS_Timestamp FROM [SYS_ChunkFetchQueue] WHERE SYS_Direction = @p0", "D"));

            // Deleting the system entity cascades through FK_SYS_Property_SYS_Entity to its
            // property row.
            db.Execute("DELETE FROM [SYS_Entity] WHERE SYS_EntityName = 'SYS_Entity'");
            // COUNT(*) is compared with the int 0, so it has to come back as Int32.
            Assert.Equal(0, db.Scalar("SELECT COUNT(*) FROM [SYS_Property]"));
        }

        [Fact]
        public void Alter_table_changes_columns_and_constraints_as_sql_compact_does()
        {
            // Batches are separated by " go " inside the lines, which the whitespace-delimited
            // split in Script also handles.
            db.Script(@"CREATE TABLE [Customer] ([CustomerUuid] UNIQUEIDENTIFIER NOT NULL CONSTRAINT [DF_Customer_CustomerUuid] PRIMARY KEY DEFAULT (newid()), [Name] NVARCHAR(4000))
                go CREATE TABLE [Order] ([OrderUuid] UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (newid()))
                go INSERT INTO [Customer] (Name) VALUES ('a') go INSERT INTO [Customer] (Name) VALUES (NULL) go INSERT INTO [Order] DEFAULT VALUES");

            // A NULL Name already exists, so making the column NOT NULL must fail.
            Assert.Throws<SqlCeException>(() => db.Execute("ALTER TABLE [Customer] ALTER COLUMN [Name] NVARCHAR(4000) NOT NULL"));
            // The failed ALTER left the column nullable.
            db.Execute("INSERT INTO [Customer] (Name) VALUES (NULL)");

            db.Execute("ALTER TABLE [Customer] ADD [Code] UNIQUEIDENTIFIER NOT NULL DEFAULT (newid())");
            // Each of the three existing rows gets its own newid() value when the NOT NULL column
            // is added.
            Assert.Equal(3, db.Scalar("SELECT COUNT(DISTINCT Code) FROM [Customer]"));
            // Tabs and line breaks inside the type and default expression must still parse.
            db.Execute("\tALTER TABLE [Customer] ADD [Rate] \tDECIMAL(5, 2)\r\n\t CONSTRAINT [DF_Customer_Rate] DEFAULT CONVERT(\tDECIMAL(5, 2)\r\n, '3.5') ");
            // All three rows receive the 3.5 default: 3 × 3.5 = 10.5.
            Assert.Equal(10.5m, Convert.ToDecimal(db.Scalar("SELECT SUM(Rate) FROM [Customer]")));
            db.Execute("ALTER TABLE [Customer] ALTER COLUMN [Code] drop default");
            // Code is NOT NULL and now has no default, so an insert without it fails.
            Assert.Throws<SqlCeException>(() => db.Execute("INSERT INTO [Customer] (Name) VALUES ('b')"));

            db.Execute("ALTER TABLE [Order] ADD [Relation_Customer] UNIQUEIDENTIFIER");
            db.Execute("ALTER TABLE [Order] ADD CONSTRAINT [FK_Order_Customer] FOREIGN KEY ([Relation_Customer]) REFERENCES [Customer] ([CustomerUuid])");
            // A second constraint with the same name is refused, with that phrase in the message.
            Assert.Contains("constraint already exists", Assert.Throws<SqlCeException>(() => db.Execute("ALTER TABLE [Order] ADD CONSTRAINT [FK_Order_Customer] FOREIGN KEY ([Relation_Customer]) REFERENCES [Customer] ([CustomerUuid])")).Message.ToLower());
            // A random Relation_Customer matches no customer, so the foreign key rejects it.
            Assert.Throws<SqlCeException>(() => db.Execute("UPDATE [Order] SET Relation_Customer = @p0", Guid.NewGuid()));

            using (var transaction = db.Connection.BeginTransaction())
            {
                var drop = db.Command("ALTER TABLE [Order] DROP CONSTRAINT [FK_Order_Customer]");
                drop.Transaction = transaction;
                drop.ExecuteNonQuery();
                // Rolling back restores the dropped constraint, which the next assertion relies
                // on.
                transaction.Rollback();
            }

            Assert.Throws<SqlCeException>(() => db.Execute("UPDATE [Order] SET Relation_Customer = @p0", Guid.NewGuid()));
            db.Execute("ALTER TABLE [Order] DROP CONSTRAINT [FK_Order_Customer]");
            // Without the constraint the same update succeeds.
            db.Execute("UPDATE [Order] SET Relation_Customer = @p0", Guid.NewGuid());
            // Dropping a constraint that no longer exists gives native error 25060.
            Assert.Equal(25060, Assert.Throws<SqlCeException>(() => db.Execute("ALTER TABLE [Order] DROP CONSTRAINT [FK_Order_Customer]")).NativeError);
            db.Execute("ALTER TABLE [Order] DROP COLUMN [Relation_Customer]");
            // Selecting the dropped column gives 25155, the same error an unknown column gives.
            Assert.Equal(25155, Assert.Throws<SqlCeException>(() => db.Scalar("SELECT Relation_Customer FROM [Order]")).NativeError);
        }

        [Fact]
        public void Information_schema_answers_from_the_database_catalog()
        {
            db.Script(@"CREATE TABLE [Customer] ([CustomerUuid] UNIQUEIDENTIFIER NOT NULL CONSTRAINT [PK_Customer] PRIMARY KEY, [Name] NVARCHAR(200), [Amount] DECIMAL(12, 3) NOT NULL)
                go CREATE TABLE [Order] ([OrderUuid] UNIQUEIDENTIFIER NOT NULL PRIMARY KEY, [Relation_Customer] UNIQUEIDENTIFIER)
                go ALTER TABLE [Order] ADD CONSTRAINT [FK_Order_Customer] FOREIGN KEY ([Relation_Customer]) REFERENCES [Customer] ([CustomerUuid]) ON DELETE CASCADE");

            // DbConnectionExtension.GetSchemaExt runs this through SqlCeDataAdapter.Fill.
            var command = db.Command(" SELECT * FROM INFORMATION_SCHEMA.Columns  WHERE (TABLE_CATALOG = @Catalog or (@Catalog is null)) and (TABLE_SCHEMA = @Owner or (@Owner is null)) and (TABLE_NAME = @Name or (@Name is null)) and (COLUMN_NAME = @TableType or (@TableType is null)) ");
            command.Parameters.AddWithValue("@Catalog", DBNull.Value).DbType = DbType.String;
            command.Parameters.AddWithValue("@Owner", DBNull.Value).DbType = DbType.String;
            // The lowercase "customer" still finds the [Customer] table's columns.
            command.Parameters.AddWithValue("@Name", "customer").DbType = DbType.String;
            command.Parameters.AddWithValue("@TableType", DBNull.Value).DbType = DbType.String;
            var set = new DataSet();
            new SqlCeDataAdapter(command).Fill(set);
            // Null metadata formats as an empty string, so missing length, precision or scale show
            // up as extra spaces.
            var columns = set.Tables[0].Rows.Cast<DataRow>().Select(r => $"{r["COLUMN_NAME"]} {r["DATA_TYPE"]} {r["CHARACTER_MAXIMUM_LENGTH"]} {r["NUMERIC_PRECISION"]} {r["NUMERIC_SCALE"]} {r["IS_NULLABLE"]}");
            // Columns arrive in declaration order; uniqueidentifier has no length, precision or
            // scale, hence four spaces before NO.
            Assert.Equal(new[] { "CustomerUuid uniqueidentifier    NO", "Name nvarchar 200   YES", "Amount decimal  12 3 NO" }, columns);

            Assert.Equal(new object[] { "FK_Order_Customer", "Order", "Customer", "CASCADE" }, db.Rows("SELECT CONSTRAINT_NAME, CONSTRAINT_TABLE_NAME, UNIQUE_CONSTRAINT_TABLE_NAME, DELETE_RULE FROM INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS").Single());
            // Only rows whose TABLE_SCHEMA is null are selected; the unnamed primary key of Order
            // comes back as PK_Order.
            Assert.Equal(new object[] { "FK_Order_Customer", "PK_Customer", "PK_Order" }, db.Rows("SELECT CONSTRAINT_NAME FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS WHERE TABLE_SCHEMA IS NULL ORDER BY CONSTRAINT_NAME").Select(r => r[0]));
        }

        [Fact]
        public void Engine_verifies_compacts_and_refuses_to_overwrite()
        {
            db.Execute("CREATE TABLE [T] ([Id] int NOT NULL PRIMARY KEY)");
            db.Execute("INSERT INTO [T] VALUES (1)");
            var engine = new SqlCeEngine(db.ConnectionString);
            Assert.True(engine.Verify(VerifyOption.Enhanced));
            // CreateDatabase over the existing file fails with 25114.
            Assert.Equal(25114, Assert.Throws<SqlCeException>(() => engine.CreateDatabase()).NativeError);

            // Dispose deletes only files starting with the database's own name, which
            // "<name>.conversion.tic" does not, hence the File.Delete at the end.
            var copy = db.Path.Replace(".tic", ".conversion.tic");
            // Compact writes a copy to the new file, and the row must survive there.
            engine.Compact(new SqlCeConnectionStringBuilder { DataSource = copy }.ConnectionString);
            using (var connection = new SqlCeConnection(new SqlCeConnectionStringBuilder { DataSource = copy }.ConnectionString))
            {
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = "SELECT Id FROM [T]";
                Assert.Equal(1, command.ExecuteScalar());
            }

            // Overwrites the copy with 4096 bytes of 7.
            File.WriteAllBytes(copy, Enumerable.Repeat((byte)7, 4096).ToArray());
            var broken = new SqlCeEngine(new SqlCeConnectionStringBuilder { DataSource = copy }.ConnectionString);
            Assert.False(broken.Verify());
            // Opening that file fails with native error 25017.
            Assert.Equal(25017, Assert.Throws<SqlCeException>(() => new SqlCeConnection(broken.LocalConnectionString).Open()).NativeError);
            File.Delete(copy);
        }
    }
}
