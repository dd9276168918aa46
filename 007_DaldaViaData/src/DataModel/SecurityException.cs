namespace DaldaVia.Data.DataModel
{
    using System;
    using System.Security;
    using System.Security.Permissions;
    using System.Runtime.Serialization;

    /// <summary>
    /// Named like System.Security.SecurityException but declared in this namespace; code that
    /// catches it must use this type. The serialization constructor lets it cross application
    /// domain boundaries.
    /// </summary>
    [Serializable]
    public class SecurityException : Exception, ISerializable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SecurityException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param> 
        public SecurityException(string message)
            : this(message, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SecurityException"/> class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The message that describes the error.</param> 
        /// <param name="innerException">The exception that is the cause of the current exception.</param>
        public SecurityException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SecurityException"/> class.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The streaming context.</param>
        protected SecurityException(SerializationInfo info, StreamingContext context)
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
