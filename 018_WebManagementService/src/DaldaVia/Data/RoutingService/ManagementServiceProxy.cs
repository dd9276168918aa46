/*
 * Wraps a hosted management web service behind its own contract interfaces. Each operation builds
 * a fresh WCF channel factory for the stored endpoint, adds credentials, opens a channel and makes
 * one synchronous call. Authenticated calls use the UserName and Password given to Create.
 * Password change by token and password reset go over an HTTPS-only binding without a login.
 * GetConnectionInformation retries once through ChangeCredentialsFunction when the server rejects
 * the login, and GetStatus probes the endpoint URL over plain HTTP.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using DaldaVia.Common;
using WebManagementService;

namespace DaldaVia.Data.RoutingService
{
    public partial class ManagementServiceProxy : IManagementService, IUnsecuredManagementService, IRoutingService
    {
        /// <summary>
        /// Private, so instances come only from Create, which checks the address first.
        /// </summary>
        private ManagementServiceProxy(string endpointAddress, string userName, string password)
        {
            UserName = userName;
            Password = password;
            EndpointAddress = endpointAddress;
        }

        /// <summary>
        /// Called with this proxy when a login is rejected; it returns replacement credentials, or
        /// null to give up.
        /// </summary>
        public Func<IRoutingService, Credentials> ChangeCredentialsFunction { get; set; }

        public string UserName { get; private set; }

        public string Password { get; private set; }

        public string EndpointAddress { get; private set; }

        /// <summary>
        /// Erzeugt eine Instanz des Kommunikationsobjekts
        /// </summary>
        /// <param name="endpointAddress">Adresse des Dienstes</param>
        /// <param name="userName">Anmeldename des Benutzers</param>
        /// <param name="password">Anmeldekennwort des Benutzers</param>
        /// <returns>Das Stellvertreterobjekt</returns>
        public static ManagementServiceProxy Create(string endpointAddress, string userName = null,
            string password = null)
        {
            Uri uri;
            if (string.IsNullOrWhiteSpace(endpointAddress) || !Uri.TryCreate(endpointAddress, UriKind.Absolute, out uri))
                throw new ArgumentException("Empty or invalid endpoint address.", nameof(endpointAddress));

            return new ManagementServiceProxy(endpointAddress, userName, password);
        }

        /// <summary>
        /// Gets the connection information for a user
        /// </summary>
        /// <param name="userName">User Name</param>
        /// <param name="password">Password</param>
        /// <returns>Connection information</returns>
        public ConnectionInformation GetConnectionInformation(string userName, string password)
        {
            // Retrying with new credentials is on by default.
            return GetConnectionInformation(userName, password, true);
        }

        public ConnectionInformation GetConnectionInformation(string userName, string password,
            bool callChangePasswordFunction)
        {
            // The given credentials serve both as the login and as the user whose details are
            // requested.
            var factory = CreateChannelFactory();
            factory.Credentials.UserName.UserName = userName;
            factory.Credentials.UserName.Password = password;
            var client = factory.CreateChannel();

            try
            {
                return client.GetConnectionInformationExtended(userName);
            }
            catch (Exception ex)
            {
                // A login counts as rejected only if the inner exception is a WebException
                // carrying an HTTP 401 response, or its message starts with "Invalid credentials
                // for user". Any other failure, or callChangePasswordFunction being false,
                // rethrows the original exception.
                if ((ex.InnerException != null && (((ex.InnerException as WebException)?.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.Unauthorized
                     || ex.InnerException.Message.StartsWith("Invalid credentials for user")))
                    && callChangePasswordFunction)
                {
                    // Credentials were rejected, call callback and retry with the new credentials
                    if (ChangeCredentialsFunction == null) throw;

                    var credentials = ChangeCredentialsFunction(this);

                    // Null from the callback means the user cancelled, so the original failure is
                    // rethrown.
                    if (credentials == null) throw;

                    // The new credentials apply only to this retry; UserName and Password keep
                    // their stored values. There is a single retry, so a second rejection
                    // propagates to the caller.
                    var factoryWithNewCredentials = CreateChannelFactory();
                    factoryWithNewCredentials.Credentials.UserName.UserName = credentials.Username;
                    factoryWithNewCredentials.Credentials.UserName.Password = credentials.Password;
                    client = factoryWithNewCredentials.CreateChannel();
                    return client.GetConnectionInformationExtended(credentials.Username);
                }
                else
                {
                    throw;
                }
            }
        }

        public RoutingServiceStatus GetStatus()
        {
            var status = new RoutingServiceStatus();

            var factory = CreateChannelFactory();
            factory.CreateChannel();

            // Availability comes from a plain HTTP GET on the endpoint URI, not from a service
            // operation.
            var webRequest = WebRequest.Create(factory.Endpoint.Address.Uri.AbsoluteUri) as HttpWebRequest;
            try
            {
                // On .NET Framework, GetResponse throws WebException for error statuses, so those
                // failures arrive in the catch block and not in the status check below.
                var response = webRequest.GetResponse() as HttpWebResponse;
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    status.IsAvailable = false;
                    status.Error = new Exception($"Could not connect to management service: Status {response.StatusCode.ToString()}");
                }
                else
                {
                    status.IsAvailable = true;
                    status.Error = null;
                }
                // Closing the response frees its connection for the next request.
                response.Close();
            }
            catch (Exception error)
            {
                status.IsAvailable = false;
                status.Error = error;
            }

            return status;
        }

        /// <summary>
        /// Logs in with the stored credentials but asks for the details of the userName argument,
        /// which may be a different user; unlike the overload above, it never retries.
        /// </summary>
        public ConnectionInformation GetConnectionInformation(string userName)
        {
            var factory = CreateChannelFactory();
            factory.Credentials.UserName.UserName = UserName;
            factory.Credentials.UserName.Password = Password;
            var client = factory.CreateChannel();
            return client.GetConnectionInformation(userName);
        }

        public ConnectionInformation GetConnectionInformationExtended(string userName)
        {
            var factory = CreateChannelFactory();
            factory.Credentials.UserName.UserName = UserName;
            factory.Credentials.UserName.Password = Password;
            var client = factory.CreateChannel();
            return client.GetConnectionInformationExtended(userName);
        }

        public void RegisterForTenantCreation(string userName, string password, string firstName, string lastName,
            string company, bool admin)
        {
            throw new NotSupportedException();
        }

        public void CreateUserAndJoinTenant(string userName, string firstName, string lastName, string tenant,
            bool admin, bool disabled)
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
            var factory = CreateChannelFactory();
            factory.Credentials.UserName.UserName = UserName;
            factory.Credentials.UserName.Password = Password;
            var client = factory.CreateChannel();
            return client.GetVersionInformation();
        }

        public string GetDownloadFilename(string version)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Uses the unsecured contract: the change token, not a login, authorises the change.
        /// </summary>
        public void ChangePassword(Guid passwordChangeToken, string newPassword)
        {
            var factory = CreateUnsecuredChannelFactory();
            var client = factory.CreateChannel();

            client.ChangePassword(passwordChangeToken, newPassword);
        }

        /// <summary>
        /// Needs no login, since the caller has none when resetting.
        /// </summary>
        public void ResetPassword(string userName)
        {
            var factory = CreateUnsecuredChannelFactory();
            var client = factory.CreateChannel();

            client.ResetPassword(userName);
        }

        /// <summary>
        /// The stored credentials log the proxy in, while userName and oldPassword pick and verify
        /// the account being changed.
        /// </summary>
        public void ChangePasswordAuthenticated(string userName, string oldPassword, string newPassword)
        {
            var factory = CreateChannelFactory();
            factory.Credentials.UserName.UserName = UserName;
            factory.Credentials.UserName.Password = Password;
            var client = factory.CreateChannel();

            client.ChangePasswordAuthenticated(userName, oldPassword, newPassword);
        }

        public Task<ConnectionInformation> GetConnectionInformationExtendedAsync(string userName)
        {
            var factory = CreateChannelFactory();
            factory.Credentials.UserName.UserName = UserName;
            factory.Credentials.UserName.Password = Password;
            var client = factory.CreateChannel();
            // The call runs synchronously; the Task is already finished when it is returned.
            return Task.FromResult(client.GetConnectionInformationExtended(userName));
        }
    }
}
