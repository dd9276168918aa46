/*
 * Signals that a device may no longer synchronize, carrying the device id and whether the cause
 * was a long absence from sync or a replacement. The message is built from these two values rather
 * than passed in. Both values are written to and read back from the serialization data, so they
 * survive a serialization round trip.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace DaldaVia.Data.Sync
{
    [Serializable]
    public class DeprecatedSyncClientException : InvalidOperationException, ISerializable
    {
        /// <summary>
        /// The base InvalidOperationException receives no message; the overridden Message supplies
        /// the text instead.
        /// </summary>
        public DeprecatedSyncClientException(Guid deviceId, bool implicitTimeout)
        {
            this.DeviceId = deviceId;
            this.ImplicitTimeout = implicitTimeout;
        }

        /// <summary>
        /// Reads back the two keys written in GetObjectData; renaming a key on one side breaks
        /// deserialization on the other.
        /// </summary>
        protected DeprecatedSyncClientException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            this.DeviceId = (Guid)info.GetValue("DeviceId", typeof(Guid));
            this.ImplicitTimeout = info.GetBoolean("ImplicitTimeout");
        }

        /// <summary>
        /// ImplicitTimeout true yields the long-inactivity text and false the replacement text;
        /// both end with the device id in parentheses.
        /// </summary>
        public override string Message => this.ImplicitTimeout ?
                    $"The client can no longer be synchronized. The device has not been synchronized for an extended period of time. ({this.DeviceId})" :
                    $"The client can no longer be synchronized. The device has been replaced and is deprecated. ({this.DeviceId})";

        /// <summary>
        /// Gets the identifier of the device which is deprecated.
        /// </summary>
        public Guid DeviceId { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the sync device became deprecated due to long time out (<c>true</c>) or 
        /// due to replacement with new deviceId by forced full sync.
        /// </summary>
        /// <value><c>true</c> if this exception reflects sync device time out; replacement was forced in other case.</value>
        public bool ImplicitTimeout { get; private set; }

        /// <summary>
        /// Sets the System.Runtime.Serialization.SerializationInfo
        ///     with information about the exception.
        ///   info:
        ///     The System.Runtime.Serialization.SerializationInfo that holds the serialized
        ///     object data about the exception being thrown.
        ///   context:
        ///     The System.Runtime.Serialization.StreamingContext that contains contextual
        ///     information about the source or destination.
        ///   T:System.ArgumentNullException:
        ///     The info parameter is null.
        /// </summary>
        /// <param name="info">System.Runtime.Serialization.SerializationInfo The SerializationInfo that holds the serialized object data</param>
        /// <param name="context">System.Runtime.Serialization.StreamingContext The StreamingContext that contains contextual information about the source or destination.</param>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // SerializationInfo looks values up by key name, so the order of these calls relative
            // to the base call does not matter.
            info.AddValue("DeviceId", this.DeviceId, typeof(Guid));
            info.AddValue("ImplicitTimeout", this.ImplicitTimeout, typeof(bool));

            // MUST call through to the base class to let it save its own state
            base.GetObjectData(info, context);
        }
    }
}
