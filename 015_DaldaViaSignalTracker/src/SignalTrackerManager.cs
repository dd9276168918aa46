using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Windows;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.Scripting;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Composition;

namespace DaldaVia.SignalTracker
{
    /// <summary>
    /// Manager for the signal-tracker system 
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public sealed class SignalTrackerManager : IDisposable, ISignalTrackerManager, INotifyPropertyChanged, IDateTimeProvider
    {
        /// <summary>
        /// Dictionary used for caching the installed status for the SignalTrackers 
        /// </summary>
        private static Dictionary<Type, bool> signalTrackerInstalledState = new Dictionary<Type, bool>();

        /// <summary>
        /// Determines whether the type is installed by using the current datacontext 
        /// </summary>
        /// <param name="type">Type to determine installed status for</param>
        /// <param name="dataContext">Datacontext to use for determining installed status</param>
        /// <returns>True if the type is installed, otherwise false</returns>
        public static bool SignalTrackerIsInstalled(Type type, DataContext dataContext)
        {
            // The result is cached per type for the whole process and shared by every manager and
            // data context. Only Install and Uninstall change a cached entry, so rows added or
            // removed elsewhere are not seen.
            if (!signalTrackerInstalledState.ContainsKey(type))
            {
                // Installed state is looked up by the type's full name, while configuration rows
                // are found by tracker name; Install writes both.
                EntityObject signalTracker = dataContext.SelectSingle("From S In SignalTracker Where S.SignalTrackerTypeName = @TypeName Select S", new[] { new QueryParameter("@TypeName", type.FullName) });
                signalTrackerInstalledState[type] = signalTracker != null;
            }

            return signalTrackerInstalledState[type];
        }

        /// <summary>
        /// Determines the set of known configurationtypes by querying MEF
        /// </summary>
        public static void FindKnownConfigurationTypes()
        {
            // Replaces the whole array on each call, so types exported since the last call are
            // picked up.
            knownConfigurationTypes = CompositionCatalog.Current.GetExports<SignalTrackerBaseConfig>().Select(st => st.Value.GetType()).Select(s => s).ToArray();
        }

        private static Type[] knownConfigurationTypes = new Type[0];

        /// <summary>
        /// Returns a set of known configurationtypes by using reflection to find them
        /// Required by the custom serialization behavior, otherwise it doesnt know the 
        /// exact type to deserialize into.  
        /// </summary>
        public static IEnumerable<Type> GetKnownTypes(ICustomAttributeProvider provider)
        {
            // MEF is queried again on every call, and callers get a copy of the array.
            FindKnownConfigurationTypes();
            return knownConfigurationTypes.ToArray();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Filled by MEF composition only when the manager is built with findTrackers; otherwise an
        /// empty list is used.
        /// </summary>
        [ImportMany(typeof(ISignalTracker))]
        public IEnumerable<ISignalTracker> SignalTrackers { get; set; }

        public SignalTrackerManager(bool findTrackers, bool startLineageTimer, DataContext dataContext, DataContext localSignalDataContext, Guid deviceId, Action<string,string,TextWrapping> showError = null, IDateTimeProvider dateTimeProvider = null)
        {
            Initialize(findTrackers, startLineageTimer, dataContext, localSignalDataContext, deviceId, showError, dateTimeProvider);
        }

        /// <summary>
        /// Constructor for testability ...
        /// </summary>
        internal SignalTrackerManager(bool findTrackers, bool startLineageTimer, DataContext dataContext, Guid deviceId, IDateTimeProvider dateTimeProvider = null)
        {
            Initialize(findTrackers, startLineageTimer, dataContext, dataContext, deviceId, null, dateTimeProvider);
        }

        #region Ctor

        /// <summary>
        /// Order matters here. SignalTrackers and SignalWriteQueue must exist before the clock
        /// check, because EmergencyStop pauses the trackers and flags the queue.
        /// </summary>
        private void Initialize(bool findTrackers, bool startLineageTimer, DataContext dataContext, DataContext localSignalDataContext, Guid deviceId, Action<string, string, TextWrapping> showError, IDateTimeProvider dateTimeProvider)
        {
            this.deviceId = deviceId;
            ShowError = showError;
	        IsEmergencyStopped = false;

            if (findTrackers)
            {
                CompositionBatch batch = new CompositionBatch();
                AttributedModelServices.AddPart(batch, this);
                CompositionCatalog.Current.Compose(batch);
            }
            else
            {
                SignalTrackers = new List<ISignalTracker>();
            }

            DataContext = dataContext;

            // MinDate is the latest chunk end already stored for this device. Chunks ending on or
            // after 3000-01-01 are left out of the maximum.
            dynamic minDate = DataContext.SelectSingle("From C In Chunk Where C.Device = @Device And C.EndTime < #3000-01-01# Select New With { .EndTime = Max(C.EndTime) }", new[] { new QueryParameter("@Device", this.deviceId) });
            // With no chunks the maximum is null, so MinDate becomes DateTime.MinValue and the
            // clock check can never trip.
            MinDate = minDate.EndTime ?? DateTime.MinValue;

            // Defaulting to this routes all tracker time through the Now guard below.
            DateTimeProvider = dateTimeProvider ?? this;

            SignalWriteQueue = new SignalWriteQueue(localSignalDataContext);

            if (DataContext.DataContextType == DataContextType.Server)
            {
                // Server data contexts run the base signal script on every construction.
                this.DataContext.ExecuteScriptFromResource(Assembly.GetAssembly(GetType()), GetType().Namespace + ".Scripts.BaseSignals.py");
            }

            // The system clock is read directly, so an injected provider cannot hide a clock that
            // is behind stored data. For example, with MinDate 10:05 and the clock at 10:00,
            // recording is emergency stopped.
            var now = DateTime.Now;
            if (now < MinDate)
            {
                EmergencyStop(now);
                // The trackers are dropped only after EmergencyStop has paused them. Returning
                // here skips the lineage, so lineage stays null and the lineage timer is never
                // wired.
                SignalTrackers = new List<ISignalTracker>();
                return;
            }

            // When the provider is this manager, Now throws if the clock moved back since the
            // check above.
            now = DateTimeProvider.Now;
            // Create a lineage object that writes its data so we can keep track of the interval when the signal tracker was running
            if (startLineageTimer)
            {
                // BeginTime and EndTime start equal and are saved at once. Each timer tick then
                // moves EndTime forward, so the row spans the time recording ran.
                this.lineage = new RecurringUpdateHelper(this.DataContext, this.DataContext.Model.Entities["SYS_SignalLineage"].CreateEntityObject<EntityObject>());
                this.lineage.EntityObject.SetMember("BeginTime", now);
                this.lineage.EntityObject.SetMember("EndTime", now);
                this.lineage.EntityObject.SetMember("Device", this.deviceId);

                Logger.Write(LogLevel.Debug, "Starting Lineage {0} with device {1}", lineage.EntityObject.ObjectUuid, this.deviceId);

                this.DataContext.SaveObject(lineage.EntityObject);

                // 10 seconds, that is 10000 ms between lineage updates.
                intervalTimer.Interval = new TimeSpan(0, 0, 10).TotalMilliseconds;
                intervalTimer.Enabled = startLineageTimer;
                intervalTimer.Elapsed += new System.Timers.ElapsedEventHandler(TimedUpdateLineage);
            }

            foreach (var tracker in SignalTrackers)
            {
                Initialize(tracker);
            }
        }

        /// <summary>
        /// Update the lineage in a timed manner
        /// </summary>
        private void TimedUpdateLineage(object sender, System.Timers.ElapsedEventArgs e)
        {
            // TryEnter does not wait, so a tick that overlaps a running update is skipped instead
            // of queued.
            var taken = false;
            try
            {
                System.Threading.Monitor.TryEnter(lineageUpdateLock, ref taken);
                // A tick after the timer is disabled or after an emergency stop writes nothing.
                if (taken && intervalTimer.Enabled && !IsEmergencyStopped)
                {
                    // Using our own DateTime to make sure we don't rely on the local system clock
                    lineage.EntityObject.SetMember("EndTime", DateTimeProvider.Now);
                    lineage.Update();
                }
            }
            finally
            {
                if (taken)
                {
                    System.Threading.Monitor.Exit(lineageUpdateLock);
                }
            }
        }

        #endregion

        public DataContext DataContext { get; private set; }

        /// <summary>
        /// Determines whether all installed signaltrackers are installed in the system
        /// </summary>
        public bool IsAllInstalled { get { return SignalTrackers.All(s => SignalTrackerIsInstalled(s.GetType(), DataContext)); } }

        /// <summary>
        /// Determines whether all installed signaltrackers are running
        /// </summary>
        public bool IsAllRunning { get { return SignalTrackers.All(s => s.IsRunning); } }

        /// <summary>
        /// Returns the names of the installed signaltrackers
        /// </summary>
        public string[] Installed { get { return SignalTrackers.Where(s => SignalTrackerIsInstalled(s.GetType(), DataContext)).Select(st => st.Name).ToArray(); } }

        /// <summary>
        /// Returns the names of the running signaltrackers
        /// </summary>
        public string[] Running { get { return SignalTrackers.Where(s => s.IsRunning).Select(st => st.Name).ToArray(); } }

        private bool paused = false;
        /// <summary>
        /// Names of the trackers that were running when the pause began; only these are restarted
        /// on resume.
        /// </summary>
        private string[] pausedTrackers;

        public bool Paused
        {
            get
            {
                return paused;
            }
            set
            {
                // Setting the same value does nothing. Leaving the pause is refused once emergency
                // stopped, while entering it is always allowed.
                if (paused == value || (IsEmergencyStopped && !value))
                {
                    return;
                }

                paused = value;

                if (paused)
                {
                    // Taken before stopping, because afterwards Running would be empty.
                    pausedTrackers = Running;
                    foreach (var signalTracker in SignalTrackers.Where(st => st.IsRunning))
                    {
                        // Make sure that stopping one signaltracker doesnt prevent others from stopping ...
                        try
                        {
                            signalTracker.Stop();
                        }
                        catch (Exception ex)
                        {
                            Logger.Write(LogLevel.Error, "error while pausing signal tracker {0}: {1}", signalTracker.Name, ex);
                        }
                    }
                }
                else
                {
                    if (pausedTrackers != null && !IsEmergencyStopped)
                    {
                        foreach (var s in pausedTrackers)
                        {
                            var signalTracker = FindSignalTracker(s);
                            if (signalTracker != null)
                            {
                                try
                                {
                                    signalTracker.Start();
                                }
                                catch (Exception ex)
                                {
                                    Logger.Write(LogLevel.Error, "error while starting signal tracker {0}: {1}", signalTracker.Name, ex);
                                }
                            }
                        }
                    }
                }

                // Raised only when the value actually changed.
                OnPropertyChanged("Paused");
            }
        }

        private ServiceHost serviceHost;

        /// <summary>
        /// Starts the remoting service allow other applications to
        /// access signaltracker configurations
        /// </summary>
        public void StartService()
        {
            var addresses = new[] { new Uri(IdentifierHelper.CreatePipeName("SignalTracker.SignalTrackerManager", false)) };
            // Hosting this instance directly needs InstanceContextMode.Single on the class, so all
            // pipe clients share this manager.
            serviceHost = new ServiceHost(this, addresses);
            serviceHost.AddServiceEndpoint(typeof(ISignalTrackerManager), new NetNamedPipeBinding(), "Service");
            serviceHost.Faulted += ServiceHostFaulted;
            serviceHost.Open();       
        }

        /// <summary>
        /// Stops the remoting service
        /// </summary>
        public void StopService()
        {
            // A host in any state other than Opened is left as is and stays referenced.
            if (serviceHost != null && serviceHost.State == CommunicationState.Opened)
            {
                serviceHost.Close();
                serviceHost = null;    
            }
        }

        private void ServiceHostFaulted(object sender, EventArgs e)
        {
            Logger.Write(LogLevel.Error, "SignalTrackerManager ServiceHost has faulted, shutting service host down");
            // Close on a faulted host throws, so a faulted host is aborted instead.
            if (serviceHost.State != CommunicationState.Faulted)
            {
                serviceHost.Close();
            }
            else
            {
                serviceHost.Abort();
            }
            serviceHost = null;
        }

        /// <summary>
        /// Initializes the signaltracker, also fetches a possible
        /// configuration and apply it to the instance of the 
        /// signaltracker.
        /// NOTE! Before calling this method you must have the 
        /// single-datacontext setup. This will not be checked by
        /// this method and may lead to different results.
        /// </summary>
        /// <param name="signalTracker"></param>
        public void Initialize(ISignalTracker signalTracker)
        {
            DataContext.SelectSingle("From S In SignalTracker Where S.SignalTrackerName = @Name Select S", new[] { new QueryParameter("@Name", signalTracker.Name) });

            var config = FetchCurrentConfiguration(signalTracker);

            try
            {
                // Lineage is null when none is recorded, as when startLineageTimer is false.
                signalTracker.Initialize(DataContext, DateTimeProvider, SignalWriteQueue, config, lineage == null ? null : lineage.EntityObject);
            }
                // catch any configuration errors
                // possible causes (non-exhaustive): the configuration does not inherit from the correct base class, wrong file format (pre-TC5.9 SP3)
            catch (Exception)
            {
                // As a fallback, the defaults are written back to the stored row and
                // initialization is retried once. Configure throws for a tracker that is not
                // installed, and a second failure propagates.
                config = signalTracker.CreateDefaultConfigurationObject(DataContext);
                Configure(signalTracker, config);
                signalTracker.Initialize(DataContext, DateTimeProvider, SignalWriteQueue, config, lineage == null ? null : lineage.EntityObject);
            }
        }

        public SignalTrackerBaseConfig FetchCurrentConfiguration(ISignalTracker signalTracker)
        {
            var signaltracker = DataContext.SelectSingle("From S In SignalTracker Where S.SignalTrackerName = @Name Select S", new[] { new QueryParameter("@Name", signalTracker.Name) });
            if (signaltracker == null)
            {
                // The signaltracker isnt installed or hasnt been configured. 
                // create a default configuration
                return signalTracker.CreateDefaultConfigurationObject(DataContext);
            }

            // The default object is built even when a row exists, because its runtime type decides
            // what the stored text is deserialized into.
            var config = signalTracker.CreateDefaultConfigurationObject(DataContext);
            var configType = config.GetType();
            try
            {
                return SignalTrackerBaseConfig.Deserialize(configType, (string) signaltracker.GetMember("Configuration"), DataContext);
            }
            // catch any configuration errors
            // possible causes (non-exhaustive): the configuration does not inherit from the correct base class, wrong file format (pre-TC5.9 SP3)
            catch (Exception)
            {
                // The stored configuration wasnt deserializable, used the new one
                signaltracker.SetMember("Configuration", SignalTrackerBaseConfig.Serialize(config));
                // Unreadable stored settings are overwritten with defaults, so the earlier
                // settings are lost.
                DataContext.SaveObject(signaltracker);

                return config;
            }
        }

        private object lineageUpdateLock = new object();
        private object emergencyStopLock = new object();

        #region IDisposable Members

        private bool disposed;
        private System.Timers.Timer intervalTimer = new System.Timers.Timer();
        private RecurringUpdateHelper lineage;
        private Guid deviceId;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // The lineage timer is disposed on every call, ahead of the disposed check.
            intervalTimer.Dispose();

            // Check to see if Dispose has already been called.
            if (!disposed)
            {
                // If disposing equals true, dispose all managed 
                // and unmanaged resources.
                if (disposing)
                {
                    // Trackers are stopped before the write queue finishes, since they were handed
                    // this queue in Initialize. The service host is closed first.
                    StopService();
                    StopAllSignalTrackers();
                    SignalWriteQueue.FinishWork();
                }
                disposed = true;
            }
        }
        #endregion

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        internal SignalWriteQueue SignalWriteQueue { get; private set; }

        #region Methods

        private ISignalTracker FindSignalTracker(string signalTrackerName)
        {
            // Single throws InvalidOperationException when no tracker, or more than one, has the
            // name. It never returns null.
            return SignalTrackers.Where(s => s.Name.Equals(signalTrackerName)).Single();
        }

        /// <summary>
        /// Restarts the signaltracker after applying a new configuration
        /// </summary>
        public void ConfigureAndRestart(ISignalTracker signalTracker, SignalTrackerBaseConfig config, bool start)
        {
            if (signalTracker.IsRunning)
            {
                // The tracker is stopped before configuring, so if Configure throws it stays
                // stopped.
                signalTracker.Stop();
            }
            Configure(signalTracker, config);
            if (start)
            {
                signalTracker.Start();
            }
        }

        /// <summary>
        /// Restarts the signaltracker after applying a new configuration, if the 
        /// signaltracker is running prior to calling this method.
        /// </summary>
        /// <param name="signalTracker"></param>
        /// <param name="config"></param>
        public void ConfigureAndRestart(ISignalTracker signalTracker, SignalTrackerBaseConfig config)
        {
            // Restarts the tracker only if it was running before.
            ConfigureAndRestart(signalTracker, config, signalTracker.IsRunning);
        }

        /// <summary>
        /// Applys the configuration to the selected signaltracker
        /// </summary>
        /// <param name="signalTracker">The signaltracker to configure</param>
        /// <param name="config">The configuration object to apply</param>
        public void Configure(ISignalTracker signalTracker, SignalTrackerBaseConfig config)
        {
            // Uses the cached installed state, so a row deleted elsewhere still counts as
            // installed.
            if (!IsInstalled(signalTracker))
            {
                throw new InvalidOperationException("SignalTracker is not installed");
            }

            var serializedConfig = SignalTrackerBaseConfig.Serialize(config);

            // Update the database with the new configuration
            EntityObject signaltracker = DataContext.SelectSingle("From S In SignalTracker Where S.SignalTrackerName = @Name Select S", new[] { new QueryParameter("@Name", signalTracker.Name) });
            signaltracker.SetMember("Configuration", serializedConfig);
            // ConfigurationType is cleared, because the type to deserialize into comes from
            // CreateDefaultConfigurationObject when loading.
            signaltracker.SetMember("ConfigurationType", string.Empty);
            DataContext.SaveObject(signaltracker);

            // We already have the config object at this point, so no need to DB-query it
            signalTracker.ConfigurationObject = config;

            return;
        }

        /// <summary>
        /// Installs ALL signaltrackers in the DataContext. Some might have been installed 
        /// prior to this call.
        /// IMPORTANT! This method does NOT check the status of the system, this DataContext 
        /// has to be installed as well as tables for registering the signaltracker group.
        /// </summary>
        [Obsolete]
        public void InstallAllSignalTrackers()
        {
            // The filter runs lazily, one tracker at a time, while Install updates the cache.
            foreach (var signalTracker in SignalTrackers.Where(s => IsInstalled(s) == false))
            {
                Install(signalTracker);
            }
        }

        /// <summary>
        /// Uninstalls the current signaltracker from the datacontext by deleting all
        /// stored entities and references to this tracker.
        /// </summary>
        public void UninstallAllSignalTrackers()
        {
            foreach (var signalTracker in SignalTrackers.Where(s => IsInstalled(s) == true))
            {
                if (signalTracker.IsRunning)
                {
                    // Uninstall throws for a running tracker, so it is stopped first.
                    signalTracker.Stop();
                }
                Uninstall(signalTracker);
            }
        }

        public void StartAllSignalTrackers(bool appStartup)
        {
            foreach (var signalTracker in SignalTrackers)
            {
                if (!IsInstalled(signalTracker))
                {
                    // Missing trackers are installed with their default configuration.
                    Install(signalTracker);
                }
                if (!signalTracker.IsRunning)
                {
                    // At application startup only trackers with Autostart start; any other call
                    // starts every stopped tracker.
                    if (signalTracker.ConfigurationObject.Autostart || !appStartup)
                    {
                        signalTracker.Start();
                    }
                }
            }
        }

        public void StopAllSignalTrackers()
        {
            foreach (var signalTracker in SignalTrackers.Where(s => s.IsRunning))
            {
                try
                {
                    // Failures are logged per tracker, so one failing Stop does not keep the rest
                    // running.
                    signalTracker.Stop();
                }
                catch (Exception ex)
                {
                    Logger.Write(LogLevel.Error, ex);
                }
            }
        }

        /// <summary>
        /// Determines whether the current signaltracker is installed in server
        /// </summary>
        public bool IsInstalled(ISignalTracker signalTracker)
        {
            return SignalTrackerIsInstalled(signalTracker.GetType(), DataContext);
        }

        public void Install(ISignalTracker signalTracker)
        {
            // New rows always start with the tracker's default configuration.
            var config = SignalTrackerBaseConfig.Serialize(signalTracker.CreateDefaultConfigurationObject(DataContext));

            EntityObject entityObject = DataContext.Model.Entities["SYS_SignalTracker"].CreateEntityObject<EntityObject>();
            entityObject.SetMember("SignalTrackerName", signalTracker.Name);
            entityObject.SetMember("SignalTrackerTypeName", signalTracker.GetType().FullName);
            entityObject.SetMember("Configuration", config);
            entityObject.SetMember("ConfigurationType", string.Empty);
            DataContext.SaveObject(entityObject);

            if (DataContext.DataContextType == DataContextType.Server)
            {
                ExecuteSignalTrackerScriptFromResource(signalTracker, signalTracker.GetType().FullName + ".Install.py");
            }

            // The cache is updated last, so if saving or the script fails, the type still counts
            // as not installed.
            if (!signalTrackerInstalledState.ContainsKey(signalTracker.GetType()))
            {
                signalTrackerInstalledState.Add(signalTracker.GetType(), true);
            }
            else
            {
                signalTrackerInstalledState[signalTracker.GetType()] = true;
            }
        }

        public void Uninstall(ISignalTracker signalTracker)
        {
            // Only a stopped tracker can be uninstalled.
            if (signalTracker.IsRunning)
            {
                throw new InvalidOperationException("SignalTracker is running.");
            }

            var entityObject = DataContext.SelectSingle("From S In SignalTracker Where S.SignalTrackerTypeName = @TypeName Select S", new[] { new QueryParameter("@TypeName", signalTracker.GetType().FullName) });
            if (entityObject != null)
            {
                if (entityObject != null)
                {
                    DataContext.DeleteObject(entityObject);
                }
            }

            if (DataContext.DataContextType == DataContextType.Server)
            {
                ExecuteSignalTrackerScriptFromResource(signalTracker, signalTracker.GetType().FullName + ".Uninstall.py");
            }

            // The type is marked not installed even when no row was found.
            if (!signalTrackerInstalledState.ContainsKey(signalTracker.GetType()))
            {
                signalTrackerInstalledState.Add(signalTracker.GetType(), false);
            }
            else
            {
                signalTrackerInstalledState[signalTracker.GetType()] = false;
            }
        }

        private void ExecuteSignalTrackerScriptFromResource(ISignalTracker signalTracker, string resourceName)
        {
            // Base script is always executed for each tracker
            var sb = new StringBuilder();
            // The base script comes from this assembly and goes in front of the tracker's script;
            // both run as one script.
            using (var baseStream = typeof(SignalTrackerManager).Assembly.GetManifestResourceStream(GetType().Namespace + ".Scripts.BaseSignals.py"))
            {
                using (var baseReader = new StreamReader(baseStream))
                {
                    sb.Append(baseReader.ReadToEnd());
                }
            }

            var signalTrackerType = signalTracker.GetType();
            // The tracker's resource must sit in the tracker's own assembly, named by its type's
            // full name. A missing resource gives a null stream, and StreamReader then throws.
            using (var stream = signalTrackerType.Assembly.GetManifestResourceStream(resourceName))
            {
                using (var reader = new StreamReader(stream))
                {
                    sb.Append(reader.ReadToEnd());
                }
            }

            DataContext.ExecuteScript(ExecutionInfo.FromString(sb.ToString()));
        }

        #endregion

        public SignalTrackerBaseConfig GetConfiguration(string signalTrackerName)
        {
            // These service operations resolve names with FindSignalTracker and throw for unknown
            // names.
            return FindSignalTracker(signalTrackerName).ConfigurationObject;
        }

        public SignalTrackerBaseConfig GetDefaultConfiguration(string signalTrackerName)
        {
            return FindSignalTracker(signalTrackerName).CreateDefaultConfigurationObject(DataContext);
        }

        public void SetConfiguration(string signalTrackerName, SignalTrackerBaseConfig config)
        {
            var s = FindSignalTracker(signalTrackerName);
            // Keeps the running state, so a stopped tracker stays stopped after the new
            // configuration.
            ConfigureAndRestart(s, config, s.IsRunning);
        }

        public void Start(string signalTrackerName)
        {
            var s = FindSignalTracker(signalTrackerName);
            if (!s.IsRunning)
            {
                s.Start();
            }
        }

        public void Stop(string signalTrackerName)
        {
            var s = FindSignalTracker(signalTrackerName);
            if (s.IsRunning)
            {
                s.Stop();
            }
        }

        internal void AddSignalTracker(ISignalTracker signalTracker)
        {
            // A new list is built and swapped in, because MEF may have supplied the current
            // sequence as any IEnumerable.
            var signalTrackers = SignalTrackers != null ? new List<ISignalTracker>(SignalTrackers) : new List<ISignalTracker>();
            signalTrackers.Add(signalTracker);
            SignalTrackers = signalTrackers;
            Initialize(signalTracker);
        }

	    #region Emergency Stop

	    /// <summary>
	    /// This is the manager's own clock. It throws on every read while the system clock is
	    /// behind MinDate, and only the first such read triggers the emergency stop. Once the clock
	    /// catches up, reads succeed again, but the stop is not undone.
	    /// </summary>
	    public DateTime Now
	    {
		    get
		    {
				var now = DateTime.Now;
				if (now < MinDate)
				{
					if (!IsEmergencyStopped)
					{
						EmergencyStop(now);
					}

					throw new InvalidOperationException("Timedrift detected.");
				}

				return now;
		    }
	    }

		private IDateTimeProvider DateTimeProvider { get; set; }

		private DateTime MinDate { get; set; }

		private bool IsEmergencyStopped { get; set; }

		private Action<string, string, TextWrapping> ShowError { get; set; }

		/// <summary>
		/// The emergency stop is one-way; nothing in this class clears IsEmergencyStopped.
		/// </summary>
		private void EmergencyStop(DateTime now)
		{
			var taken = false;
			try
			{
				// TryEnter does not wait, so a concurrent caller returns at once and Now still
				// throws for it.
				System.Threading.Monitor.TryEnter(emergencyStopLock, ref taken);
				if (taken && !IsEmergencyStopped)
				{
					// Stop all lineages
					intervalTimer.Enabled = false;

					// Emergency stop the SignalWriteQueue
					SignalWriteQueue.IsEmergencyStopped = true;

					// Set before Paused = true, so the pause can never be lifted afterwards.
					IsEmergencyStopped = true;

					Logger.Write(LogLevel.Error, "Emergency stopped SignalTracker because of invalid time. ({0} {1})", now, MinDate);

					// Pause all signaltrackers and providers
					Paused = true;

					if (ShowError != null)
					{
						var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
						// Resource lookups follow the UI culture. Copying the formatting culture
						// into it makes the message match, and the change stays on this thread.
						System.Threading.Thread.CurrentThread.CurrentUICulture = culture;

						ShowError(Properties.Resources.EmergencyStop_Title,
							string.Format(Properties.Resources.EmergencyStop_Message, now, MinDate),
							TextWrapping.Wrap);
					}
				}
			}
			finally
			{
				if (taken)
				{
					System.Threading.Monitor.Exit(emergencyStopLock);
				}
			}
		}
		#endregion
	}
}
