// Stand-in for SQL Server Compact's data reader and data adapter: SQLite values come back as the T-SQL column types.
namespace System.Data.SqlServerCe
{
    using System.Collections;
    using System.Data.Common;
    using System.Data.SqlTypes;
    using Microsoft.Data.Sqlite;

    public sealed class SqlCeDataReader : DbDataReader
    {
        private readonly SqliteCommand command;
        private readonly SqliteDataReader inner;
        private readonly SqlCeConnection closeWith;

        internal SqlCeDataReader(SqliteCommand command, SqliteDataReader inner, SqlCeConnection closeWith)
        {
            this.command = command;
            this.inner = inner;
            this.closeWith = closeWith;
        }

        public override int Depth => 0;

        public override int FieldCount => this.inner.FieldCount;

        public override bool HasRows => this.inner.HasRows;

        public override bool IsClosed => this.inner.IsClosed;

        public override int RecordsAffected => this.inner.RecordsAffected;

        public override object this[int ordinal] => this.GetValue(ordinal);

        public override object this[string name] => this.GetValue(this.GetOrdinal(name));

        public override bool Read()
        {
            try
            {
                return this.inner.Read();
            }
            catch (SqliteException e)
            {
                throw SqlCeException.From(e);
            }
        }

        public override bool NextResult() => false;

        public override void Close()
        {
            if (!this.inner.IsClosed)
            {
                this.inner.Dispose();
                this.command.Dispose();
                this.closeWith?.Close();
            }
        }

        public override string GetName(int ordinal) => this.inner.GetName(ordinal);

        public override int GetOrdinal(string name) => this.inner.GetOrdinal(name);

        public override string GetDataTypeName(int ordinal) => this.inner.GetDataTypeName(ordinal);

        public override Type GetFieldType(int ordinal)
        {
            var type = TSqlValues.FieldType(this.inner.GetDataTypeName(ordinal)) ?? this.inner.GetFieldType(ordinal);
            // Any long is reported as int and any byte[] as object, whatever the column. SQL
            // Server Compact reports Int64 for bigint columns and byte[] for binary ones.
            return type == typeof(long) ? typeof(int) : type == typeof(byte[]) ? typeof(object) : type;
        }

        public override object GetValue(int ordinal)
        {
            return this.inner.IsDBNull(ordinal) ? DBNull.Value : TSqlValues.FromSqlite(this.inner.GetDataTypeName(ordinal), this.inner.GetValue(ordinal));
        }

        public override int GetValues(object[] values)
        {
            int count = Math.Min(values.Length, this.FieldCount);
            for (int i = 0; i < count; i++)
            {
                values[i] = this.GetValue(i);
            }

            return count;
        }

        public override bool IsDBNull(int ordinal) => this.inner.IsDBNull(ordinal);

        public override bool GetBoolean(int ordinal) => Convert.ToBoolean(this.GetValue(ordinal));

        public override byte GetByte(int ordinal) => Convert.ToByte(this.GetValue(ordinal));

        public override char GetChar(int ordinal) => Convert.ToChar(this.GetValue(ordinal));

        public override DateTime GetDateTime(int ordinal) => TSqlValues.ToDate(this.GetValue(ordinal));

        public override decimal GetDecimal(int ordinal) => Convert.ToDecimal(this.GetValue(ordinal));

        public SqlDecimal GetSqlDecimal(int ordinal) => this.IsDBNull(ordinal) ? SqlDecimal.Null : new SqlDecimal(this.GetDecimal(ordinal));

        public override double GetDouble(int ordinal) => Convert.ToDouble(this.GetValue(ordinal));

        public override float GetFloat(int ordinal) => Convert.ToSingle(this.GetValue(ordinal));

        public override Guid GetGuid(int ordinal) => TSqlValues.ToGuid(this.GetValue(ordinal));

        public override short GetInt16(int ordinal) => Convert.ToInt16(this.GetValue(ordinal));

        public override int GetInt32(int ordinal) => Convert.ToInt32(this.GetValue(ordinal));

        public override long GetInt64(int ordinal) => Convert.ToInt64(this.GetValue(ordinal));

        public override string GetString(int ordinal) => Convert.ToString(this.GetValue(ordinal), Globalization.CultureInfo.InvariantCulture);

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            return Copy((byte[])this.GetValue(ordinal), dataOffset, buffer, bufferOffset, length);
        }

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            return Copy(this.GetString(ordinal).ToCharArray(), dataOffset, buffer, bufferOffset, length);
        }

        public override IEnumerator GetEnumerator() => new DbEnumerator(this, false);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Close();
            }

            base.Dispose(disposing);
        }

        private static long Copy<T>(T[] data, long dataOffset, T[] buffer, int bufferOffset, int length)
        {
            if (buffer == null)
            {
                return data.Length;
            }

            int count = (int)Math.Max(0, Math.Min(length, data.Length - dataOffset));
            Array.Copy(data, dataOffset, buffer, bufferOffset, count);
            return count;
        }
    }

    public sealed class SqlCeDataAdapter : DbDataAdapter
    {
        public SqlCeDataAdapter()
        {
        }

        public SqlCeDataAdapter(SqlCeCommand selectCommand)
        {
            this.SelectCommand = selectCommand;
        }

        public new SqlCeCommand SelectCommand
        {
            get { return (SqlCeCommand)base.SelectCommand; }
            set { base.SelectCommand = value; }
        }
    }
}
