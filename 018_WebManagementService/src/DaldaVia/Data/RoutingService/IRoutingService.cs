/*
 * Declares what a routing client offers: a status check, connection lookup from credentials,
 * version information, and a replaceable credential-change callback.
 */
using System;

namespace DaldaVia.Data.RoutingService
{
    public interface IRoutingService
    {
        RoutingServiceStatus GetStatus();
        WebManagementService.ConnectionInformation GetConnectionInformation(string userName, string password);
        WebManagementService.ConnectionInformation GetConnectionInformation(string userName, string password, bool callChangePasswordFunction);
        WebManagementService.VersionInformationOverview GetVersionInformation();

        /// <summary>
        /// Settable callback that receives this service and returns new Credentials, so callers can
        /// plug in how replacement credentials are obtained.
        /// </summary>
        Func<IRoutingService, Credentials> ChangeCredentialsFunction { get; set; }
    }
}
