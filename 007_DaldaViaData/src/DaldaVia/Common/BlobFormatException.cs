/*
 * Serializable exception adding no state of its own: the parameterless and message-only
 * constructors chain to the message-and-inner form, and GetObjectData just defers to Exception.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace DaldaVia.Common
{
    [Serializable]
    public class BlobFormatException : Exception, ISerializable
    {
        #region constructors
        /// <summary>
        /// Passes an empty string, not null, as the message.
        /// </summary>
        public BlobFormatException() : this(string.Empty, null) { }

        public BlobFormatException(string message) : this(message, null) { }
        
        public BlobFormatException(string message, Exception innerException) : base(message, innerException) { }

        protected BlobFormatException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        #endregion

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
    }
}
