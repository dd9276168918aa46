using System;
using System.Security;
using System.Security.Permissions;
using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace DaldaVia.Data.DataModel
{
    /// <summary>
    /// Represents an exception class for indicating that a member is null.
    /// </summary>
    [Serializable]
    public class MemberNullException : Exception, ISerializable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MemberNullException" /> class.
        /// </summary>
        /// <param name="message">The message.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Null as message is valid.")]
        public MemberNullException(string message)
            : this(message, null)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="MemberNullException" /> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Null as message and null as inner exception are valid.")]
        public MemberNullException(string message, Exception innerException)
            : base(message, innerException)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="MemberNullException" /> class.
        /// </summary>
        /// <param name="info">The <see cref="System.Runtime.Serialization.SerializationInfo" /> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="System.Runtime.Serialization.StreamingContext" /> that contains contextual information about the source or destination.</param>
        protected MemberNullException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

        /// <summary>
        /// When overridden in a derived class, sets the <see cref="System.Runtime.Serialization.SerializationInfo" /> with information about the exception.
        /// </summary>
        /// <param name="info">The <see cref="System.Runtime.Serialization.SerializationInfo" /> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="System.Runtime.Serialization.StreamingContext" /> that contains contextual information about the source or destination.</param>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        [SuppressMessage("Microsoft.Performance", "CA1502:AvoidExcessiveComplexity", Justification = "Required by compiler.")]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The exception adds no fields, so the base call stores everything it carries, message
            // and inner exception included, and the protected serialization constructor restores
            // them. The SecurityPermission demand requires callers to hold the serialization
            // formatter permission under code access security.
            base.GetObjectData(info, context);
        }
    }
}
