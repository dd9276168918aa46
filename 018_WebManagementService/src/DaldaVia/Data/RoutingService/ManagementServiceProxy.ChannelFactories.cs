using System;
using System.Collections.Generic;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using WebManagementService;

namespace DaldaVia.Data.RoutingService
{
    /// <summary>
    /// Immutable username/password pair returned by ChangeCredentialsFunction to retry a failed
    /// login.
    /// </summary>
    public class Credentials
    {
        public Credentials(string username, string password)
        {
            Username = username;
            Password = password;
        }

        public string Username { get; private set; }
        public string Password { get; private set; }
    }

    //no creation or user management functions here, since these are only used by interal clients.
    public partial class ManagementServiceProxy : IManagementService, IUnsecuredManagementService, IRoutingService
    {
        private ManagementServiceProxy(string endpointName) { EndpointName = endpointName; }

        private ManagementServiceProxy(string userName, string password, string endpointName, string endpointAddress = null)
        {
            UserName = userName;
            Password = password;
            EndpointName = endpointName;
            EndpointAddress = endpointAddress;
        }

        public string EndpointName { get; private set; }

        /// <summary>
        /// Builds a proxy for a configured endpoint; a non-empty endpointAddress overrides the configured
        /// endpoint name when channel factories are built.
        /// </summary>
        public static ManagementServiceProxy Create(string userName, string password, string endpointName, string endpointAddress)
        {
            return new ManagementServiceProxy(userName, password, endpointName, endpointAddress);
        }

        /// <summary>
        /// A non-empty EndpointAddress wins over EndpointName and takes its binding from the
        /// configuration named "CustomBinding_IManagementService".
        /// </summary>
        private ChannelFactory<IManagementService> CreateChannelFactory()
        {
            if (!String.IsNullOrEmpty(EndpointAddress))
            {
                // startup assumption when using EndpointAddress is using connection to management service only
                // Explanation: when not using the management service this should have been specified in the config file
                // with the EndpointName-parameter.
                var binding = new System.ServiceModel.Channels.CustomBinding("CustomBinding_IManagementService");
                var address = new EndpointAddress(EndpointAddress);

                return new ChannelFactory<IManagementService>(binding, address);
            }
            return new ChannelFactory<IManagementService>(EndpointName);
        }

        /// <summary>
        /// Same endpoint choice as CreateChannelFactory, but with the WSHttpBinding configuration
        /// named "customBinding".
        /// </summary>
        private ChannelFactory<IUnsecuredManagementService> CreateUnsecuredChannelFactory()
        {
            if (!String.IsNullOrEmpty(EndpointAddress))
            {
                // startup assumption when using EndpointAddress is using connection to management service only
                // Explanation: when not using the management service this should have been specified in the config file
                // with the EndpointName-parameter.
                var binding = new System.ServiceModel.WSHttpBinding("customBinding");
                var address = new EndpointAddress(EndpointAddress);

                return new ChannelFactory<IUnsecuredManagementService>(binding, address);
            }
            return new ChannelFactory<IUnsecuredManagementService>(EndpointName);
        }
    }

    /// <summary>
    /// Result of GetStatus; Error is null exactly when IsAvailable is true.
    /// </summary>
    public class RoutingServiceStatus
    {
        public bool IsAvailable { get; set; }
        public Exception Error { get; set; }
    }
}
