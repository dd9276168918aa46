/*
 * Declares the authenticated WCF service contract that the proxy opens channels on. Clients must
 * log in with a user name and password before calling it. It covers connection lookups, version
 * and download queries, and password changes. Members marked Obsolete still stay part of the
 * contract.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace WebManagementService
{
    [ServiceContract]
    public interface IManagementService
    {
        [OperationContract]
        ConnectionInformation GetConnectionInformation(string userName);

        /// <summary>
        /// Called by every GetConnectionInformation overload that takes a password, and by the
        /// async variant.
        /// </summary>
        [OperationContract]
        ConnectionInformation GetConnectionInformationExtended(string userName);

        [OperationContract]
        [System.Obsolete]
        void RegisterForTenantCreation(string userName, string password, string firstName, string lastName, string company, bool admin);

        [OperationContract]
        [System.Obsolete]
        void CreateUserAndJoinTenant(string userName, string firstName, string lastName, string tenant, bool admin, bool disabled);

        [OperationContract]
        [System.Obsolete]
        IList<ConnectionInformation> GetUsers(string tenantName);

        [OperationContract]
        [System.Obsolete]
        void AlterUser(ConnectionInformation info);

        [OperationContract]
        [System.Obsolete]
        void DeleteUser(string username);

        [OperationContract]
        VersionInformationOverview GetVersionInformation();

        [OperationContract]
        string GetDownloadFilename(string version);

        /// <summary>
        /// Takes the old password in addition to the channel's login.
        /// </summary>
        [OperationContract]
        void ChangePasswordAuthenticated(string userName, string oldPassword, string newPassword);
    }
}
