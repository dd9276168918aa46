namespace DaldaVia.UI.Properties {
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Nachschlagen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // -Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um einen Member hinzuzufügen oder zu entfernen, bearbeiten Sie die .ResX-Datei und führen Sie dann ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public partial class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DaldaVia.UI.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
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
        ///   Sucht eine lokalisierte Zeichenfolge, die Set up your personal daldavia in a few simple steps to get
        ///the most out of your daldavia! ähnelt.
        /// </summary>
        public static string AccountConfigruationWelcomeControl_Description {
            get {
                return ResourceManager.GetString("AccountConfigruationWelcomeControl_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Welcome ähnelt.
        /// </summary>
        public static string AccountConfigruationWelcomeControl_Headline {
            get {
                return ResourceManager.GetString("AccountConfigruationWelcomeControl_Headline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Basic information required to access the daldavia account. ähnelt.
        /// </summary>
        public static string AccountConfigruationWelcomeControl_PageDescription {
            get {
                return ResourceManager.GetString("AccountConfigruationWelcomeControl_PageDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Setup ähnelt.
        /// </summary>
        public static string AccountConfigruationWelcomeControl_PageTitle {
            get {
                return ResourceManager.GetString("AccountConfigruationWelcomeControl_PageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Setup ähnelt.
        /// </summary>
        public static string AccountConfigruationWizardDefinition_WindowTitle {
            get {
                return ResourceManager.GetString("AccountConfigruationWizardDefinition_WindowTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The daldavia application will be closed. ähnelt.
        /// </summary>
        public static string AccountConfiguration_ClosingText {
            get {
                return ResourceManager.GetString("AccountConfiguration_ClosingText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Closing configuration wizard ähnelt.
        /// </summary>
        public static string AccountConfiguration_ClosingTitle {
            get {
                return ResourceManager.GetString("AccountConfiguration_ClosingTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die An unexpected error occured whilst configuring the account:
        ///
        ///{0}. ähnelt.
        /// </summary>
        public static string AccountConfiguration_UnexpectedError {
            get {
                return ResourceManager.GetString("AccountConfiguration_UnexpectedError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die You are about to create a new device.
        ///
        ///Please confirm in order to continue. ähnelt.
        /// </summary>
        public static string AccountConfigurationDeviceControl_ChooseDeviceConfirm {
            get {
                return ResourceManager.GetString("AccountConfigurationDeviceControl_ChooseDeviceConfirm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Confirmation... ähnelt.
        /// </summary>
        public static string AccountConfigurationDeviceControl_ChooseDeviceConfirmTitle {
            get {
                return ResourceManager.GetString("AccountConfigurationDeviceControl_ChooseDeviceConfirmTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The selected device could not be stored.
        ///
        ///Check field &apos;DEV_Missing&apos; (device missing) and try again. ähnelt.
        /// </summary>
        public static string AccountConfigurationDeviceControl_ChooseDeviceError {
            get {
                return ResourceManager.GetString("AccountConfigurationDeviceControl_ChooseDeviceError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die To let the server assign time records to the correct device in daldavia, client devices (PC, smart phone or tablet) have to be be registered with the server. The signal center application, which is installed on the client device, will also need to access data on the client device. Choose an existing device or create a new one by entering a dev [Rest der Zeichenfolge wurde abgeschnitten]&quot;; ähnelt.
        /// </summary>
        public static string AccountConfigurationDeviceControl_DescriptiveText {
            get {
                return ResourceManager.GetString("AccountConfigurationDeviceControl_DescriptiveText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die A device with the name &apos;{0}&apos; already exists.
        ///Choose a different name or select it from the list above.
        ///
        ///&apos;{0}&apos; will be selected instead now. ähnelt.
        /// </summary>
        public static string AccountConfigurationDeviceControl_DeviceAlreadyExists {
            get {
                return ResourceManager.GetString("AccountConfigurationDeviceControl_DeviceAlreadyExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Enter device name ähnelt.
        /// </summary>
        public static string AccountConfigurationDeviceControl_EnterNameOrChooseExisting {
            get {
                return ResourceManager.GetString("AccountConfigurationDeviceControl_EnterNameOrChooseExisting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Existing Device: ähnelt.
        /// </summary>
        public static string AccountConfigurationDeviceControl_ExistingDevice {
            get {
                return ResourceManager.GetString("AccountConfigurationDeviceControl_ExistingDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die New Device: ähnelt.
        /// </summary>
        public static string AccountConfigurationDeviceControl_NewDevice {
            get {
                return ResourceManager.GetString("AccountConfigurationDeviceControl_NewDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Registration ähnelt.
        /// </summary>
        public static string AccountConfigurationDeviceControl_PageDescription {
            get {
                return ResourceManager.GetString("AccountConfigurationDeviceControl_PageDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Device ähnelt.
        /// </summary>
        public static string AccountConfigurationDeviceControl_PageTitle {
            get {
                return ResourceManager.GetString("AccountConfigurationDeviceControl_PageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Encryption Key ähnelt.
        /// </summary>
        public static string AccountConfigurationEncryptionKey_EncryptionKey {
            get {
                return ResourceManager.GetString("AccountConfigurationEncryptionKey_EncryptionKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Please enter the encryption key in order to encrypt the daldavia client database. ähnelt.
        /// </summary>
        public static string AccountConfigurationEncryptionKey_PageDescription {
            get {
                return ResourceManager.GetString("AccountConfigurationEncryptionKey_PageDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Encryption Key ähnelt.
        /// </summary>
        public static string AccountConfigurationEncryptionKey_PageTitle {
            get {
                return ResourceManager.GetString("AccountConfigurationEncryptionKey_PageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Do you want to update the file location on server? ähnelt.
        /// </summary>
        public static string AccountConfigurationFileLocation_UpdateServerDatabaseQuestion {
            get {
                return ResourceManager.GetString("AccountConfigurationFileLocation_UpdateServerDatabaseQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Server broadcast. ähnelt.
        /// </summary>
        public static string AccountConfigurationFileLocation_UpdateServerDatabaseQuestionTitle {
            get {
                return ResourceManager.GetString("AccountConfigurationFileLocation_UpdateServerDatabaseQuestionTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Browse... ähnelt.
        /// </summary>
        public static string AccountConfigurationFileLocationControl_Browse {
            get {
                return ResourceManager.GetString("AccountConfigurationFileLocationControl_Browse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die A database file with the specified file name already exists. Please specify a different file name. ähnelt.
        /// </summary>
        public static string AccountConfigurationFileLocationControl_DataBaseFileAlreadyExists {
            get {
                return ResourceManager.GetString("AccountConfigurationFileLocationControl_DataBaseFileAlreadyExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The entered path is invalid. Please correct the entered path and try again. ähnelt.
        /// </summary>
        public static string AccountConfigurationFileLocationControl_DataBaseFileInvalidPath {
            get {
                return ResourceManager.GetString("AccountConfigurationFileLocationControl_DataBaseFileInvalidPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Where should daldavia store its database files? All records the system stores, like contacts, appointments, time records, bookings and invoices, are stored in a local database. The file needs to be accessible by the signal center application as well, so make sure to choose a path, which is not depen [Rest der Zeichenfolge wurde abgeschnitten]&quot;; ähnelt.
        /// </summary>
        public static string AccountConfigurationFileLocationControl_DescriptiveText {
            get {
                return ResourceManager.GetString("AccountConfigurationFileLocationControl_DescriptiveText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Compact Database (*.sdf)|*.sdf ähnelt.
        /// </summary>
        public static string AccountConfigurationFileLocationControl_Filter {
            get {
                return ResourceManager.GetString("AccountConfigurationFileLocationControl_Filter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Full file name of the database to be activated ähnelt.
        /// </summary>
        public static string AccountConfigurationFileLocationControl_FullFileName {
            get {
                return ResourceManager.GetString("AccountConfigurationFileLocationControl_FullFileName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Choose the location daldavia can access directly! Neither a network drive, a USB drive or a cloud folder are not valid locations! ähnelt.
        /// </summary>
        public static string AccountConfigurationFileLocationControl_InvalidFolder {
            get {
                return ResourceManager.GetString("AccountConfigurationFileLocationControl_InvalidFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die No connection to the server. First connect to the server, then you will be able to change the file name to account. ähnelt.
        /// </summary>
        public static string AccountConfigurationFileLocationControl_NoConnection {
            get {
                return ResourceManager.GetString("AccountConfigurationFileLocationControl_NoConnection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Location ähnelt.
        /// </summary>
        public static string AccountConfigurationFileLocationControl_PageDescription {
            get {
                return ResourceManager.GetString("AccountConfigurationFileLocationControl_PageDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Database ähnelt.
        /// </summary>
        public static string AccountConfigurationFileLocationControl_PageTitle {
            get {
                return ResourceManager.GetString("AccountConfigurationFileLocationControl_PageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die An existing SignalData encryption key for the selected device already exists. This is an error and if this key is now set, documentation on signal data will have to be deleted manually! ähnelt.
        /// </summary>
        public static string AccountConfigurationSignalData_ConcurrentConfigurationNotAllowed {
            get {
                return ResourceManager.GetString("AccountConfigurationSignalData_ConcurrentConfigurationNotAllowed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die You are about to change the master encryption password. All outdated encrypted data on the server and clients will be deleted in the course. Must be executed periodically to assure enhanced data protection. ähnelt.
        /// </summary>
        public static string AccountConfigurationSignalData_DescriptiveText {
            get {
                return ResourceManager.GetString("AccountConfigurationSignalData_DescriptiveText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The password and its confirmation do not match. Please enter the same password twice. ähnelt.
        /// </summary>
        public static string AccountConfigurationSignalData_DifferentPasswords {
            get {
                return ResourceManager.GetString("AccountConfigurationSignalData_DifferentPasswords", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Please enter password. ähnelt.
        /// </summary>
        public static string AccountConfigurationSignalData_EnterPassword {
            get {
                return ResourceManager.GetString("AccountConfigurationSignalData_EnterPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The old password entered is not valid. ähnelt.
        /// </summary>
        public static string AccountConfigurationSignalData_IncorrectPassword {
            get {
                return ResourceManager.GetString("AccountConfigurationSignalData_IncorrectPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die An encryption key for signal data on the client already exists. You can either change it or leave it as it is and skip this step by clicking &apos;Next&apos;. ähnelt.
        /// </summary>
        public static string AccountConfigurationSignalData_KeyAlreadyExists {
            get {
                return ResourceManager.GetString("AccountConfigurationSignalData_KeyAlreadyExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die SignalData Password ähnelt.
        /// </summary>
        public static string AccountConfigurationSignalData_PageDescription {
            get {
                return ResourceManager.GetString("AccountConfigurationSignalData_PageDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Data ähnelt.
        /// </summary>
        public static string AccountConfigurationSignalData_PageTitle {
            get {
                return ResourceManager.GetString("AccountConfigurationSignalData_PageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Repeat Password: ähnelt.
        /// </summary>
        public static string AccountConfigurationSignalData_RepeatPassword {
            get {
                return ResourceManager.GetString("AccountConfigurationSignalData_RepeatPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Password-repetition: ähnelt.
        /// </summary>
        public static string AccountConfigurationSignalData_RepeatSignalDataPassword {
            get {
                return ResourceManager.GetString("AccountConfigurationSignalData_RepeatSignalDataPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Reset Password ähnelt.
        /// </summary>
        public static string AccountConfigurationSignalData_ResetPassword {
            get {
                return ResourceManager.GetString("AccountConfigurationSignalData_ResetPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die New SignalData Password: ähnelt.
        /// </summary>
        public static string AccountConfigurationSignalData_SignalDataPassword {
            get {
                return ResourceManager.GetString("AccountConfigurationSignalData_SignalDataPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Synchronizing data ähnelt.
        /// </summary>
        public static string AccountConfigurationSyncControl_PageDescription {
            get {
                return ResourceManager.GetString("AccountConfigurationSyncControl_PageDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sync ähnelt.
        /// </summary>
        public static string AccountConfigurationSyncControl_PageTitle {
            get {
                return ResourceManager.GetString("AccountConfigurationSyncControl_PageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The connection to the authorization service could not be established! ähnelt.
        /// </summary>
        public static string AccountConfigurationUserPasswordControl_AuthenticationServiceUnreachable {
            get {
                return ResourceManager.GetString("AccountConfigurationUserPasswordControl_AuthenticationServiceUnreachable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Invalid user name and/or password. Please try again. ähnelt.
        /// </summary>
        public static string AccountConfigurationUserPasswordControl_InvalidUserNameOrPassword {
            get {
                return ResourceManager.GetString("AccountConfigurationUserPasswordControl_InvalidUserNameOrPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Please enter your user credentials to use all features of daldavia. ähnelt.
        /// </summary>
        public static string AccountConfigurationUserPasswordControl_PageDescription {
            get {
                return ResourceManager.GetString("AccountConfigurationUserPasswordControl_PageDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die User &amp; Password ähnelt.
        /// </summary>
        public static string AccountConfigurationUserPasswordControl_PageTitle {
            get {
                return ResourceManager.GetString("AccountConfigurationUserPasswordControl_PageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Password: ähnelt.
        /// </summary>
        public static string AccountConfigurationUserPasswordControl_Password {
            get {
                return ResourceManager.GetString("AccountConfigurationUserPasswordControl_Password", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die User Name: ähnelt.
        /// </summary>
        public static string AccountConfigurationUserPasswordControl_UserName {
            get {
                return ResourceManager.GetString("AccountConfigurationUserPasswordControl_UserName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge für ein Beispiel eines Benutzernamens.
        /// </summary>
        public static string AccountConfigurationUserPasswordControl_UserNameSample {
            get {
                return ResourceManager.GetString("AccountConfigurationUserPasswordControl_UserNameSample", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Preferred language: ähnelt.
        /// </summary>
        public static string AccountConfigurationWelcomeControl_Language {
            get {
                return ResourceManager.GetString("AccountConfigurationWelcomeControl_Language", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Initializing the application´s client database....
        ///
        ///This might take a few minutes. ähnelt.
        /// </summary>
        public static string App_InitializingDataContext {
            get {
                return ResourceManager.GetString("App_InitializingDataContext", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The application cannot be started before the client device has been synchronized successfully. After a successful synchronization an application restart will allow to continue. ähnelt.
        /// </summary>
        public static string App_SyncRequiredDescription {
            get {
                return ResourceManager.GetString("App_SyncRequiredDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Synchronization should be made at least once during the next 7 days. Last synchronization was made on {0}. ähnelt.
        /// </summary>
        public static string App_SyncRequiredSoonDescription {
            get {
                return ResourceManager.GetString("App_SyncRequiredSoonDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sync required soon ähnelt.
        /// </summary>
        public static string App_SyncRequiredSoonTitle {
            get {
                return ResourceManager.GetString("App_SyncRequiredSoonTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Synchronization outdated! ähnelt.
        /// </summary>
        public static string App_SyncRequiredTitle {
            get {
                return ResourceManager.GetString("App_SyncRequiredTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Lists ähnelt.
        /// </summary>
        public static string DataOptions_Lists {
            get {
                return ResourceManager.GetString("DataOptions_Lists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Maximum number of rows in lists ähnelt.
        /// </summary>
        public static string DataOptions_MaximumNumberOfRowsInLists {
            get {
                return ResourceManager.GetString("DataOptions_MaximumNumberOfRowsInLists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Data ähnelt.
        /// </summary>
        public static string DataOptions_Title {
            get {
                return ResourceManager.GetString("DataOptions_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sluit ähnelt.
        /// </summary>
        public static string ResetSignalDataPassword_Close {
            get {
                return ResourceManager.GetString("ResetSignalDataPassword_Close", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Are you sure you want to delete all your existing signal documents? ähnelt.
        /// </summary>
        public static string ResetSignalDataPassword_ConfirmDelete {
            get {
                return ResourceManager.GetString("ResetSignalDataPassword_ConfirmDelete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Delete signals ähnelt.
        /// </summary>
        public static string ResetSignalDataPassword_DeleteButtonText {
            get {
                return ResourceManager.GetString("ResetSignalDataPassword_DeleteButtonText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die By changing the password of the signal data storage you will be deleting all existing signal data. ähnelt.
        /// </summary>
        public static string ResetSignalDataPassword_Description {
            get {
                return ResourceManager.GetString("ResetSignalDataPassword_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Deleting signals, please wait... ähnelt.
        /// </summary>
        public static string ResetSignalDataPassword_Progress {
            get {
                return ResourceManager.GetString("ResetSignalDataPassword_Progress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Signals deleted successfully. ähnelt.
        /// </summary>
        public static string ResetSignalDataPassword_SignalsDeletedSuccessfully {
            get {
                return ResourceManager.GetString("ResetSignalDataPassword_SignalsDeletedSuccessfully", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Reset signal password ähnelt.
        /// </summary>
        public static string ResetSignalDataPassword_Title {
            get {
                return ResourceManager.GetString("ResetSignalDataPassword_Title", resourceCulture);
            }
        }
    }
}
