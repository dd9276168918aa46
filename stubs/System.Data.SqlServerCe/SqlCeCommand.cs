// Stand-in for SQL Server Compact's command and parameters: translates the T-SQL and runs it on SQLite.
namespace System.Data.SqlServerCe
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Linq;
    using Microsoft.Data.Sqlite;

    public sealed class SqlCeCommand : DbCommand
    {
        private readonly SqlCeParameterCollection parameters = new SqlCeParameterCollection();
        private string commandText = string.Empty;

        public SqlCeCommand()
        {
        }

        public SqlCeCommand(string commandText, SqlCeConnection connection)
        {
            this.CommandText = commandText;
            this.Connection = connection;
        }

        public override string CommandText
        {
            get { return this.commandText; }
            set { this.commandText = value ?? string.Empty; }
        }

        public override int CommandTimeout { get; set; }

        /// <summary>
        /// Stored but never read: every command here runs as SQL text, while SQL Server Compact
        /// also opens a whole table when CommandType is TableDirect.
        /// </summary>
        public override CommandType CommandType { get; set; } = CommandType.Text;

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource { get; set; }

        public new SqlCeConnection Connection { get; set; }

        public new SqlCeTransaction Transaction { get; set; }

        public new SqlCeParameterCollection Parameters => this.parameters;

        protected override DbConnection DbConnection
        {
            get { return this.Connection; }
            set { this.Connection = (SqlCeConnection)value; }
        }

        protected override DbParameterCollection DbParameterCollection => this.parameters;

        protected override DbTransaction DbTransaction
        {
            get { return this.Transaction; }
            set { this.Transaction = (SqlCeTransaction)value; }
        }

        public new SqlCeParameter CreateParameter()
        {
            return new SqlCeParameter();
        }

        public new SqlCeDataReader ExecuteReader()
        {
            return this.ExecuteReader(CommandBehavior.Default);
        }

        public new SqlCeDataReader ExecuteReader(CommandBehavior behavior)
        {
            var steps = this.RunAllButLast();
            try
            {
                var inner = this.CreateInner(steps[steps.Count - 1].Sql);
                return new SqlCeDataReader(inner, inner.ExecuteReader(), behavior == CommandBehavior.CloseConnection ? this.Connection : null);
            }
            catch (SqliteException e)
            {
                throw SqlCeException.From(e);
            }
        }

        /// <summary>Runs every statement of the text and gives the number of rows they changed.</summary>
        public override int ExecuteNonQuery()
        {
            this.CheckConnection();
            // Runs each statement of a batch in turn, while SQL Server Compact accepts only one
            // statement per command.
            return TSqlTranslator.Translate(this.CommandText).Select(this.Run).Aggregate(-1, (total, rows) => rows < 0 ? total : Math.Max(total, 0) + rows);
        }

        public override object ExecuteScalar()
        {
            using (var reader = this.ExecuteReader())
            {
                return reader.Read() && reader.FieldCount > 0 ? reader.GetValue(0) : null;
            }
        }

        /// <summary>
        /// Does nothing in this stub, unlike SQL Server Compact, which prepares the command on the
        /// data source.
        /// </summary>
        public override void Prepare()
        {
        }

        public override void Cancel()
        {
        }

        protected override DbParameter CreateDbParameter()
        {
            return this.CreateParameter();
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return this.ExecuteReader(behavior);
        }

        /// <summary>
        /// Translates the text and runs every statement but the last, whose step is returned for the
        /// caller to run or read.
        /// </summary>
        private List<TSqlStep> RunAllButLast()
        {
            this.CheckConnection();
            var steps = TSqlTranslator.Translate(this.CommandText);
            for (int i = 0; i < steps.Count - 1; i++)
            {
                this.Run(steps[i]);
            }

            if (steps[steps.Count - 1].Sql == null)
            {
                // A statement that is all schema work still gives a reader: an empty one.
                this.Run(steps[steps.Count - 1]);
                steps.Add(new TSqlStep { Sql = "SELECT 1 WHERE 0" });
            }

            return steps;
        }

        private void CheckConnection()
        {
            if (this.Connection == null || this.Connection.State != ConnectionState.Open)
            {
                throw new InvalidOperationException("The command requires an open and available Connection. The connection's current state is closed.");
            }
        }

        private int Run(TSqlStep step)
        {
            try
            {
                if (step.Sql == null)
                {
                    step.Ddl(new TSqlSchema(this.Connection));
                    return -1;
                }

                using (var inner = this.CreateInner(step.Sql))
                {
                    return inner.ExecuteNonQuery();
                }
            }
            catch (SqliteException e)
            {
                throw SqlCeException.From(e);
            }
        }

        private SqliteCommand CreateInner(string sql)
        {
            var inner = this.Connection.Inner.CreateCommand();
            inner.CommandText = sql;
            // The command's own Transaction property is not read. The command runs in whatever
            // transaction is open on its connection, whereas SQL Server Compact uses the
            // transaction set on the command.
            inner.Transaction = this.Connection.CurrentTransaction?.Inner;
            foreach (SqlCeParameter parameter in this.parameters)
            {
                var name = "@" + parameter.ParameterName.TrimStart('@').ToLowerInvariant();
                if (!inner.Parameters.Contains(name))
                {
                    inner.Parameters.AddWithValue(name, TSqlValues.ToSqlite(parameter.Value));
                }
            }

            return inner;
        }
    }

    public sealed class SqlCeParameter : DbParameter
    {
        private DbType? dbType;
        private SqlDbType? sqlDbType;
        private string parameterName = string.Empty;

        public SqlCeParameter()
        {
        }

        public SqlCeParameter(string parameterName, object value)
        {
            this.ParameterName = parameterName;
            this.Value = value;
        }

        public SqlCeParameter(string parameterName, SqlDbType dbType)
        {
            this.ParameterName = parameterName;
            this.SqlDbType = dbType;
        }

        public override DbType DbType
        {
            get { return this.dbType ?? (this.Value == null || this.Value is DBNull ? DbType.String : TypeToDbType(this.Value.GetType())); }
            set { this.dbType = value; }
        }

        public SqlDbType SqlDbType
        {
            // Not inferred from Value and not kept in step with DbType: it stays NVarChar until
            // set. SQL Server Compact infers it from the value and keeps the two types in step.
            get { return this.sqlDbType ?? SqlDbType.NVarChar; }
            set { this.sqlDbType = value; }
        }

        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;

        public override bool IsNullable { get; set; }

        public override string ParameterName
        {
            get { return this.parameterName; }
            set { this.parameterName = value ?? string.Empty; }
        }

        public override int Size { get; set; }

        public override string SourceColumn { get; set; } = string.Empty;

        public override bool SourceColumnNullMapping { get; set; }

        public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;

        public override object Value { get; set; }

        public override void ResetDbType()
        {
            this.dbType = null;
            this.sqlDbType = null;
        }

        private static DbType TypeToDbType(Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: return DbType.Boolean;
                case TypeCode.Byte: return DbType.Byte;
                case TypeCode.Int16: return DbType.Int16;
                case TypeCode.Int32: return DbType.Int32;
                case TypeCode.Int64: return DbType.Int64;
                case TypeCode.Single: return DbType.Single;
                case TypeCode.Double: return DbType.Double;
                case TypeCode.Decimal: return DbType.Decimal;
                case TypeCode.DateTime: return DbType.DateTime;
                case TypeCode.String: return DbType.String;
            }

            return type == typeof(Guid) ? DbType.Guid : type == typeof(byte[]) ? DbType.Binary : DbType.Object;
        }
    }

    public sealed class SqlCeParameterCollection : DbParameterCollection
    {
        private readonly List<SqlCeParameter> items = new List<SqlCeParameter>();

        public override int Count => this.items.Count;

        public override object SyncRoot => ((ICollection)this.items).SyncRoot;

        public SqlCeParameter Add(SqlCeParameter parameter)
        {
            this.items.Add(parameter);
            return parameter;
        }

        public SqlCeParameter AddWithValue(string parameterName, object value)
        {
            return this.Add(new SqlCeParameter(parameterName, value));
        }

        public override int Add(object value)
        {
            this.items.Add((SqlCeParameter)value);
            return this.items.Count - 1;
        }

        public override void AddRange(Array values)
        {
            foreach (var value in values)
            {
                this.Add(value);
            }
        }

        public override void Clear() => this.items.Clear();

        public override bool Contains(object value) => this.items.Contains((SqlCeParameter)value);

        public override bool Contains(string value) => this.IndexOf(value) >= 0;

        public override void CopyTo(Array array, int index) => ((ICollection)this.items).CopyTo(array, index);

        public override IEnumerator GetEnumerator() => this.items.GetEnumerator();

        public override int IndexOf(object value) => this.items.IndexOf((SqlCeParameter)value);

        public override int IndexOf(string parameterName)
        {
            var name = parameterName.TrimStart('@');
            return this.items.FindIndex(p => string.Equals(p.ParameterName.TrimStart('@'), name, StringComparison.OrdinalIgnoreCase));
        }

        public override void Insert(int index, object value) => this.items.Insert(index, (SqlCeParameter)value);

        public override void Remove(object value) => this.items.Remove((SqlCeParameter)value);

        public override void RemoveAt(int index) => this.items.RemoveAt(index);

        public override void RemoveAt(string parameterName) => this.items.RemoveAt(this.CheckedIndexOf(parameterName));

        protected override DbParameter GetParameter(int index) => this.items[index];

        protected override DbParameter GetParameter(string parameterName) => this.items[this.CheckedIndexOf(parameterName)];

        protected override void SetParameter(int index, DbParameter value) => this.items[index] = (SqlCeParameter)value;

        protected override void SetParameter(string parameterName, DbParameter value) => this.items[this.CheckedIndexOf(parameterName)] = (SqlCeParameter)value;

        private int CheckedIndexOf(string parameterName)
        {
            var index = this.IndexOf(parameterName);
            if (index < 0)
            {
                throw new IndexOutOfRangeException("The parameter " + parameterName + " is not in this collection.");
            }

            return index;
        }
    }
}
