namespace DaldaVia.UI.Common.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DaldaVia.UI.Common.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The configuration could not be loaded.
        /// </summary>
        public static string ConfigurationCouldNotBeLoadedTitle {
            get {
                return ResourceManager.GetString("ConfigurationCouldNotBeLoadedTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The server runs a newer version. Please update this client.
        /// </summary>
        public static string DaldaviaApplication_ServerVersionNewerUpdateClientText {
            get {
                return ResourceManager.GetString("DaldaviaApplication_ServerVersionNewerUpdateClientText", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Close
        /// </summary>
        public static string DocumentView_Close {
            get {
                return ResourceManager.GetString("DocumentView_Close", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to This document is still busy. Do you want to close it anyway?
        /// </summary>
        public static string DocumentView_CurrentlyBusyDescription {
            get {
                return ResourceManager.GetString("DocumentView_CurrentlyBusyDescription", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Document busy
        /// </summary>
        public static string DocumentView_CurrentlyBusyTitle {
            get {
                return ResourceManager.GetString("DocumentView_CurrentlyBusyTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Do not close
        /// </summary>
        public static string DocumentView_DoNotClose {
            get {
                return ResourceManager.GetString("DocumentView_DoNotClose", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Do not save
        /// </summary>
        public static string DocumentView_DoNotSave {
            get {
                return ResourceManager.GetString("DocumentView_DoNotSave", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save
        /// </summary>
        public static string DocumentView_Save {
            get {
                return ResourceManager.GetString("DocumentView_Save", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to This document has unsaved changes. Do you want to save them?
        /// </summary>
        public static string DocumentView_SaveChangesDescription {
            get {
                return ResourceManager.GetString("DocumentView_SaveChangesDescription", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save changes
        /// </summary>
        public static string DocumentView_SaveChangesTitle {
            get {
                return ResourceManager.GetString("DocumentView_SaveChangesTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Only one global settings record may exist.
        /// </summary>
        public static string GlobalSettings_OnlyOneRecord {
            get {
                return ResourceManager.GetString("GlobalSettings_OnlyOneRecord", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Outdated .NET Framework
        /// </summary>
        public static string OutdatedRuntime_Header {
            get {
                return ResourceManager.GetString("OutdatedRuntime_Header", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The installed .NET Framework ({0}) is too old. Please install the current .NET Framework.
        /// </summary>
        public static string OutdatedRuntime_Message {
            get {
                return ResourceManager.GetString("OutdatedRuntime_Message", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cancel
        /// </summary>
        public static string ProgressDialog_Cancel {
            get {
                return ResourceManager.GetString("ProgressDialog_Cancel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reset configuration
        /// </summary>
        public static string ResetConfiguration_Header {
            get {
                return ResourceManager.GetString("ResetConfiguration_Header", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The configuration and the local database will be reset. Do you want to continue?
        /// </summary>
        public static string ResetConfiguration_Message {
            get {
                return ResourceManager.GetString("ResetConfiguration_Message", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to This client version can no longer synchronize.
        /// </summary>
        public static string StatusMessage_DeprecatedSyncClient {
            get {
                return ResourceManager.GetString("StatusMessage_DeprecatedSyncClient", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Please install the latest version to continue synchronizing.
        /// </summary>
        public static string StatusMessage_DeprecatedSyncClient_Details {
            get {
                return ResourceManager.GetString("StatusMessage_DeprecatedSyncClient_Details", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Initializing synchronization...
        /// </summary>
        public static string StatusMessage_InitializeSync {
            get {
                return ResourceManager.GetString("StatusMessage_InitializeSync", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Last synchronization: {0}
        /// </summary>
        public static string StatusMessage_LastSyncDate {
            get {
                return ResourceManager.GetString("StatusMessage_LastSyncDate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The management service is not available.
        /// </summary>
        public static string StatusMessage_ManagementServiceNotAvailable {
            get {
                return ResourceManager.GetString("StatusMessage_ManagementServiceNotAvailable", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Synchronization failed repeatedly.
        /// </summary>
        public static string StatusMessage_RepeatedSyncFailure {
            get {
                return ResourceManager.GetString("StatusMessage_RepeatedSyncFailure", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Synchronization failed {0} times in a row. The last successful synchronization was at {1}. If this persists, please contact {2}.
        /// </summary>
        public static string StatusMessage_RepeatedSyncFailure_Details {
            get {
                return ResourceManager.GetString("StatusMessage_RepeatedSyncFailure_Details", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Communication with the service failed.
        /// </summary>
        public static string StatusMessage_ServiceCommunicationError {
            get {
                return ResourceManager.GetString("StatusMessage_ServiceCommunicationError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The account of your company is locked.
        /// </summary>
        public static string StatusMessage_ServiceCommunicationError_TenantLocked {
            get {
                return ResourceManager.GetString("StatusMessage_ServiceCommunicationError_TenantLocked", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Synchronization is not possible while the account of your company is locked. Please contact your administrator.
        /// </summary>
        public static string StatusMessage_ServiceCommunicationError_TenantLocked_Details {
            get {
                return ResourceManager.GetString("StatusMessage_ServiceCommunicationError_TenantLocked_Details", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Your user account is locked.
        /// </summary>
        public static string StatusMessage_ServiceCommunicationError_UserLocked {
            get {
                return ResourceManager.GetString("StatusMessage_ServiceCommunicationError_UserLocked", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Synchronization is not possible while your user account is locked. Please contact your administrator.
        /// </summary>
        public static string StatusMessage_ServiceCommunicationError_UserLocked_Details {
            get {
                return ResourceManager.GetString("StatusMessage_ServiceCommunicationError_UserLocked_Details", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The database server is not available.
        /// </summary>
        public static string StatusMessage_SqlServerUnavailable {
            get {
                return ResourceManager.GetString("StatusMessage_SqlServerUnavailable", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Synchronization failed at {0}.
        /// </summary>
        public static string StatusMessage_SyncFailed {
            get {
                return ResourceManager.GetString("StatusMessage_SyncFailed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Synchronization finished at {0}.
        /// </summary>
        public static string StatusMessage_SyncSuccessfullyFinished {
            get {
                return ResourceManager.GetString("StatusMessage_SyncSuccessfullyFinished", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Your data is synchronized automatically every {0} minutes.
        /// </summary>
        public static string SyncProgress_HeaderDescription {
            get {
                return ResourceManager.GetString("SyncProgress_HeaderDescription", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cleaning up local files
        /// </summary>
        public static string Sync_BlobCleanupClient {
            get {
                return ResourceManager.GetString("Sync_BlobCleanupClient", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cleaning up server files
        /// </summary>
        public static string Sync_BlobCleanupServer {
            get {
                return ResourceManager.GetString("Sync_BlobCleanupServer", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to files
        /// </summary>
        public static string Sync_Blobs {
            get {
                return ResourceManager.GetString("Sync_Blobs", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Removing unreferenced local files
        /// </summary>
        public static string Sync_DeadCleanupClient {
            get {
                return ResourceManager.GetString("Sync_DeadCleanupClient", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Removing unreferenced server files
        /// </summary>
        public static string Sync_DeadCleanupServer {
            get {
                return ResourceManager.GetString("Sync_DeadCleanupServer", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to deleted
        /// </summary>
        public static string Sync_DeletedItems {
            get {
                return ResourceManager.GetString("Sync_DeletedItems", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to deletions
        /// </summary>
        public static string Sync_Deletions {
            get {
                return ResourceManager.GetString("Sync_Deletions", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Download
        /// </summary>
        public static string Sync_Download {
            get {
                return ResourceManager.GetString("Sync_Download", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Downloading
        /// </summary>
        public static string Sync_DownloadOperation {
            get {
                return ResourceManager.GetString("Sync_DownloadOperation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to data model
        /// </summary>
        public static string Sync_Model {
            get {
                return ResourceManager.GetString("Sync_Model", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to changes
        /// </summary>
        public static string Sync_Updates {
            get {
                return ResourceManager.GetString("Sync_Updates", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Upload
        /// </summary>
        public static string Sync_Upload {
            get {
                return ResourceManager.GetString("Sync_Upload", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Uploading
        /// </summary>
        public static string Sync_UploadOperation {
            get {
                return ResourceManager.GetString("Sync_UploadOperation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Installing the update...
        /// </summary>
        public static string UpdateProgress_ApplyReleases {
            get {
                return ResourceManager.GetString("UpdateProgress_ApplyReleases", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Checking for updates...
        /// </summary>
        public static string UpdateProgress_CheckForUpdate {
            get {
                return ResourceManager.GetString("UpdateProgress_CheckForUpdate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Downloading the update...
        /// </summary>
        public static string UpdateProgress_DownloadReleases {
            get {
                return ResourceManager.GetString("UpdateProgress_DownloadReleases", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Week {0}
        /// </summary>
        public static string WeekNumberFormatString {
            get {
                return ResourceManager.GetString("WeekNumberFormatString", resourceCulture);
            }
        }
    }
}
