/*
 * Signals a failed version check and carries an InstallationComponentStatus alongside the usual
 * message and inner exception.
 */
using DaldaVia.Data.Install;

namespace DaldaVia.Data.Database
{
    using System;
    using System.Runtime.Serialization;

    [Serializable()]
    public class VersionCheckException : Exception, ISerializable
    {
        /// <summary>
        /// Uses an empty message and no inner exception.
        /// </summary>
        public VersionCheckException()
            : this(string.Empty, null)
        {
        }

        public VersionCheckException(string message)
            : this(message, null)
        {
        }

        public VersionCheckException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected VersionCheckException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public InstallationComponentStatus InstallationComponentStatus { get; set; }

        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Only the base data is written, so InstallationComponentStatus is not stored here and
            // holds its default value after deserialization.
            base.GetObjectData(info, context);
        }
    }
}
