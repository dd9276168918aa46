// Part of the SQL Server Compact stand-in: tables, the schema changes SQLite's ALTER TABLE lacks, and INFORMATION_SCHEMA.
namespace System.Data.SqlServerCe
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Microsoft.Data.Sqlite;

    internal sealed class ColumnDef
    {
        public string Name { get; set; }

        public string Type { get; set; }

        public bool NotNull { get; set; }

        /// <summary>Null when the column is no primary key, else the constraint name ("" when unnamed).</summary>
        public string PrimaryKey { get; set; }

        public string DefaultName { get; set; }

        /// <summary>The default value as a SQLite expression, or null.</summary>
        public string Default { get; set; }

        public string BaseType => TSqlValues.BaseType(this.Type);

        public string ToSql()
        {
            // SQLite's NOCASE folds only ASCII letters, so accented and other non-ASCII letters
            // still compare by case, unlike SQL Server's default case-insensitive collation.
            var text = TSqlValues.IsText(this.BaseType) || this.BaseType == "uniqueidentifier" ? " COLLATE NOCASE" : string.Empty;
            return "[" + this.Name + "] " + this.Type + text + (this.NotNull ? " NOT NULL" : string.Empty)
                + (this.PrimaryKey == null ? string.Empty : Named(this.PrimaryKey) + " PRIMARY KEY")
                + (this.Default == null ? string.Empty : Named(this.DefaultName) + " DEFAULT (" + this.Default + ")");
        }

        private static string Named(string name) => string.IsNullOrEmpty(name) ? string.Empty : " CONSTRAINT [" + name + "]";
    }

    internal sealed class ConstraintDef
    {
        public string Name { get; set; }

        /// <summary>FOREIGN KEY, PRIMARY KEY, UNIQUE or CHECK.</summary>
        public string Kind { get; set; }

        public string Body { get; set; }

        public string ToSql() => (this.Name == null ? string.Empty : "CONSTRAINT [" + this.Name + "] ") + this.Body;
    }

    internal sealed class TableDef
    {
        public string Name { get; set; }

        public List<ColumnDef> Columns { get; } = new List<ColumnDef>();

        public List<ConstraintDef> Constraints { get; } = new List<ConstraintDef>();

        public string ToSql()
        {
            return "CREATE TABLE [" + this.Name + "] (" + string.Join(", ", this.Columns.Select(c => c.ToSql()).Concat(this.Constraints.Select(c => c.ToSql()))) + ")";
        }

        public ColumnDef Column(string name)
        {
            return this.Columns.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase))
                ?? throw new SqlCeException(SqlCeException.ColumnNotFound, "The column name is not valid. [ Node name (if any) = " + this.Name + ", Column name = " + name + " ]");
        }
    }

    /// <summary>
    /// Schema work on one open connection. SQLite cannot alter a column or add a constraint to a
    /// table, so those edit the table's CREATE TABLE text (writable_schema): changes that leave the
    /// stored rows as they are.
    /// </summary>
    internal sealed class TSqlSchema
    {
        private static readonly string[] InformationSchema =
        {
            "tables (TABLE_CATALOG nvarchar, TABLE_SCHEMA nvarchar, TABLE_NAME nvarchar COLLATE NOCASE, TABLE_TYPE nvarchar)",
            "columns (TABLE_CATALOG nvarchar, TABLE_SCHEMA nvarchar, TABLE_NAME nvarchar COLLATE NOCASE, COLUMN_NAME nvarchar COLLATE NOCASE, ORDINAL_POSITION int, COLUMN_DEFAULT nvarchar, "
                + "IS_NULLABLE nvarchar, DATA_TYPE nvarchar COLLATE NOCASE, CHARACTER_MAXIMUM_LENGTH int, NUMERIC_PRECISION smallint, NUMERIC_SCALE smallint)",
            "table_constraints (CONSTRAINT_CATALOG nvarchar, CONSTRAINT_SCHEMA nvarchar, CONSTRAINT_NAME nvarchar COLLATE NOCASE, TABLE_CATALOG nvarchar, TABLE_SCHEMA nvarchar, TABLE_NAME nvarchar COLLATE NOCASE, CONSTRAINT_TYPE nvarchar)",
            "referential_constraints (CONSTRAINT_CATALOG nvarchar, CONSTRAINT_SCHEMA nvarchar, CONSTRAINT_NAME nvarchar COLLATE NOCASE, CONSTRAINT_TABLE_NAME nvarchar COLLATE NOCASE, "
                + "UNIQUE_CONSTRAINT_TABLE_NAME nvarchar COLLATE NOCASE, DELETE_RULE nvarchar)",
        };

        private readonly SqlCeConnection connection;

        public TSqlSchema(SqlCeConnection connection)
        {
            this.connection = connection;
        }

        public static string CreateTable(List<Tok> statement)
        {
            return ParseTable(TSqlTranslator.Unquote(statement[2].Text), statement[3].Items).ToSql();
        }

        /// <summary>The step for ALTER TABLE, or null when SQLite runs the statement as it is.</summary>
        public static TSqlStep AlterTable(List<Tok> statement)
        {
            var table = TSqlTranslator.Unquote(statement[2].Text);
            var rest = statement.Skip(3).ToList();
            if (rest[0].Is("ADD"))
            {
                var items = TSqlTranslator.SplitOn(rest.Skip(rest[1].Is("COLUMN") ? 2 : 1).ToList(), TokKind.Comma);
                if (IsConstraint(items[0][0]))
                {
                    return new TSqlStep { Ddl = schema => schema.Run(() => items.ForEach(item => schema.AddConstraint(table, item))) };
                }

                var columns = items.Select(ParseColumn).ToList();
                return new TSqlStep { Ddl = schema => schema.Run(() => columns.ForEach(column => schema.AddColumn(table, column))) };
            }

            if (rest[0].Is("ALTER") && rest[1].Is("COLUMN"))
            {
                var name = TSqlTranslator.Unquote(rest[2].Text);
                if (rest[3].Is("DROP") && rest[4].Is("DEFAULT"))
                {
                    return new TSqlStep { Ddl = schema => schema.Run(() => schema.Edit(table, def => { schema.Materialize(table, name); def.Column(name).Default = null; def.Column(name).DefaultName = null; })) };
                }

                var column = ParseColumn(rest.Skip(2).ToList());
                return new TSqlStep { Ddl = schema => schema.Run(() => schema.AlterColumn(table, column)) };
            }

            if (rest[0].Is("DROP") && rest[1].Is("CONSTRAINT"))
            {
                var name = TSqlTranslator.Unquote(rest[2].Text);
                return new TSqlStep { Ddl = schema => schema.Run(() => schema.DropConstraint(table, name)) };
            }

            return null;
        }

        /// <summary>Fills the temporary tables that stand for the INFORMATION_SCHEMA views.</summary>
        public void RefreshInformationSchema()
        {
            foreach (var view in InformationSchema)
            {
                var name = "temp.tsql_" + view.Substring(0, view.IndexOf(' '));
                this.Execute("CREATE TEMP TABLE IF NOT EXISTS tsql_" + view + "; DELETE FROM " + name);
            }

            foreach (var table in this.Tables())
            {
                this.Execute("INSERT INTO temp.tsql_tables VALUES (NULL, NULL, @p0, 'TABLE')", table.Name);
                int position = 1;
                foreach (var c in table.Columns)
                {
                    var size = TSqlValues.TypeSize(c.Type);
                    bool number = c.BaseType == "numeric" || c.BaseType == "decimal";
                    this.Execute(
                        "INSERT INTO temp.tsql_columns VALUES (NULL, NULL, @p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)",
                        table.Name,
                        c.Name,
                        position++,
                        c.Default,
                        c.NotNull || c.PrimaryKey != null ? "NO" : "YES",
                        c.BaseType,
                        number ? null : size?[0],
                        number ? size?[0] ?? 18 : (int?)null,
                        number ? size?.ElementAtOrDefault(1) ?? 0 : (int?)null);
                }

                foreach (var c in table.Constraints.Select(c => new { c.Name, c.Kind, c.Body }).Concat(table.Columns.Where(c => c.PrimaryKey != null).Select(c => new { Name = c.PrimaryKey, Kind = "PRIMARY KEY", Body = string.Empty })))
                {
                    var name = string.IsNullOrEmpty(c.Name) ? (c.Kind == "FOREIGN KEY" ? "FK_" : "PK_") + table.Name : c.Name;
                    this.Execute("INSERT INTO temp.tsql_table_constraints VALUES (NULL, NULL, @p0, NULL, NULL, @p1, @p2)", name, table.Name, c.Kind);
                    if (c.Kind == "FOREIGN KEY")
                    {
                        var body = TSqlTranslator.Parse(c.Body);
                        var references = body.FindIndex(t => t.Is("REFERENCES"));
                        this.Execute(
                            "INSERT INTO temp.tsql_referential_constraints VALUES (NULL, NULL, @p0, @p1, @p2, @p3)",
                            name,
                            table.Name,
                            TSqlTranslator.Unquote(body[references + 1].Text),
                            body.Any(t => t.Is("CASCADE")) ? "CASCADE" : "NO ACTION");
                    }
                }
            }

            foreach (var index in this.Query("SELECT name, tbl_name FROM sqlite_master WHERE type = 'index' AND sql IS NOT NULL"))
            {
                this.Execute("INSERT INTO temp.tsql_table_constraints VALUES (NULL, NULL, @p0, NULL, NULL, @p1, 'UNIQUE')", index[0], index[1]);
            }
        }

        private static bool IsConstraint(Tok t) => t.Is("CONSTRAINT") || t.Is("PRIMARY") || t.Is("FOREIGN") || t.Is("UNIQUE") || t.Is("CHECK");

        private static TableDef ParseTable(string name, List<Tok> items)
        {
            var table = new TableDef { Name = name };
            foreach (var item in TSqlTranslator.SplitOn(items, TokKind.Comma))
            {
                if (IsConstraint(item[0]))
                {
                    table.Constraints.Add(ParseConstraint(item));
                }
                else
                {
                    table.Columns.Add(ParseColumn(item));
                }
            }

            return table;
        }

        private static ConstraintDef ParseConstraint(List<Tok> item)
        {
            bool named = item[0].Is("CONSTRAINT");
            var body = item.Skip(named ? 2 : 0).Where(t => !t.Is("CLUSTERED") && !t.Is("NONCLUSTERED")).ToList();
            bool informationSchema = false;
            return new ConstraintDef
            {
                Name = named ? TSqlTranslator.Unquote(item[1].Text) : null,
                Kind = body[0].Is("PRIMARY") || body[0].Is("FOREIGN") ? body[0].Text.ToUpperInvariant() + " KEY" : body[0].Text.ToUpperInvariant(),
                Body = TSqlTranslator.Emit(TSqlTranslator.Rewrite(body, ref informationSchema)),
            };
        }

        /// <summary>Reads "name type [NULL | NOT NULL] [CONSTRAINT n] [PRIMARY KEY] [DEFAULT x] ...".</summary>
        private static ColumnDef ParseColumn(List<Tok> item)
        {
            var column = new ColumnDef { Name = TSqlTranslator.Unquote(item[0].Text) };
            int i = 1;
            column.Type = TSqlTranslator.Unquote(item[i].Text);
            if (i + 1 < item.Count && item[i + 1].Kind == TokKind.Group)
            {
                column.Type += "(" + TSqlTranslator.Emit(item[++i].Items) + ")";
            }

            string name = null;
            for (i++; i < item.Count; i++)
            {
                var t = item[i];
                if (t.Is("NOT") && item[i + 1].Is("NULL"))
                {
                    column.NotNull = true;
                    i++;
                }
                else if (t.Is("NULL"))
                {
                    column.NotNull = false;
                }
                else if (t.Is("CONSTRAINT"))
                {
                    name = TSqlTranslator.Unquote(item[++i].Text);
                }
                else if (t.Is("PRIMARY"))
                {
                    column.PrimaryKey = name ?? string.Empty;
                    i++;
                }
                else if (t.Is("DEFAULT"))
                {
                    int start = ++i;
                    if (item[i].IsOp("-"))
                    {
                        i++;
                    }

                    if (item[i].Kind == TokKind.Word && i + 1 < item.Count && item[i + 1].Kind == TokKind.Group)
                    {
                        i++;
                    }

                    var value = item.GetRange(start, i - start + 1);
                    while (value.Count == 1 && value[0].Kind == TokKind.Group)
                    {
                        value = value[0].Items;
                    }

                    bool informationSchema = false;
                    column.Default = TSqlValues.IsBinary(column.BaseType) && value.Count == 1 && value[0].Kind == TokKind.Number
                        ? "X'" + BitConverter.ToString(TSqlValues.ToBytes(long.Parse(value[0].Text, CultureInfo.InvariantCulture), TSqlValues.TypeSize(column.Type)?[0] ?? 8)).Replace("-", string.Empty) + "'"
                        : TSqlTranslator.Emit(TSqlTranslator.Rewrite(value, ref informationSchema));
                    column.DefaultName = name;
                }

                if (!t.Is("CONSTRAINT"))
                {
                    name = null;
                }
            }

            return column;
        }

        /// <summary>Runs schema work as one statement: all of it or nothing.</summary>
        private void Run(Action work)
        {
            this.Execute("SAVEPOINT tsql_schema");
            try
            {
                work();
                this.Execute("RELEASE tsql_schema");
            }
            catch
            {
                this.Execute("ROLLBACK TO tsql_schema; RELEASE tsql_schema");
                throw;
            }
        }

        /// <summary>
        /// Adds the column bare, gives the present rows its default and then writes its full
        /// definition into the table.
        /// </summary>
        private void AddColumn(string table, ColumnDef column)
        {
            this.Execute("ALTER TABLE [" + table + "] ADD COLUMN [" + column.Name + "] " + column.Type);
            if (column.Default != null)
            {
                this.Execute("UPDATE [" + table + "] SET [" + column.Name + "] = (" + column.Default + ")");
            }

            this.Edit(table, def => def.Columns[def.Columns.FindIndex(c => c.Name == column.Name)] = column);
            this.CheckNotNull(table, column);
        }

        /// <summary>
        /// Only the type and NOT NULL are taken from the statement. Stored values keep their old
        /// form instead of being converted row by row, as SQL Server does, failing when a value
        /// does not fit.
        /// </summary>
        private void AlterColumn(string table, ColumnDef column)
        {
            this.Edit(table, def =>
            {
                var present = def.Column(column.Name);
                present.Type = column.Type;
                present.NotNull = column.NotNull;
                this.CheckNotNull(table, present);
            });
        }

        private void AddConstraint(string table, List<Tok> item)
        {
            var constraint = ParseConstraint(item);
            var def = this.Load(table);
            if (constraint.Name != null && this.Tables().Any(t => ConstraintNames(t).Contains(constraint.Name, StringComparer.OrdinalIgnoreCase))
                || this.Query("SELECT 1 FROM sqlite_master WHERE type = 'index' AND name = @p0 COLLATE NOCASE", constraint.Name).Count > 0)
            {
                throw new SqlCeException(0, "A constraint already exists. [ Constraint name = " + constraint.Name + " ]");
            }

            var body = TSqlTranslator.Parse(constraint.Body);
            // PRIMARY KEY and UNIQUE become a plain unique index below. That index accepts many
            // rows with NULL in the key and does not require NOT NULL key columns, whereas SQL
            // Server allows one NULL for UNIQUE and none for a primary key.
            if (constraint.Kind == "DEFAULT")
            {
                // DEFAULT value FOR column
                var column = def.Column(TSqlTranslator.Unquote(body[body.Count - 1].Text));
                this.Materialize(table, column.Name);
                column.Default = TSqlTranslator.Emit(body.Skip(1).Take(body.Count - 3));
                column.DefaultName = constraint.Name;
                this.Save(def);
            }
            else if (constraint.Kind == "PRIMARY KEY" || constraint.Kind == "UNIQUE")
            {
                // The key of a table that holds rows already: a unique index under the constraint's name.
                this.Execute("CREATE UNIQUE INDEX [" + constraint.Name + "] ON [" + table + "] " + TSqlTranslator.Emit(body.Where(t => t.Kind == TokKind.Group)));
            }
            else
            {
                def.Constraints.Add(constraint);
                this.Save(def);
            }
        }

        private void DropConstraint(string table, string name)
        {
            var def = this.Load(table);
            var column = def.Columns.FirstOrDefault(c => string.Equals(c.DefaultName, name, StringComparison.OrdinalIgnoreCase));
            // A primary key declared in CREATE TABLE is matched by none of the three branches
            // below, so dropping it throws ConstraintNotFound, although SQL Server can drop a
            // primary key constraint.
            int index = def.Constraints.FindIndex(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase) && c.Kind != "PRIMARY KEY" && c.Kind != "UNIQUE");
            if (column != null)
            {
                this.Materialize(table, column.Name);
                column.Default = null;
                column.DefaultName = null;
                this.Save(def);
            }
            else if (index >= 0)
            {
                def.Constraints.RemoveAt(index);
                this.Save(def);
            }
            else if (this.Query("SELECT 1 FROM sqlite_master WHERE type = 'index' AND name = @p0 COLLATE NOCASE AND tbl_name = @p1 COLLATE NOCASE", name, table).Count > 0)
            {
                this.Execute("DROP INDEX [" + name + "]");
            }
            else
            {
                throw new SqlCeException(SqlCeException.ConstraintNotFound, "The constraint specified does not exist. [ Constraint name = " + name + " ]");
            }
        }

        private static IEnumerable<string> ConstraintNames(TableDef table)
        {
            return table.Constraints.Select(c => c.Name).Concat(table.Columns.SelectMany(c => new[] { c.PrimaryKey, c.DefaultName })).Where(n => !string.IsNullOrEmpty(n));
        }

        private void CheckNotNull(string table, ColumnDef column)
        {
            if (column.NotNull && this.Query("SELECT 1 FROM [" + table + "] WHERE [" + column.Name + "] IS NULL LIMIT 1").Count > 0)
            {
                throw new SqlCeException(0, "The column cannot contain null values. [ Column name = " + column.Name + ", Table name = " + table + " ]");
            }
        }

        /// <summary>
        /// Writes the column into every row: rows stored before the column was added read its
        /// current default, which a schema edit would change.
        /// </summary>
        private void Materialize(string table, string column)
        {
            this.Execute("UPDATE [" + table + "] SET [" + column + "] = [" + column + "]");
        }

        private void Edit(string table, Action<TableDef> change)
        {
            var def = this.Load(table);
            change(def);
            this.Save(def);
        }

        private TableDef Load(string table)
        {
            var rows = this.Query("SELECT sql FROM sqlite_master WHERE type = 'table' AND name = @p0 COLLATE NOCASE", table);
            if (rows.Count == 0)
            {
                throw new SqlCeException(0, "The specified table does not exist. [ " + table + " ]");
            }

            return ParseStored((string)rows[0][0]);
        }

        private static TableDef ParseStored(string sql)
        {
            var statement = TSqlTranslator.Parse(sql);
            return ParseTable(TSqlTranslator.Unquote(statement[2].Text), statement[3].Items);
        }

        private IEnumerable<TableDef> Tables()
        {
            return this.Query("SELECT sql FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite%' ORDER BY name").Select(r => ParseStored((string)r[0])).ToList();
        }

        private void Save(TableDef def)
        {
            var version = (long)this.Query("PRAGMA schema_version")[0][0];
            this.Execute("PRAGMA writable_schema = ON");
            try
            {
                this.Execute("UPDATE sqlite_master SET sql = @p0 WHERE type = 'table' AND name = @p1", def.ToSql(), def.Name);
                this.Execute("PRAGMA schema_version = " + (version + 1));
            }
            finally
            {
                this.Execute("PRAGMA writable_schema = OFF");
            }
        }

        private void Execute(string sql, params object[] values)
        {
            using (var command = this.Command(sql, values))
            {
                command.ExecuteNonQuery();
            }
        }

        private List<object[]> Query(string sql, params object[] values)
        {
            var rows = new List<object[]>();
            using (var command = this.Command(sql, values))
            using (var reader = command.ExecuteReader())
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

        private SqliteCommand Command(string sql, object[] values)
        {
            var command = this.connection.Inner.CreateCommand();
            command.CommandText = sql;
            command.Transaction = this.connection.CurrentTransaction?.Inner;
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            }

            return command;
        }
    }
}
