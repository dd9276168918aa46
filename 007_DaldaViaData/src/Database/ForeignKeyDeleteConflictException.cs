using System;
using System.Runtime.Serialization;

namespace DaldaVia.Data.Database
{
    /// <summary>
    ///     This exception is thrown when a database
    /// access fails because records are linked from a foreign key table.
    /// </summary>
    [Serializable]
    public class ForeignKeyDeleteConflictException : Exception
    {
        /// <summary>
        ///     Initializes a new instance.
        /// </summary>
        /// <param name="message">Exception message</param>
        /// <param name="innerException">Source Exception</param>
        public ForeignKeyDeleteConflictException(string message, Exception innerException) : base(message,
            innerException)
        {
        }

        /// <summary>
        ///     Serialization constructor.
        /// </summary>
        protected ForeignKeyDeleteConflictException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        ///     Overridden.  See <see cref="Exception.GetObjectData" />.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The class declares no fields, so base serialization carries everything. Any field
            // added later must be written here and read back in the serialization constructor.
            base.GetObjectData(info, context);
        }
    }
}
