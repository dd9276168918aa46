/*
 * Wraps a provider's DbDataReader and passes every member it overrides straight to the wrapped
 * reader. A derived class can therefore override only the reads it needs to change, and all other
 * reads keep the provider's behaviour. The generic parameter keeps the wrapped reader's concrete
 * type, which Reader exposes to subclasses for provider-specific calls such as SqlDecimal reads.
 * TrimDecimal is a helper for such subclasses. Disposing the proxy disposes the wrapped reader.
 */
namespace DaldaVia.Data.Database
{
    using System;
    using System.Collections;
    using System.Data.Common;
    using System.Data.SqlTypes;

    /// <summary>
    /// A reader that hands every call on to the provider's reader; subclasses change single reads.
    /// </summary>
    internal abstract class DataReaderProxy<T> : DbDataReader where T : DbDataReader
    {
        /// <summary>
        /// The reader is stored as given. From here on the proxy owns it and disposes it in
        /// Dispose.
        /// </summary>
        protected DataReaderProxy(T reader)
        {
            this.Reader = reader;
        }

        public override int Depth => this.Reader.Depth;

        public override int FieldCount => this.Reader.FieldCount;

        public override bool HasRows => this.Reader.HasRows;

        public override bool IsClosed => this.Reader.IsClosed;

        public override int RecordsAffected => this.Reader.RecordsAffected;

        /// <summary>
        /// Only subclasses reach the concrete reader. Outside callers see only the DbDataReader
        /// surface of the proxy.
        /// </summary>
        protected T Reader { get; private set; }

        public override object this[int ordinal] => this.Reader[ordinal];

        public override object this[string name] => this.Reader[name];

        public override bool GetBoolean(int ordinal) => this.Reader.GetBoolean(ordinal);

        public override byte GetByte(int ordinal) => this.Reader.GetByte(ordinal);

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => this.Reader.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);

        public override char GetChar(int ordinal) => this.Reader.GetChar(ordinal);

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => this.Reader.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);

        public override string GetDataTypeName(int ordinal) => this.Reader.GetDataTypeName(ordinal);

        public override DateTime GetDateTime(int ordinal) => this.Reader.GetDateTime(ordinal);

        public override decimal GetDecimal(int ordinal) => this.Reader.GetDecimal(ordinal);

        public override double GetDouble(int ordinal) => this.Reader.GetDouble(ordinal);

        public override IEnumerator GetEnumerator() => this.Reader.GetEnumerator();

        public override Type GetFieldType(int ordinal) => this.Reader.GetFieldType(ordinal);

        public override float GetFloat(int ordinal) => this.Reader.GetFloat(ordinal);

        public override Guid GetGuid(int ordinal) => this.Reader.GetGuid(ordinal);

        public override short GetInt16(int ordinal) => this.Reader.GetInt16(ordinal);

        public override int GetInt32(int ordinal) => this.Reader.GetInt32(ordinal);

        public override long GetInt64(int ordinal) => this.Reader.GetInt64(ordinal);

        public override string GetName(int ordinal) => this.Reader.GetName(ordinal);

        public override int GetOrdinal(string name) => this.Reader.GetOrdinal(name);

        public override string GetString(int ordinal) => this.Reader.GetString(ordinal);

        public override object GetValue(int ordinal) => this.Reader.GetValue(ordinal);

        public override int GetValues(object[] values) => this.Reader.GetValues(values);

        public override bool IsDBNull(int ordinal) => this.Reader.IsDBNull(ordinal);

        public override bool NextResult() => this.Reader.NextResult();

        public override bool Read() => this.Reader.Read();

        /// <summary>
        /// Closing the proxy closes the wrapped reader. IsClosed then reports that reader's state.
        /// </summary>
        public override void Close() => this.Reader.Close();

        /// <summary>
        /// Converts a SqlDecimal with its own scale; System.Decimal holds at most 28 places, so more are rounded away.
        /// </summary>
        protected static decimal TrimDecimal(SqlDecimal value)
        {
            // With a scale of 28 or less, the value converts directly. Above that, the scale is
            // lowered by the difference with rounding. For example, scale 30 gives
            // AdjustScale(value, -2, true), which rounds away two trailing digits before the
            // conversion. A null SqlDecimal makes Value throw SqlNullValueException.
            return value.Scale > 28 ? SqlDecimal.AdjustScale(value, 28 - value.Scale, true).Value : value.Value;
        }

        /// <summary>
        /// Releases the wrapped reader before the base class runs its own disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only explicit disposal disposes the wrapped reader. During finalization it is
                // left to its own finalizer.
                this.Reader.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
