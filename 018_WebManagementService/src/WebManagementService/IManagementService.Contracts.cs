/*
 * Defines the WCF service contract for management calls and the data contracts its operations
 * return. Clients call operations on IManagementService, and ConnectionInformation and
 * VersionInformationOverview travel back as serialized payloads. The DataContractSerializer writes
 * only members marked DataMember, so any property without that attribute is left out of the
 * message and holds its default value on the receiving side.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Runtime.Serialization;

namespace WebManagementService
{
    [ServiceContract]
    public interface IManagementService
    {
        [OperationContract()]
        ConnectionInformation GetConnectionInformation(string userName);
        [OperationContract()]
        ConnectionInformation GetConnectionInformationExtended(string userName);
        /// <summary>
        /// Obsolete operations keep their OperationContract attribute, so they stay part of the
        /// published contract and clients bound to them still find them; dropping the attribute
        /// would remove them from the service description.
        /// </summary>
        [OperationContract]
        [Obsolete]
        void RegisterForTenantCreation(string userName, string password, string firstName, string lastName, string company, bool admin);
        [OperationContract()]
        [Obsolete]
        void CreateUserAndJoinTenant(string userName, string firstName, string lastName, string tenant, bool admin, bool disabled);
        [OperationContract()]
        [Obsolete]
        IList<ConnectionInformation> GetUsers(string tenantName);
        [OperationContract()]
        [Obsolete]
        void AlterUser(ConnectionInformation info);
        [OperationContract()]
        [Obsolete]
        void DeleteUser(string username);
        [OperationContract]
        VersionInformationOverview GetVersionInformation();
        [OperationContract]
        string GetDownloadFilename(string version);
        /// <summary>
        /// Requires the old password alongside the new one, unlike the token-based ChangePassword
        /// in the unsecured contract.
        /// </summary>
        [OperationContract]
        void ChangePasswordAuthenticated(string userName, string oldPassword, string newPassword);
    }

    /// <summary>
    /// Each property wraps a private backing field, and because DataMember sits on the properties,
    /// the property names are the member names that appear in the serialized message.
    /// </summary>
    [DataContract]
    public class ConnectionInformation
    {
        private Guid id;
        private Guid userAccountId;
        private string username;
        private string tenant;
        private string connectionString;
        private string blobStorageAccountName;
        private string blobStorageAccountKey;
        private string company;
        private string firstname;
        private string lastname;
        private bool tenantAdmin;
        private bool disabled;
        private string sharedAccessKey;
        private string dataModelLanguage;
        private string clientDeliveryUrl;
        private string dataDeliveryUrl;

        /// <summary>
        /// Marked obsolete but still a DataMember, so it remains part of the serialized shape;
        /// removing the attribute would change what existing clients receive.
        /// </summary>
        [DataMember]
        [Obsolete("This property is no longer used. A user/tenant now contains IsLocked which (if true) will prevent getting a ConnectionInformation.")]
        public bool IsDisabled { get { return disabled; } set { disabled = value; } }
        [DataMember]
        public bool IsTenantAdmin { get { return tenantAdmin; } set { tenantAdmin = value; } }
        [DataMember]
        public string BlobStorageAccountKey { get { return blobStorageAccountKey; } set { blobStorageAccountKey = value; } }
        [DataMember]
        public string BlobStorageAccountName { get { return blobStorageAccountName; } set { blobStorageAccountName = value; } }
        [DataMember]
        public string SharedAccessKey { get { return sharedAccessKey; } set { sharedAccessKey = value; } }
        [DataMember]
        public string ConnectionString { get { return connectionString; } set { connectionString = value; } }
        [DataMember]
        public string Tenant { get { return tenant; } set { tenant = value; } }
        [DataMember]
        public string Username { get { return username; } set { username = value; } }
        [DataMember]
        public Guid Id { get { return id; } set { id = value; } }
        [DataMember]
        public Guid UserAccountId { get { return userAccountId; } set { userAccountId = value; } }
        [DataMember]
        public string Company { get { return company; } set { company = value; } }
        [DataMember]
        public string Lastname { get { return lastname; } set { lastname = value; } }
        [DataMember]
        public string Firstname { get { return firstname; } set { firstname = value; } }
        [DataMember]
        public string DataModelLanguage { get { return dataModelLanguage; } set { dataModelLanguage = value; } }
        /// <summary>
        /// ClientDeliveryUrl and DataDeliveryUrl have no DataMember, so they are not serialized: a
        /// value set on the service side arrives as null at the client.
        /// </summary>
        public string ClientDeliveryUrl { get { return clientDeliveryUrl; } set { clientDeliveryUrl = value; } }
        public string DataDeliveryUrl { get { return dataDeliveryUrl; } set { dataDeliveryUrl = value; } }

    }

    /// <summary>
    /// Describes one build. Only Version, BuildDate, SilverlightDeploymentUrl and DownloadFileName
    /// cross the wire.
    /// </summary>
    [DataContract]
    public class VersionInformation
    {
        [DataMember]
        public string Version { get; set; }

        [DataMember]
        public DateTime BuildDate { get; set; }

        [DataMember]
        public string SilverlightDeploymentUrl { get; set; }

        [DataMember]
        public string DownloadFileName { get; set; }

        /// <summary>
        /// The two recommendation flags are not DataMembers, so a deserialized instance always
        /// starts with them false and any value has to be set locally after receipt.
        /// </summary>
        public bool IsRecommended { get; set; }
        public bool IsRecommendedSilverlightDeployment { get; set; }
    }

    /// <summary>
    /// Groups the newest user-installable and admin-installable builds, the remaining compatible
    /// builds, and a download token into one reply, so a single GetVersionInformation call returns
    /// all of them.
    /// </summary>
    [DataContract]
    public class VersionInformationOverview
    {
        [DataMember]
        public VersionInformation LatestUserInstallableVersion { get; set; }

        [DataMember]
        public VersionInformation LatestAdminInstallableVersion { get; set; }

        [DataMember]
        public IEnumerable<VersionInformation> OtherCompatibleVersions { get; set; }

        [DataMember]
        public Guid DownloadToken { get; set; }
    }
}
