/*
 * Exception type that only passes its message and inner exception to Exception and adds no fields
 * of its own, so its serialization support forwards to the base.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace DaldaVia.Data.QueryLanguage
{
    [Serializable()]
    public class SyncException : Exception, System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// Uses an empty message and no inner exception.
        /// </summary>
        public SyncException() : this(string.Empty, null) { }
        public SyncException(string message) : this(message, null) { }
        public SyncException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Lets the runtime rebuild the exception during deserialization.
        /// </summary>
        protected SyncException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
    }
}
