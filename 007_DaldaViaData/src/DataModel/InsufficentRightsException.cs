/*
 * Exception for insufficient rights, serializable through its protected constructor and
 * GetObjectData while adding no fields of its own.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace DaldaVia.Data.DataModel
{
    [Serializable]
    public class InsufficentRightsException : Exception
    {
        public InsufficentRightsException(string message)
            : this(message, null)
        {
        }

        public InsufficentRightsException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected InsufficentRightsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }

        /// <summary>
        /// Demands serialization-formatter permission; only what the base exception stores is
        /// written.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }


    }
}
