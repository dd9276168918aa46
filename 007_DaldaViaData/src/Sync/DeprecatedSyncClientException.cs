using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using Microsoft.Synchronization;
using DaldaVia.Common;

namespace DaldaVia.Data.Sync
{
    /// <summary>
    /// Exception thrown by the server when detecting a synchronization request from a client whose
    /// epoch can be considered outdated, meaning that this client needs to be replaced (reinstalled) because it can no longer be synchronized
	/// with the server, perhaps because the server knowledge has been forgotten and now includes forgotten knowledge of changes made by this client.
    /// </summary>
    [Serializable]
    public class DeprecatedSyncClientException : InvalidOperationException, ISerializable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeprecatedSyncClientException"/> class.
		/// </summary>
		/// <param name="deviceId">The ID of the device to which the exception applies.</param>
		/// <param name="implicitTimeout">A value indicating whether the device is deprecated implicitly, by the cutoff, or if it has been deprecated by a replacement.</param>
        public DeprecatedSyncClientException(Guid deviceId, bool implicitTimeout)
        {
            this.DeviceId = deviceId;
            this.ImplicitTimeout = implicitTimeout;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeprecatedSyncClientException"/> class.
        /// Constructor for de-serialization.
        /// </summary>
        /// <param name="info">The Serialization info.</param>
        /// <param name="context">The Serialization streaming context.</param>
        protected DeprecatedSyncClientException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Field names must match those written in GetObjectData.
            this.DeviceId = (Guid)info.GetValue("DeviceId", typeof(Guid));
            this.ImplicitTimeout = info.GetBoolean("ImplicitTimeout");
        }

        /// <summary>
        /// Gets the exception message.
        /// </summary>
        public override string Message
        {
            get
            {
                // The message is computed from the flag and device ID, ignoring any message passed
                // through the base class.
                if (this.ImplicitTimeout)
                {
                    return String.Format("The client can no longer be synchronized. The device has not been synchronized for an extended period of time. ({0})", this.DeviceId);                    
                }
                else
                {
                    return String.Format("The client can no longer be synchronized. The device has been replaced and is deprecated. ({0})", this.DeviceId);
                }
            }
        }

        /// <summary>
        /// Gets the device ID of the deprecated device.
        /// </summary>
        public Guid DeviceId { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the device is deprecated implicitly, by the cutoff, or if it has been deprecated by a replacement.
        /// </summary>
        public bool ImplicitTimeout { get; private set; }

        /// <summary>
        /// Implements the <see cref="ISerializable"/> interface and returns the data needed to serialize the DeprecatedSyncClientException object.
        /// </summary>
        /// <param name="info">The Serialization info.</param>
        /// <param name="context">The Serialization streaming context.</param>
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("DeviceId", this.DeviceId, typeof(Guid));
            info.AddValue("ImplicitTimeout", this.ImplicitTimeout, typeof(bool));
            // Base data is added after the custom values so the base exception state is serialized
            // as well.
            base.GetObjectData(info, context);
        }
    }
}
