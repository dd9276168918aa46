/*
 * Keeps per-user preferences, from panel sizes and calendar view to synchronization, proxy,
 * culture and export options, in one ApplicationSettingsBase whose values a custom provider loads
 * and stores. The constructor runs LoadSettings, and each later settings load runs it again
 * through OnSettingsLoaded, so cached fields, missing nested objects and the thread culture are
 * refreshed every time. OnSettingsSaving copies the cached fields back into the store before the
 * base save runs. Setters raise PropertyChanged, some only when the value actually changes, and
 * changes inside the nested detail and tile objects are raised again under the owning setting's
 * name. A few members are computed rather than stored: the client connection string, the selected
 * device fallback, the calendar week rule read from global data, and IsConfigured.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Configuration;
using System.ComponentModel;
using System.Data.SqlServerCe;

using DaldaVia.Data;
using DaldaVia.Data.RoutingService;
using DaldaVia.UI.Common.Settings;
using System.Threading;
using System.Globalization;
using DaldaVia.Common;
using System.Reflection;
using System.Windows.Controls;
namespace DaldaVia.UI.Common
{
    /// <summary>
    /// Settings class whose user-scoped values are read and written through
    /// DaldaViaSettingsProvider. Some properties are mirrored in private fields, which
    /// LoadSettings fills from the store and SaveSettings writes back before a save. The others
    /// read and write the settings store directly on every access.
    /// </summary>
    [SettingsProvider(typeof(DaldaViaSettingsProvider))]
    public class DaldaViaApplicationSettings : ApplicationSettingsBase
    {
        /// <summary>
        /// Cached copies of stored settings. Their setters change only the field, so the store
        /// keeps the value from the last load until SaveSettings writes the field back at save
        /// time. Reading this["..."] directly for one of these names between a change and a save
        /// returns the older value.
        /// </summary>
        private double calendarMinHeight;
        private double calendarDayScrollPosition;
        private double outlookBarWidth;
        private double signalDetailsBarWidth;
        private double durationTimesheetAreaHeight;
        private double weekHeaderGridHeight;
        private bool reuseTimesheetTemplate;
        /// <summary>
        /// Lazily built from CurrentUICulture and never written to the store; SaveSettings does not
        /// touch it.
        /// </summary>
        private CultureInfo currentUICultureInfo;
        private ProcessingConfiguration processingConfiguration;
        private string latitudeSampleDataDirectory;
        private Guid[] hiddenDevices;
        private Guid[] hiddenTemplateQueries;
        private Guid[] visibleFormattingProfiles;
        private CalendarViewMode calendarViewMode;
        /// <summary>
        /// Raw array as loaded or assigned. The RecentlyUsedExportTemplates getter never returns
        /// this array itself, only a filtered copy.
        /// </summary>
        private string[] recentlyUsedExportTemplates;
        private int outlookBarActiveItemsCount;
        private string timesheetCalendarDockingLayout;
        private string listDashboardDockingLayout;
        private bool loadOutlookSenderData;

        /// <summary>
        /// Loading here means the cached fields hold stored or default values before any property
        /// is read, and the nested settings objects exist and are wired for forwarding.
        /// </summary>
        public DaldaViaApplicationSettings()
        {
            LoadSettings();
        }

        /// <summary>
        /// Cached pattern shared by the double, bool, int and enum settings: the old value is kept,
        /// the field is overwritten, and PropertyChanged is raised only when the two differ.
        /// Setting 800 while the field already holds 800 raises nothing. The default of 800 reaches
        /// the field through LoadSettings when no user value is stored.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("800")]
        public double CalendarMinHeight
        {
            get
            {
                return this.calendarMinHeight;
            }
            set
            {
                double oldValue = this.calendarMinHeight;
                this.calendarMinHeight = value;
                if (oldValue != value)
                {
                    OnPropertyChanged(this, new PropertyChangedEventArgs("CalendarMinHeight"));
                }
            }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("250")]
        public double OutlookBarWidth
        {
            get
            {
                return this.outlookBarWidth;
            }
            set
            {
                double oldValue = this.outlookBarWidth;
                this.outlookBarWidth = value;
                if (oldValue != value)
                {
                    OnPropertyChanged(this, new PropertyChangedEventArgs("OutlookBarWidth"));
                }
            }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("250")]
        public double SignalDetailsBarWidth
        {
            get
            {
                return this.signalDetailsBarWidth;
            }
            set
            {
                double oldValue = this.signalDetailsBarWidth;
                this.signalDetailsBarWidth = value;
                if (oldValue != value)
                {
                    OnPropertyChanged(this, new PropertyChangedEventArgs("SignalDetailsBarWidth"));
                }
            }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("100")]
        public double DurationTimesheetAreaHeight
        {
            get
            {
                return this.durationTimesheetAreaHeight;
            }
            set
            {
                double oldValue = this.durationTimesheetAreaHeight;
                this.durationTimesheetAreaHeight = value;
                if (oldValue != value)
                {
                    OnPropertyChanged(this, new PropertyChangedEventArgs("DurationTimesheetAreaHeight"));
                }
            }
        }

        /// <summary>
        /// Only this cached setting clamps its input, to the range 30 through 300, before comparing
        /// it with the current value.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("60")]
        public double WeekHeaderGridHeight
        {
            get
            {
                return this.weekHeaderGridHeight;
            }
            set
            {
                // Example: 20 becomes 30, 500 becomes 300, 120 stays 120. Because clamping happens
                // first, setting 10 when the field already holds 30 raises no event. LoadSettings
                // copies the stored value straight into the field and does not apply this range.
                var min = 30;
                var max = 300;
                if (value < min)
                {
                    value = min;
                }
                if (value > max)
                {
                    value = max;
                }
                var oldValue = this.weekHeaderGridHeight;
                this.weekHeaderGridHeight = value;
                if (oldValue != value)
                {
                    OnPropertyChanged(this, new PropertyChangedEventArgs("WeekHeaderGridHeight"));
                }
            }
        }

        [UserScopedSetting()]
        public bool ReuseTimesheetTemplate
        {
            get
            {
                return this.reuseTimesheetTemplate;
            }
            set
            {
                bool oldValue = this.reuseTimesheetTemplate;
                this.reuseTimesheetTemplate = value;
                if (oldValue != value)
                {
                    OnPropertyChanged(this, new PropertyChangedEventArgs("ReuseTimesheetTemplate"));
                }
            }
        }

        /// <summary>
        /// Store-backed pattern used by most remaining settings: the getter reads this["name"] on
        /// every call and the setter writes it and raises PropertyChanged every time, even when the
        /// value is unchanged. LoadSettings reads this value to seed VisibleFormattingProfiles when
        /// that list is empty.
        /// </summary>
        [UserScopedSetting()]
        public Guid SelectedFormattingProfile
        {
            get
            {
                return (Guid)this["SelectedFormattingProfile"];
            }
            set
            {
                this["SelectedFormattingProfile"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("SelectedFormattingProfile"));
            }
        }

        /// <summary>
        /// First of the nested settings objects. LoadSettings creates a default when the store
        /// returns null and subscribes to its PropertyChanged. An object assigned through this
        /// setter later is only subscribed after LoadSettings next runs.
        /// </summary>
        [UserScopedSetting()]
        public SignalDetailsSettings ApplicationDetailsSettings
        {
            get
            {
                return (SignalDetailsSettings)this["ApplicationDetailsSettings"];
            }
            set
            {
                this["ApplicationDetailsSettings"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("ApplicationDetailsSettings"));
            }
        }

        [UserScopedSetting()]
        public SignalDetailsSettings FileTreeDetailsSettings
        {
            get
            {
                return (SignalDetailsSettings)this["FileTreeDetailsSettings"];
            }
            set
            {
                this["FileTreeDetailsSettings"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("FileTreeDetailsSettings"));
            }
        }

        [UserScopedSetting()]
        public SignalDetailsSettings WindowTitleDetailsSettings
        {
            get
            {
                return (SignalDetailsSettings)this["WindowTitleDetailsSettings"];
            }
            set
            {
                this["WindowTitleDetailsSettings"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("WindowTitleDetailsSettings"));
            }
        }

        [UserScopedSetting()]
        public SignalDetailsSettings KeywordsSettings
        {
            get
            {
                return (SignalDetailsSettings)this["KeywordsSettings"];
            }
            set
            {
                this["KeywordsSettings"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("KeywordsSettings"));
            }
        }

        [UserScopedSetting()]
        public SignalDetailsSettings IPConnectionsSettings
        {
            get
            {
                return (SignalDetailsSettings)this["IPConnectionsSettings"];
            }
            set
            {
                this["IPConnectionsSettings"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("IPConnectionsSettings"));
            }
        }

        [UserScopedSetting()]
        public SignalDetailsSettings AvailableWifisSettings
        {
            get
            {
                return (SignalDetailsSettings)this["AvailableWifisSettings"];
            }
            set
            {
                this["AvailableWifisSettings"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("AvailableWifisSettings"));
            }
        }

        /// <summary>
        /// Uses the derived LocationSignalDetailsSettings type, which LoadSettings fills with a
        /// CondensationLevel in addition to the fields the other detail settings get.
        /// </summary>
        [UserScopedSetting()]
        public LocationSignalDetailsSettings LocationSettings
        {
            get
            {
                return (LocationSignalDetailsSettings)this["LocationSettings"];
            }
            set
            {
                this["LocationSettings"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("LocationSettings"));
            }
        }

        /// <summary>
        /// TileViewSettings objects get only IsExpanded and a Position when LoadSettings creates
        /// their defaults.
        /// </summary>
        [UserScopedSetting()]
        public TileViewSettings UserWorkingHoursSettings
        {
            get
            {
                return (TileViewSettings)this["UserWorkingHoursSettings"];
            }
            set
            {
                this["UserWorkingHoursSettings"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("UserWorkingHoursSettings"));
            }
        }

        [UserScopedSetting()]
        public TileViewSettings CalendarSettings
        {
            get
            {
                return (TileViewSettings)this["CalendarSettings"];
            }
            set
            {
                this["CalendarSettings"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("CalendarSettings"));
            }
        }

        [UserScopedSetting()]
        public FormattingProfileSettings FormattingProfilesSettings
        {
            get
            {
                return (FormattingProfileSettings)this["FormattingProfilesSettings"];
            }
            set
            {
                this["FormattingProfilesSettings"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("FormattingProfilesSettings"));
            }
        }

        /// <summary>
        /// The three settings of this group get Position 0, 1 and 2 in LoadSettings, in the order
        /// they are declared here.
        /// </summary>
        [UserScopedSetting()]
        public TileViewSettings PdfReportViewerReportConfigurationSettings
        {
            get
            {
                return (TileViewSettings)this["PdfReportViewerReportConfigurationSettings"];
            }
            set
            {
                this["PdfReportViewerReportConfigurationSettings"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("PdfReportViewerReportConfigurationSettings"));
            }
        }
        [UserScopedSetting()]
        public TileViewSettings PdfReportViewerLayoutConfigurationSettings
        {
            get
            {
                return (TileViewSettings)this["PdfReportViewerLayoutConfigurationSettings"];
            }
            set
            {
                this["PdfReportViewerLayoutConfigurationSettings"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("PdfReportViewerLayoutConfigurationSettings"));
            }
        }
        [UserScopedSetting()]
        public TileViewSettings PdfReportViewerPageSetupConfigurationSettings
        {
            get
            {
                return (TileViewSettings)this["PdfReportViewerPageSetupConfigurationSettings"];
            }
            set
            {
                this["PdfReportViewerPageSetupConfigurationSettings"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("PdfReportViewerPageSetupConfigurationSettings"));
            }
        }


        /// <summary>
        /// Cached like the sizes above; the default string "0.0" is parsed into a double when no
        /// user value exists.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("0.0")]
        public double CalendarDayScrollPosition
        {
            get
            {
                return this.calendarDayScrollPosition;
            }
            set
            {
                double oldValue = this.calendarDayScrollPosition;
                this.calendarDayScrollPosition = value;
                if (oldValue != value)
                {
                    OnPropertyChanged(this, new PropertyChangedEventArgs("CalendarDayScrollPosition"));
                }
            }
        }

        /// <summary>
        /// Store-backed with an empty default; ClientConnectionString is derived from it.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("")]
        public string ClientDatabaseFilename
        {
            get
            {
                return (string)this["ClientDatabaseFilename"];
            }
            set
            {
                this["ClientDatabaseFilename"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("ClientDatabaseFilename"));
            }
        }

        /// <summary>
        /// Computed on every read and never stored, so it has no setter and raises no event of its
        /// own; listeners watch ClientDatabaseFilename instead.
        /// </summary>
        public string ClientConnectionString
        {
            get
            {
                // SqlCeConnectionStringBuilder formats the Data Source entry. Example: a filename
                // of client.sdf yields the string Data Source=client.sdf.
                SqlCeConnectionStringBuilder connectionStringBuilder = new SqlCeConnectionStringBuilder();
                connectionStringBuilder.DataSource = ClientDatabaseFilename;
                return connectionStringBuilder.ConnectionString;
            }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("")]
        public string ServerDatabaseSchema
        {
            get
            {
                return (string)this["ServerDatabaseSchema"];
            }
            set
            {
                this["ServerDatabaseSchema"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("ServerDatabaseSchema"));
            }
        }

        /// <summary>
        /// Cached enum; LoadSettings unboxes the stored value into the field with a direct cast.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("")]
        public CalendarViewMode CalendarViewMode
        {
            get
            {
                return this.calendarViewMode;
            }
            set
            {
                CalendarViewMode oldValue = this.calendarViewMode;
                this.calendarViewMode = value;
                if (oldValue != value)
                {
                    OnPropertyChanged(this, new PropertyChangedEventArgs("CalendarViewMode"));
                }
            }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("False")]
        public bool CalendarItemsInFront
        {
            get
            {
                return (bool)this["CalendarItemsInFront"];
            }
            set
            {
                this["CalendarItemsInFront"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("CalendarItemsInFront"));
            }
        }

        /// <summary>
        /// No default value is declared; SelectedDeviceId falls back to this id.
        /// </summary>
        [UserScopedSetting()]
        public Guid DeviceId
        {
            get
            {
                return (Guid)this["DeviceId"];
            }
            set
            {
                this["DeviceId"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("DeviceId"));
            }
        }

        /// <summary>
        /// The default is Guid.Empty, which the getter treats the same as an absent value.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("00000000-0000-0000-0000-000000000000")]
        public Guid SelectedDeviceId
        {
            get
            {
                var guid = this["SelectedDeviceId"];
                // Returns DeviceId when the stored value is null or Guid.Empty, otherwise the
                // stored id. Example: after setting Guid.Empty, reading returns DeviceId, not
                // Guid.Empty. The setter stores the raw value without this substitution.
                return guid == null || (Guid)guid == Guid.Empty ? DeviceId : (Guid)this["SelectedDeviceId"];
            }
            set
            {
                this["SelectedDeviceId"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("SelectedDeviceId"));
            }
        }

        [UserScopedSetting()]
        public DateTime LastSyncDate
        {
            get
            {
                return (DateTime)this["LastSyncDate"];
            }
            set
            {
                this["LastSyncDate"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("LastSyncDate"));
            }
        }

        /// <summary>
        /// IsConfigured depends only on whether this value is non-empty.
        /// </summary>
        [UserScopedSetting()]
        [SecureSetting()]
        public string ServiceUser
        {
            get
            {
                return (string)this["ServiceUser"];
            }
            set
            {
                this["ServiceUser"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("ServiceUser"));
            }
        }

        [UserScopedSetting()]
        [SecureSetting()]
        public string ServicePassword
        {
            get
            {
                return (string)this["ServicePassword"];
            }
            set
            {
                this["ServicePassword"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("ServicePassword"));
            }
        }

        [UserScopedSetting()]
        [SecureSetting()]
        [Obsolete]
        public string AzureBlobStorageAccountName
        {
            get
            {
                return (string)this["AzureBlobStorageAccountName"];
            }
            set
            {
                this["AzureBlobStorageAccountName"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("AzureBlobStorageAccountName"));
            }
        }

        [UserScopedSetting()]
        [SecureSetting()]
        [Obsolete]
        public string AzureBlobStorageAccountKey
        {
            get
            {
                return (string)this["AzureBlobStorageAccountKey"];
            }
            set
            {
                this["AzureBlobStorageAccountKey"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("AzureBlobStorageAccountKey"));
            }
        }

        /// <summary>
        /// Cached reference. LoadSettings replaces a null value with a new ProcessingConfiguration
        /// through this setter, so that replacement raises the event.
        /// </summary>
        [UserScopedSetting()]
        public ProcessingConfiguration ProcessingConfiguration
        {
            get
            {
                return this.processingConfiguration;
            }
            set
            {
                ProcessingConfiguration oldValue = this.processingConfiguration;
                this.processingConfiguration = value;
                // Casting both sides to object forces a reference comparison, so any operator ==
                // defined on ProcessingConfiguration is bypassed. Assigning the same instance
                // again raises nothing; assigning an equal but different instance raises the
                // event.
                if ((object)oldValue != (object)value)
                {
                    OnPropertyChanged(this, new PropertyChangedEventArgs("ProcessingConfiguration"));
                }
            }
        }

        [UserScopedSetting()]
        public string LatitudeSampleDataDirectory
        {
            get
            {
                return this.latitudeSampleDataDirectory;
            }
            set
            {
                string oldValue = this.latitudeSampleDataDirectory;
                this.latitudeSampleDataDirectory = value;
                // String == compares contents, so assigning an equal string in a new instance
                // raises no event.
                if (oldValue != value)
                {
                    OnPropertyChanged(this, new PropertyChangedEventArgs("LatitudeSampleDataDirectory"));
                }
            }
        }

        [UserScopedSetting()]
        [SecureSetting()]
        // The client endpoint of the programs' app.config.
        [DefaultSettingValue("CustomBinding_IManagementService")]
        public string ServiceEndpointName
        {
            get
            {
                return (string)this["ServiceEndpointName"];
            }
            set
            {
                this["ServiceEndpointName"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("ServiceEndpointName"));
            }
        }

        /// <summary>
        /// No default is declared, so until a value is set the getter returns whatever the provider
        /// supplies for a missing setting.
        /// </summary>
        [UserScopedSetting()]
        [SecureSetting()]
        public string ServiceEndpointAddress
        {
            get
            {
                return (string)this["ServiceEndpointAddress"];
            }
            set
            {
                this["ServiceEndpointAddress"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("ServiceEndpointAddress"));
            }
        }

        /// <summary>
        /// Store-backed string with an empty default; nothing in this class parses or splits it.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("")]
        public string AdditionalDataContexts
        {
            get
            {
                return (string)this["AdditionalDataContexts"];
            }
            set
            {
                this["AdditionalDataContexts"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("AdditionalDataContexts"));
            }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("False")]
        public bool EnableDeveloperTools
        {
            get
            {
                return (bool)this["EnableDeveloperTools"];
            }
            set
            {
                this["EnableDeveloperTools"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("EnableDeveloperTools"));
            }
        }

        /// <summary>
        /// Cached like the fields above, but this setter raises PropertyChanged on every
        /// assignment, including when the value is unchanged.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("True")]
        public bool LoadOutlookSenderData
        {
            get
            {
                return this.loadOutlookSenderData;
            }
            set
            {
                this.loadOutlookSenderData = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("LoadOutlookSenderData"));
            }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("False")]
        public bool StartupBehaviorConfigured
        {
            get
            {
                return (bool)this["StartupBehaviorConfigured"];
            }
            set
            {
                this["StartupBehaviorConfigured"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("StartupBehaviorConfigured"));
            }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("False")]
        public bool SkipModelFeatureHandling
        {
            get
            {
                return (bool)this["SkipModelFeatureHandling"];
            }
            set
            {
                this["SkipModelFeatureHandling"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("SkipModelFeatureHandling"));
            }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("False")]
        public bool SkipOutlookCalendarItems
        {
            get
            {
                return (bool)this["SkipOutlookCalendarItems"];
            }
            set
            {
                this["SkipOutlookCalendarItems"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("SkipOutlookCalendarItems"));
            }
        }

        /// <summary>
        /// The default "Warning" is converted to the LogLevel member of that name when no user
        /// value is stored.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("Warning")]
        public LogLevel MinimumLogLevel
        {
            get
            {
                return (LogLevel)this["MinimumLogLevel"];
            }
            set
            {
                // The stored value is compared first, so an equal value is neither written nor
                // announced.
                if ((LogLevel)this["MinimumLogLevel"] != value)
                {
                    this["MinimumLogLevel"] = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("MinimumLogLevel"));
                }
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool AutomaticSynchronization
        {
            get
            {
                return (bool)this["AutomaticSynchronization"];
            }
            set
            {
                this["AutomaticSynchronization"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("AutomaticSynchronization"));
            }
        }


        /// <summary>
        /// The default "00:15:00" is read as hours:minutes:seconds, that is a fifteen-minute
        /// interval.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("00:15:00")]
        public TimeSpan AutomaticSynchronizationInterval
        {
            get
            {
                return (TimeSpan)this["AutomaticSynchronizationInterval"];
            }
            set
            {
                this["AutomaticSynchronizationInterval"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("AutomaticSynchronizationInterval"));
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool UseProxy
        {
            get
            {
                return (bool)this["UseProxy"];
            }
            set
            {
                this["UseProxy"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("UseProxy"));
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ProxyServerAddress
        {
            get
            {
                return (string)this["ProxyServerAddress"];
            }
            set
            {
                this["ProxyServerAddress"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("ProxyServerAddress"));
            }
        }

        /// <summary>
        /// The port is kept as a string with default "8080"; callers that need a number must parse
        /// it.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("8080")]
        public string ProxyServerPort
        {
            get
            {
                return (string)this["ProxyServerPort"];
            }
            set
            {
                this["ProxyServerPort"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("ProxyServerPort"));
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool UseProxyAuthentication
        {
            get
            {
                return (bool)this["UseProxyAuthentication"];
            }
            set
            {
                this["UseProxyAuthentication"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("UseProxyAuthentication"));
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ProxyUsername
        {
            get
            {
                return (string)this["ProxyUsername"];
            }
            set
            {
                this["ProxyUsername"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("ProxyUsername"));
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        [SecureSetting]
        public string ProxyPassword
        {
            get
            {
                return (string)this["ProxyPassword"];
            }
            set
            {
                this["ProxyPassword"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("ProxyPassword"));
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool UseIEProxySettings
        {
            get
            {
                return (bool)this["UseIEProxySettings"];
            }
            set
            {
                this["UseIEProxySettings"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("UseIEProxySettings"));
            }
        }

        /// <summary>
        /// With the defaults, CoreBeginTime is 08:00 and CoreEndTime is 17:00, a span of nine
        /// hours.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("08:00:00")]
        public TimeSpan CoreBeginTime
        {
            get
            {
                return (TimeSpan)this["CoreBeginTime"];
            }
            set
            {
                this["CoreBeginTime"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("CoreBeginTime"));
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("17:00:00")]
        public TimeSpan CoreEndTime
        {
            get
            {
                return (TimeSpan)this["CoreEndTime"];
            }
            set
            {
                this["CoreEndTime"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("CoreEndTime"));
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        [Obsolete("Use WorkingTimeWeight instead.")]
        public string ActualWorkingHoursTimesheetFilterExpression
        {
            get
            {
                return (string)this["ActualWorkingHoursTimesheetFilterExpression"];
            }
            set
            {
                this["ActualWorkingHoursTimesheetFilterExpression"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("ActualWorkingHoursTimesheetFilterExpression"));
            }
        }

        /// <summary>
        /// The default is fifteen minutes, in the same hours:minutes:seconds form as the
        /// synchronization interval.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("00:15:00")]
        public TimeSpan TimesheetSnapInterval
        {
            get
            {
                return (TimeSpan)this["TimesheetSnapInterval"];
            }
            set
            {
                this["TimesheetSnapInterval"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("TimesheetSnapInterval"));
            }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("False")]
        public bool SyncOnShutdown
        {
            get
            {
                return (bool)this["SyncOnShutdown"];
            }
            set
            {
                this["SyncOnShutdown"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("SyncOnShutdown"));
            }
        }

        /// <summary>
        /// Array settings compare references only. Changing elements of the current array in place
        /// raises nothing and SaveSettings sees the same reference, so a new array must be assigned
        /// for listeners and the save to treat it as changed.
        /// </summary>
        [UserScopedSetting()]
        public Guid[] HiddenDevices
        {
            get
            {
                return this.hiddenDevices;
            }
            set
            {
                Guid[] oldValue = this.hiddenDevices;
                this.hiddenDevices = value;
                if (oldValue != value)
                {
                    OnPropertyChanged(this, new PropertyChangedEventArgs("HiddenDevices"));
                }
            }
        }

        [UserScopedSetting()]
        public Guid[] HiddenTemplateQueries
        {
            get
            {
                return this.hiddenTemplateQueries;
            }
            set
            {
                Guid[] oldValue = this.hiddenTemplateQueries;
                this.hiddenTemplateQueries = value;
                if (oldValue != value)
                {
                    OnPropertyChanged(this, new PropertyChangedEventArgs("HiddenTemplateQueries"));
                }
            }
        }

        [UserScopedSetting()]
        public Guid[] VisibleFormattingProfiles
        {
            get
            {
                return this.visibleFormattingProfiles;
            }
            set
            {
                // Compares before assigning, unlike the two array setters above, but with the same
                // reference semantics: the field and event change only for a different array or
                // null.
                if (this.visibleFormattingProfiles != value)
                {
                    this.visibleFormattingProfiles = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("VisibleFormattingProfiles"));
                }
            }
        }

        [UserScopedSetting()]
        public string[] RecentlyUsedExportTemplates
        {
            get
            {
                // Returns a new array on every read, dropping null and empty entries, and an empty
                // array when nothing is stored. Example: { "a", null, "", "b" } reads as { "a",
                // "b" }. Editing the returned array does not change the setting.
                return recentlyUsedExportTemplates != null  ? recentlyUsedExportTemplates.Where(s => !string.IsNullOrEmpty(s)).ToArray() : new string[] { };
            }
            set
            {
                string[] oldValue = this.recentlyUsedExportTemplates;
                this.recentlyUsedExportTemplates = value;
                // Compared with the raw field, so assigning an array obtained from the getter
                // always counts as a change, since it is a different instance.
                if (oldValue != value)
                {
                    OnPropertyChanged(this, new PropertyChangedEventArgs("RecentlyUsedExportTemplates"));
                }
            }
        }

        /// <summary>
        /// Cached int with default 10, copied to and from the store by LoadSettings and
        /// SaveSettings.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("10")]
        public int OutlookBarActiveItemsCount
        {
            get
            {
                return this.outlookBarActiveItemsCount;
            }
            set
            {
                int oldValue = this.outlookBarActiveItemsCount;
                this.outlookBarActiveItemsCount = value;
                if (oldValue != value)
                {
                    OnPropertyChanged(this, new PropertyChangedEventArgs("OutlookBarActiveItemsCount"));
                }
            }
        }

        /// <summary>
        /// Layout text kept as an opaque string; this class neither parses nor validates it, and
        /// the default is empty.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("")]
        public string TimesheetCalendarDockingLayout
        {
            get
            {
                return this.timesheetCalendarDockingLayout;
            }
            set
            {
                string oldValue = this.timesheetCalendarDockingLayout;
                this.timesheetCalendarDockingLayout = value;
                if (oldValue != value)
                {
                    OnPropertyChanged(this, new PropertyChangedEventArgs("TimesheetCalendarDockingLayout"));
                }
            }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("")]
        public string ListDashboardDockingLayout
        {
            get
            {
                return this.listDashboardDockingLayout;
            }
            set
            {
                string oldValue = this.listDashboardDockingLayout;
                this.listDashboardDockingLayout = value;
                if (oldValue != value)
                {
                    OnPropertyChanged(this, new PropertyChangedEventArgs("ListDashboardDockingLayout"));
                }
            }
        }

        [UserScopedSetting()]
        [SecureSetting()]
        [DefaultSettingValue(null)]
        public string GoogleLatitudeCode
        {
            get
            {
                return (string)this["GoogleLatitudeCode"];
            }
            set
            {
                this["GoogleLatitudeCode"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("GoogleLatitudeCode"));
            }
        }

        [UserScopedSetting()]
        [SecureSetting()]
        [DefaultSettingValue(null)]
        public byte[] BlobEncryptionKeyProtectionKey
        {
            get
            {
                return (byte[])this["BlobEncryptionKeyProtectionKey"];
            }
            set
            {
                this["BlobEncryptionKeyProtectionKey"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("BlobEncryptionKeyProtectionKey"));
            }
        }

        [UserScopedSetting()]
        public string CurrentUICulture
        {
            get
            {
                return (string)this["CurrentUICulture"];
            }
            set
            {
                // The name is stored before any culture is built. A non-null name becomes a
                // specific culture applied to the calling thread's culture and UI culture; other
                // threads are not changed here. A null name makes the cached info follow the
                // current thread's culture. A name the framework does not recognise makes
                // CreateSpecificCulture throw after the store was already written.
                this["CurrentUICulture"] = value;
                if (CurrentUICulture != null)
                {
                    // Example: a neutral name such as "de" becomes the specific culture "de-DE"
                    // through CreateSpecificCulture.
                    this.CurrentUICultureInfo = CultureInfo.CreateSpecificCulture(CurrentUICulture);
                    Thread.CurrentThread.CurrentCulture = this.CurrentUICultureInfo;
                    Thread.CurrentThread.CurrentUICulture = this.CurrentUICultureInfo;
                }
                else
                {
                    this.CurrentUICultureInfo = Thread.CurrentThread.CurrentCulture;
                }
                // Listeners receive the CurrentUICultureInfo event from the private setter first,
                // then this one.
                OnPropertyChanged(this, new PropertyChangedEventArgs("CurrentUICulture"));
            }
        }

        /// <summary>
        /// Derived from CurrentUICulture and not stored. The first read needs CurrentUICulture to
        /// be non-null; LoadSettings only reads this property after checking that.
        /// </summary>
        public CultureInfo CurrentUICultureInfo
        {
            get
            {
                if (this.currentUICultureInfo == null)
                {
                    this.currentUICultureInfo = CultureInfo.CreateSpecificCulture(CurrentUICulture);
                    // Besides caching, the first read sets the process-wide defaults, so threads
                    // created afterwards start with this culture as well.
                    CultureInfo.DefaultThreadCurrentCulture = this.currentUICultureInfo;
                    CultureInfo.DefaultThreadCurrentUICulture = this.currentUICultureInfo;
                }
                return this.currentUICultureInfo;
            }
            // Only the CurrentUICulture setter assigns this, so the event follows every change of
            // the culture name.
            private set
            {
                this.currentUICultureInfo = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("CurrentUICultureInfo"));
            }
        }

        /// <summary>
        /// Stored separately from CurrentUICulture; setting it applies no culture to any thread.
        /// </summary>
        [UserScopedSetting()]
        public string NewUICulture
        {
            get
            {
                return (string)this["NewUICulture"];
            }
            set
            {
                this["NewUICulture"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("NewUICulture"));
            }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("True")]
        public bool WarnModelModification
        {
            get
            {
                return (bool)this["WarnModelModification"];
            }
            set
            {
                this["WarnModelModification"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("WarnModelModification"));
            }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("True")]
        public bool CheckForSignalTracker
        {
            get
            {
                return (bool)this["CheckForSignalTracker"];
            }
            set
            {
                this["CheckForSignalTracker"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("CheckForSignalTracker"));
            }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("False")]
        public bool ExportUseTemplate
        {
            get
            {
                return (bool)this["ExportUseTemplate"];
            }
            set
            {
                this["ExportUseTemplate"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("ExportUseTemplate"));
            }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("")]
        public string ExportDestination
        {
            get
            {
                return (string)this["ExportDestination"];
            }
            set
            {
                this["ExportDestination"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("ExportDestination"));
            }
        }

        /// <summary>
        /// The default is null, unlike ExportDestination whose default is an empty string, so
        /// callers must handle both.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue(null)]
        public string ExportTemplate
        {
            get
            {
                return (string)this["ExportTemplate"];
            }
            set
            {
                this["ExportTemplate"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("ExportTemplate"));
            }
        }

        [UserScopedSetting()]
        [SecureSetting()]
        public Guid UserAccountId
        {
            get
            {
                return (Guid)this["UserAccountId"];
            }
            set
            {
                this["UserAccountId"] = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("UserAccountId"));
            }
        }

        /// <summary>
        /// Gets CalendarWeekRule from GlobalSettings
        /// </summary>
        public CalendarWeekRule CalendarWeekRule
        {
            // Defaults to FirstFourDayWeek when there are no global settings, no week rule entry,
            // or a code that does not parse as CalendarWeekRule. A parsed value replaces the
            // default only when TryParse succeeds.
            get
            {
                CalendarWeekRule weekRule = CalendarWeekRule.FirstFourDayWeek;

                // Read through the shared default data context on every access; nothing is cached
                // here. Example: a stored code of "FirstFullWeek" parses to
                // CalendarWeekRule.FirstFullWeek and replaces the default.
                if (DataContextConnections.Default.DataContext.Environment.GlobalSettings != null)
                {
                    EntityObject weekRuleEntity = DataContextConnections.Default.DataContext.Environment.GlobalSettings.GetMember("APP_CalendarWeekRule") as EntityObject;

                    CalendarWeekRule parsedRule;
                    if (weekRuleEntity != null && Enum.TryParse<CalendarWeekRule>(weekRuleEntity.GetMember("CalendarWeekRuleCode").ToString(), out parsedRule))
                        weekRule = parsedRule;
                }
                return weekRule;
            }
        }

        public bool IsConfigured
        {
            get
            {
                // True only when ServiceUser is neither null nor empty; no other setting is
                // checked.
                return (!string.IsNullOrEmpty(ServiceUser));
            }
        }

        /// <summary>
        /// One handler per setting name. Reusing the same delegate instance is what lets the
        /// removal in ForwardChanges match; a new closure on each call would be a different
        /// delegate and would not be removed.
        /// </summary>
        private readonly Dictionary<string, PropertyChangedEventHandler> forwardingHandlers = new Dictionary<string, PropertyChangedEventHandler>();

        /// <summary>
        /// Forwards changes inside a nested settings object as a change of the whole setting. The
        /// handler is kept per setting name and removed before it is added, so repeated calls
        /// leave one handler on the object.
        /// </summary>
        private void ForwardChanges(INotifyPropertyChanged settings, string settingName)
        {
            PropertyChangedEventHandler handler;
            if (!this.forwardingHandlers.TryGetValue(settingName, out handler))
            {
                // The inner property name in e is ignored. Example: a change of IsExpanded inside
                // KeywordsSettings reaches listeners of this class as a change of
                // "KeywordsSettings".
                handler = delegate(object sender, PropertyChangedEventArgs e)
                {
                    OnPropertyChanged(this, new PropertyChangedEventArgs(settingName));
                };
                this.forwardingHandlers[settingName] = handler;
            }
            settings.PropertyChanged -= handler;
            settings.PropertyChanged += handler;
        }

        /// <summary>
        /// Steps run in a fixed order: cached fields are copied from the store, the visible profile
        /// list is seeded, missing nested objects get defaults, a too small height is reset, nested
        /// objects are wired for forwarding, and last the culture is applied. Forwarding comes
        /// after the defaults so newly created objects are wired too.
        /// </summary>
        internal void LoadSettings()
        {
            // Direct casts unbox, so each of these settings must come back as a non-null value of
            // exactly the cast type; the as-casts below yield null instead when the value is
            // absent or of another type.
            this.calendarMinHeight = (double)this["CalendarMinHeight"];
            this.outlookBarWidth = (double)this["OutlookBarWidth"];
            this.signalDetailsBarWidth = (double)this["SignalDetailsBarWidth"];
            this.durationTimesheetAreaHeight = (double)this["DurationTimesheetAreaHeight"];
            this.weekHeaderGridHeight = (double)this["WeekHeaderGridHeight"];
            this.reuseTimesheetTemplate = (bool)this["ReuseTimesheetTemplate"];
            this.calendarDayScrollPosition = (double)this["CalendarDayScrollPosition"];
            this.processingConfiguration = this["ProcessingConfiguration"] as ProcessingConfiguration;
            this.latitudeSampleDataDirectory = this["LatitudeSampleDataDirectory"] as string;
            this.hiddenDevices = this["HiddenDevices"] as Guid[];
            this.hiddenTemplateQueries = this["HiddenTemplateQueries"] as Guid[];
            this.visibleFormattingProfiles = this["VisibleFormattingProfiles"] as Guid[];
            this.calendarViewMode = (CalendarViewMode)this["CalendarViewMode"];
            this.recentlyUsedExportTemplates = this["RecentlyUsedExportTemplates"] as String[];
            this.outlookBarActiveItemsCount = (int)this["OutlookBarActiveItemsCount"];
            this.timesheetCalendarDockingLayout = (string)this["TimesheetCalendarDockingLayout"];
            this.listDashboardDockingLayout = (string)this["ListDashboardDockingLayout"];
            this.loadOutlookSenderData = (bool)this["LoadOutlookSenderData"];

            // Example: with no visible profiles stored and SelectedFormattingProfile set to a
            // non-empty id, the list becomes that single id. With Guid.Empty selected the list
            // stays null or empty. The field is assigned directly, so no event is raised.
            if (this.visibleFormattingProfiles == null || this.visibleFormattingProfiles.Count() == 0)
            {
                var id = this.SelectedFormattingProfile;
                if (this.SelectedFormattingProfile != Guid.Empty)
                {
                    this.visibleFormattingProfiles = new Guid[] { this.SelectedFormattingProfile };
                }
            }

            // Defaults are assigned through the properties, not the store directly, so each
            // replacement raises PropertyChanged and is saved at the next save.
            if (this.ProcessingConfiguration == null)
            {
                this.ProcessingConfiguration = new ProcessingConfiguration();
            }
            if (this.ApplicationDetailsSettings == null)
            {
                // The six SignalDetailsSettings defaults receive Position 0 through 5 in this
                // order and LocationSettings receives 6. KeywordsSettings is the only one sorted
                // by Text; the rest sort by Value.
                this.ApplicationDetailsSettings = new SignalDetailsSettings() { IsExpanded = true, Position = 0, DetailLevel = DetailLevel.Low, SortOrder = SortOrder.Value };
            }
            if (this.FileTreeDetailsSettings == null)
            {
                this.FileTreeDetailsSettings = new SignalDetailsSettings() { IsExpanded = true, Position = 1, DetailLevel = DetailLevel.Low, SortOrder = SortOrder.Value };
            }
            if (this.WindowTitleDetailsSettings == null)
            {
                this.WindowTitleDetailsSettings = new SignalDetailsSettings() { IsExpanded = true, Position = 2, DetailLevel = DetailLevel.Low, SortOrder = SortOrder.Value };
            }
            if (this.KeywordsSettings == null)
            {
                this.KeywordsSettings = new SignalDetailsSettings() { IsExpanded = true, Position = 3, DetailLevel = DetailLevel.Low, SortOrder = SortOrder.Text };
            }
            if (this.IPConnectionsSettings == null)
            {
                this.IPConnectionsSettings = new SignalDetailsSettings() { IsExpanded = true, Position = 4, DetailLevel = DetailLevel.Low, SortOrder = SortOrder.Value };
            }
            if (this.AvailableWifisSettings == null)
            {
                this.AvailableWifisSettings = new SignalDetailsSettings() { IsExpanded = true, Position = 5, DetailLevel = DetailLevel.Low, SortOrder = SortOrder.Value };
            }
            if (this.LocationSettings == null)
            {
                this.LocationSettings = new LocationSignalDetailsSettings() { IsExpanded = true, Position = 6, DetailLevel = DetailLevel.Low, CondensationLevel = DetailLevel.Low, SortOrder = SortOrder.Value };
            }
            if (this.UserWorkingHoursSettings == null)
            {
                // Tile defaults: CalendarSettings is Position 0, UserWorkingHoursSettings 1 and
                // FormattingProfilesSettings 2, although they are created in a different order.
                this.UserWorkingHoursSettings = new TileViewSettings() { IsExpanded = true, Position = 1 };
            }
            if (this.CalendarSettings == null)
            {
                this.CalendarSettings = new TileViewSettings() { IsExpanded = true, Position = 0 };
            }
            if (this.FormattingProfilesSettings == null)
            {
                this.FormattingProfilesSettings = new FormattingProfileSettings() { IsExpanded = true, Position = 2 };
            }

            if (this.PdfReportViewerReportConfigurationSettings == null)
            {
                this.PdfReportViewerReportConfigurationSettings = new TileViewSettings() { IsExpanded = true, Position = 0 };
            }
            if (this.PdfReportViewerLayoutConfigurationSettings == null)
            {
                this.PdfReportViewerLayoutConfigurationSettings = new TileViewSettings() { IsExpanded = true, Position = 1 };
            }
            if (this.PdfReportViewerPageSetupConfigurationSettings == null)
            {
                this.PdfReportViewerPageSetupConfigurationSettings = new TileViewSettings() { IsExpanded = true, Position = 2 };
            }

            // Example: a stored height of 5 is replaced by 100 through the setter, which raises
            // the event; a height of exactly 10 is kept.
            if (DurationTimesheetAreaHeight < 10)
            {
                DurationTimesheetAreaHeight = 100;
            }

            // Changes inside a nested settings object are forwarded as a change of the whole
            // setting, so listeners of this class see them. LoadSettings runs again after every
            // settings load, so each handler is removed before it is added, keeping one per object.
            ForwardChanges(this.ApplicationDetailsSettings, "ApplicationDetailsSettings");
            ForwardChanges(this.FileTreeDetailsSettings, "FileTreeDetailsSettings");
            ForwardChanges(this.WindowTitleDetailsSettings, "WindowTitleDetailsSettings");
            ForwardChanges(this.KeywordsSettings, "KeywordsSettings");
            ForwardChanges(this.IPConnectionsSettings, "IPConnectionsSettings");
            ForwardChanges(this.AvailableWifisSettings, "AvailableWifisSettings");
            ForwardChanges(this.LocationSettings, "LocationSettings");
            ForwardChanges(this.UserWorkingHoursSettings, "UserWorkingHoursSettings");
            ForwardChanges(this.CalendarSettings, "CalendarSettings");
            ForwardChanges(this.FormattingProfilesSettings, "FormattingProfilesSettings");

            ForwardChanges(this.PdfReportViewerReportConfigurationSettings, "PdfReportViewerReportConfigurationSettings");
            ForwardChanges(this.PdfReportViewerLayoutConfigurationSettings, "PdfReportViewerLayoutConfigurationSettings");
            ForwardChanges(this.PdfReportViewerPageSetupConfigurationSettings, "PdfReportViewerPageSetupConfigurationSettings");

            // Reading CurrentUICultureInfo here also sets the process-wide default cultures when
            // it is first built, so both the calling thread and later threads use the stored
            // culture.
            if (CurrentUICulture != null)
            {
                Thread.CurrentThread.CurrentCulture = this.CurrentUICultureInfo;
                Thread.CurrentThread.CurrentUICulture = this.CurrentUICultureInfo;
            }
        }

        /// <summary>
        /// Called only from OnSettingsSaving. Scalar and string fields are written unconditionally;
        /// the three Guid arrays are written only when the reference differs from what the store
        /// holds.
        /// </summary>
        internal void SaveSettings()
        {
            this["CalendarMinHeight"] = this.calendarMinHeight;
            this["OutlookBarWidth"] = this.outlookBarWidth;
            this["SignalDetailsBarWidth"] = this.signalDetailsBarWidth;
            this["DurationTimesheetAreaHeight"] = this.durationTimesheetAreaHeight;
            this["WeekHeaderGridHeight"] = this.weekHeaderGridHeight;
            this["ReuseTimesheetTemplate"] = this.reuseTimesheetTemplate;
            this["CalendarDayScrollPosition"] = this.calendarDayScrollPosition;
            this["ProcessingConfiguration"] = this.processingConfiguration;
            this["LatitudeSampleDataDirectory"] = this.latitudeSampleDataDirectory;
            this["CalendarViewMode"] = this.calendarViewMode;
            this["RecentlyUsedExportTemplates"] = this.recentlyUsedExportTemplates;
            this["OutlookBarActiveItemsCount"] = this.outlookBarActiveItemsCount;
            this["TimesheetCalendarDockingLayout"] = this.timesheetCalendarDockingLayout;
            this["ListDashboardDockingLayout"] = this.listDashboardDockingLayout;
            this["LoadOutlookSenderData"] = this.loadOutlookSenderData;

            // The != here compares object references, so the store is assigned only when a
            // different array, or null, was set since loading.
            if (this["HiddenDevices"] != this.hiddenDevices)
            {
                this["HiddenDevices"] = this.hiddenDevices;
            }
            if (this["HiddenTemplateQueries"] != this.hiddenTemplateQueries)
            {
                this["HiddenTemplateQueries"] = this.hiddenTemplateQueries;
            }
            if (this["VisibleFormattingProfiles"] != this.visibleFormattingProfiles)
            {
                this["VisibleFormattingProfiles"] = this.visibleFormattingProfiles;
            }
        }

        protected override void OnSettingsSaving(object sender, CancelEventArgs e)
        {
            // Fields are copied before the base raises SettingsSaving, so handlers of that event
            // already see current values in the store, and the provider writes them if the save is
            // not cancelled.
            this.SaveSettings();
            base.OnSettingsSaving(sender, e);
        }

        protected override void OnSettingsLoaded(object sender, SettingsLoadedEventArgs e)
        {
            // The base raises SettingsLoaded first, so handlers of that event run while the cached
            // fields still hold the values from before this load.
            base.OnSettingsLoaded(sender, e);
            this.LoadSettings();
        }

    }
}
