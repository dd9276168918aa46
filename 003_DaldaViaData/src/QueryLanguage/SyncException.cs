/*
 * Defines a serializable exception for sync failures with the standard constructor set. The
 * parameterless form chains to an empty message, and GetObjectData adds nothing beyond the base
 * Exception state, so only the message and inner exception survive serialization.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace DaldaVia.Data.QueryLanguage
{
    [Serializable]
    public class SyncException : Exception, ISerializable
    {
        public SyncException() : this(string.Empty) { }
        public SyncException(string message) : this(message, null) { }
        public SyncException(string message, Exception innerException) : base(message, innerException) { }
        protected SyncException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
    }
}
