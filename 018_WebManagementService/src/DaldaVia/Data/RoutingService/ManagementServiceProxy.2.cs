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
    public class ManagementServiceProxy : IManagementService, IUnsecuredManagementService, IRoutingService
    {
        private ManagementServiceProxy(string endpointName) { EndpointName = endpointName; }

        private ManagementServiceProxy(string userName, string password, string endpointName, string endpointAddress = null)
        {
            UserName = userName;
            Password = password;
            EndpointName = endpointName;
            EndpointAddress = endpointAddress;
        }

        /// <summary>
        /// Called when GetConnectionInformation fails with invalid credentials; returning null
        /// makes the original exception propagate instead of retrying.
        /// </summary>
        public Func<IRoutingService, Credentials> ChangeCredentialsFunction { get; set; }

        public string UserName { get; private set; }
        public string Password { get; private set; }
        public string EndpointName { get; private set; }
        public string EndpointAddress { get; private set; }

        /// <summary>
        /// Only public way to build a proxy; a non-empty endpointAddress overrides the configured
        /// endpoint name when channel factories are built.
        /// </summary>
        public static ManagementServiceProxy Create(string userName, string password, string endpointName, string endpointAddress)
        {
            return new ManagementServiceProxy(userName, password, endpointName, endpointAddress);
        }

        public ConnectionInformation GetConnectionInformation(string userName, string password)
        {
            return GetConnectionInformation(userName, password, true);
        }

        /// <summary>
        /// Authenticates with the given credentials, not the ones stored on the proxy; on an
        /// invalid-credentials fault it asks for new credentials once, when allowed.
        /// </summary>
        public ConnectionInformation GetConnectionInformation(string userName, string password, bool callChangePasswordFunction)
        {
            // A fresh factory per call, because the credentials differ between calls and are set
            // on the factory before the channel is created.
            var channelFactory = CreateChannelFactory();
            channelFactory.Credentials.UserName.UserName = userName;
            channelFactory.Credentials.UserName.Password = password;
            var client = channelFactory.CreateChannel();

            try
            {
                return client.GetConnectionInformationExtended(userName);
            }
            catch (Exception ex)
            {
                // The credential failure is recognised only by the inner exception's message
                // prefix, so a change in that server text disables the retry.
                if (ex.InnerException != null && ex.InnerException.Message.StartsWith("Invalid credentials for user") && callChangePasswordFunction)
                {
                    if (ChangeCredentialsFunction == null)
                        throw ex;

                    // Only one retry is made; a second credential failure from the new channel
                    // propagates to the caller.
                    var cred = ChangeCredentialsFunction(this);
                    if (cred == null)
                        throw ex;

                    // A separate factory is needed since credentials cannot be swapped on a
                    // channel that already exists.
                    var cf = CreateChannelFactory();
                    cf.Credentials.UserName.UserName = cred.Username;
                    cf.Credentials.UserName.Password = cred.Password;
                    client = cf.CreateChannel();

                    // Queries the user named in the new credentials, which may differ from the
                    // userName passed in.
                    return client.GetConnectionInformationExtended(cred.Username);
                }
                // Rethrowing with "throw ex" resets the exception's stack trace.
                throw ex;
            }
        }

        /// <summary>
        /// Probes reachability with a plain HTTP GET on the listen URI instead of a service call;
        /// any failure ends up in Error rather than being thrown.
        /// </summary>
        public RoutingServiceStatus GetStatus()
        {
            RoutingServiceStatus status = new RoutingServiceStatus();

            var channelFactory = CreateChannelFactory();
            var client = channelFactory.CreateChannel();

            HttpWebRequest httpWebRequest = WebRequest.Create(channelFactory.Endpoint.ListenUri.AbsoluteUri) as HttpWebRequest;
            try
            {
                // A non-success HTTP status normally makes GetResponse throw a WebException, so
                // that case lands in the catch block.
                HttpWebResponse webResponse = httpWebRequest.GetResponse() as HttpWebResponse;
                if (webResponse.StatusCode != HttpStatusCode.OK)
                {
                    status.IsAvailable = false;
                    status.Error = new Exception(string.Format("Could not connect to management service: Status {0}", webResponse.StatusCode.ToString()));
                }
                else
                {
                    status.IsAvailable = true;
                    status.Error = null;
                }
            }
            catch (Exception e)
            {
                status.IsAvailable = false;
                status.Error = e;
            }

            return status;
        }

        #region Implementation of IManagementService

        /// <summary>
        /// Uses the proxy's stored UserName and Password, unlike the overloads that take a
        /// password.
        /// </summary>
        public ConnectionInformation GetConnectionInformation(string userName)
        {
            var channelFactory = CreateChannelFactory();
            channelFactory.Credentials.UserName.UserName = UserName;
            channelFactory.Credentials.UserName.Password = Password;

            var client = channelFactory.CreateChannel();
            return client.GetConnectionInformation(userName);
        }

        public ConnectionInformation GetConnectionInformationExtended(string userName)
        {
            var channelFactory = CreateChannelFactory();
            channelFactory.Credentials.UserName.UserName = UserName;
            channelFactory.Credentials.UserName.Password = Password;

            var client = channelFactory.CreateChannel();
            return client.GetConnectionInformationExtended(userName);
        }

        /// <summary>
        /// Account management operations are deliberately unsupported on this client.
        /// </summary>
        public void RegisterForTenantCreation(string userName, string password, string firstName, string lastName, string company, bool admin)
        {
            throw new NotSupportedException();
        }

        public void CreateUserAndJoinTenant(string userName, string firstName, string lastName, string tenant, bool admin, bool disabled)
        {
            throw new NotSupportedException();
        }

        public IList<ConnectionInformation> GetUsers(string tenantName)
        {
            throw new NotSupportedException();
        }

        public void AlterUser(ConnectionInformation info)
        {
            throw new NotSupportedException();
        }

        public void DeleteUser(string username)
        {
            throw new NotSupportedException();
        }

        public VersionInformationOverview GetVersionInformation()
        {
            var channelFactory = CreateChannelFactory();
            channelFactory.Credentials.UserName.UserName = UserName;
            channelFactory.Credentials.UserName.Password = Password;

            var client = channelFactory.CreateChannel();

            return client.GetVersionInformation();
        }

        public string GetDownloadFilename(string version)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Goes through the unsecured contract, so no credentials are attached; the token
        /// authorises the change.
        /// </summary>
        public void ChangePassword(Guid passwordChangeToken, string newPassword)
        {
            var channelFactory = CreateUnsecuredChannelFactory();
            var client = channelFactory.CreateChannel();
            client.ChangePassword(passwordChangeToken, newPassword);
        }

        /// <summary>
        /// Also unauthenticated, because a user asking for a reset cannot log in.
        /// </summary>
        public void ResetPassword(string userName)
        {
            var channelFactory = CreateUnsecuredChannelFactory();
            var client = channelFactory.CreateChannel();
            client.ResetPassword(userName);
        }

        /// <summary>
        /// Authenticates as the proxy's stored user, which need not be the userName whose password
        /// changes.
        /// </summary>
        public void ChangePasswordAuthenticated(string userName, string oldPassword, string newPassword)
        {
            var channelFactory = CreateChannelFactory();
            channelFactory.Credentials.UserName.UserName = UserName;
            channelFactory.Credentials.UserName.Password = Password;

            var client = channelFactory.CreateChannel();
            client.ChangePasswordAuthenticated(userName, oldPassword, newPassword);
        }
        #endregion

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
                var cb = new System.ServiceModel.Channels.CustomBinding("CustomBinding_IManagementService");
                var ea = new EndpointAddress(EndpointAddress);

                return new ChannelFactory<IManagementService>(cb, ea);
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
                var cb = new System.ServiceModel.WSHttpBinding("customBinding");
                var ea = new EndpointAddress(EndpointAddress);

                return new ChannelFactory<IUnsecuredManagementService>(cb, ea);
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
