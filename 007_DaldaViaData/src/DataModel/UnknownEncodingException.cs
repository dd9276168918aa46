namespace DaldaVia.Data.DataModel
{
    using System;
    using System.Security;
    using System.Security.Permissions;
    using System.Runtime.Serialization;

    /// <summary>
    /// Serializable exception with the standard constructors; the protected one restores an
    /// instance from serialized data.
    /// </summary>
    [Serializable]
    public class UnknownEncodingException : Exception, ISerializable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UnknownEncodingException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param> 
        public UnknownEncodingException(string message)
            : this(message, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnknownEncodingException"/> class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The message that describes the error.</param> 
        /// <param name="innerException">The exception that is the cause of the current exception.</param>
        public UnknownEncodingException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnknownEncodingException"/> class.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The streaming context.</param>
        protected UnknownEncodingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Sets the <see cref="SerializationInfo"/> with the error information about the exception.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The streaming context.</param>
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Adds no state of its own; the override only places the serialization permission
            // demand on the base implementation.
            base.GetObjectData(info, context);
        }
    }
}
