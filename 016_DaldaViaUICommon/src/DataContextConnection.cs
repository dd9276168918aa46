/*
 * Builds and holds one data context from a settings factory and runs version and feature checks
 * before the context becomes usable. Initialize is idempotent once a context exists. A
 * caller-supplied VersionCheckFailed handler can repair a failed version check, after which
 * initialization is retried. Internal members expose the concrete DataContext for forks and other
 * full-context work.
 */
using System;
using System.Data.SqlServerCe;
using System.Linq;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Install;

namespace DaldaVia.UI.Common
{
    public class DataContextConnection
    {
        private IDataContext dataContext;

        public string Name { get; set; }

        public string Description { get; set; }

        public Settings CurrentSettings { get; set; }

        public Func<Settings> CreateSettings { get; set; }

        /// <remarks>
        /// Returns true if the supplied action has dealt with the versioncheckfailed exception, otherwise the exception is escalated
        /// interactive: can the operation be user interactive (or not?)
        /// componentStatus receives details about failed version checks, these components may be outdated
        /// initialConfiguration indicates whether we are about to create a new database, or when we upgrade an existing database 
        /// </remarks>
        public Func<DataContextConnection, bool, InstallationComponentStatus, bool, bool> VersionCheckFailed { get; set; }

        public ConnectionType ConnectionType { get; set; }

        /// <summary>
        /// Reading before initialization throws; the setter lets a caller inject any IDataContext,
        /// which also marks the connection initialized.
        /// </summary>
        public IDataContext DataContext
        {
            get
            {
                if (!Initialized)
                    throw new Exception("DataContextConnection has not been initalized.");
                return dataContext;
            }
            set { dataContext = value; }
        }

        public bool Initialized
        {
            get { return dataContext != null; }
        }

        /// <summary>
        /// Returns null when not yet initialized, but throws when initialized with some other
        /// IDataContext implementation.
        /// </summary>
        internal DataContext FullDataContext
        {
            get
            {
                var fullDataContext = dataContext as DataContext;
                if (fullDataContext == null && Initialized)
                {
                    throw new InvalidOperationException("DataContextConnection does not contain the requested (full) DaldaVia.Data.DataContext.");
                }

                return fullDataContext;
            }
        }

        public DataContextConnection Clone()
        {
            // Copies only configuration and callbacks, not the data context or CurrentSettings, so
            // the clone starts uninitialized.
            return new DataContextConnection {ConnectionType = ConnectionType, Description = Description, Name = Name, CreateSettings = CreateSettings, VersionCheckFailed = VersionCheckFailed};
        }

        public bool Initialize(bool interactive = false, bool initialConfiguration = false)
        {
            return Initialize(interactive, initialConfiguration, false);
        }

        public void InitializeOrThrow(bool interactive = false, bool initialConfiguration = false)
        {
            Initialize(interactive, initialConfiguration, true);
        }

        /// <summary>
        /// Returns true at once if a context exists; otherwise it creates one from CreateSettings
        /// and runs the checks. A version failure goes to VersionCheckFailed, and a true answer
        /// retries with initialConfiguration false. Without a handler it logs and returns false
        /// even when throwOnError is set. Other exceptions return false unless throwOnError is set
        /// or the error is a SqlCeException with native error 25035.
        /// </summary>
        public bool Initialize(bool interactive, bool initialConfiguration, bool throwOnError)
        {
            if (dataContext != null)
                return true;
            try
            {
                var settings = CreateSettings();
                CurrentSettings = settings;
                // Set on the shared settings object before the context is created, so creation
                // sees it.
                CurrentSettings.DataContextSettings.AllowUnsignedScripts = true;
                var result = DaldaVia.Data.DataContext.Create(settings.DataContextSettings);

                Feature[] featuresToCheck = null;

                try
                {
                    // Feature checks run only for Automatic and ApplicationClient connections and
                    // are skipped entirely when SkipModelFeatureHandling is set.
                    if (ConnectionType == ConnectionType.Automatic || ConnectionType == ConnectionType.ApplicationClient)
                    {
                        if (!DaldaViaApplication.Current.ApplicationSettings.SkipModelFeatureHandling)
                        {
                            if (Version.UpdateCoordinator.FeatureCheckRequired())
                            {
                                // A null model language falls back to "en".
                                featuresToCheck = Version.UpdateCoordinator.GetFeatures(DaldaViaApplication.Current.DataModelLanguage ?? "en").ToArray();
                                result.PerformFeatureBatchChecks(featuresToCheck);
                            }

                            // Runs even when no feature check was required, in which case
                            // featuresToCheck is still null.
                            result.PerformOptionalBatchChecks(featuresToCheck);
                        }
                    }
                }
                catch (System.Exception)
                {
                    // The half-built context is disposed so a failed check does not leak it; the
                    // outer handlers then see the original exception.
                    result.Dispose();
                    throw;
                }
                dataContext = result;
                return true;
            }
            catch (VersionCheckException versionCheckException)
            {
                Logger.Write(LogLevel.Error, "VersionCheckException while creating data context ({0}): {1}", ConnectionType, versionCheckException);
                if (VersionCheckFailed != null)
                {
                    if (VersionCheckFailed(this, interactive, versionCheckException.InstallationComponentStatus, initialConfiguration))
                    {
                        try
                        {
                            // The retry goes through this same method, so a further version
                            // failure is handled by the inner call; this catch sees only what that
                            // call rethrows.
                            return Initialize(interactive, false, throwOnError);
                        }
                        catch (VersionCheckException vcx)
                        {
                            if (throwOnError) throw;
                            Logger.Write(LogLevel.Error, "VersionCheckException while creating data context ({0}): {1}", ConnectionType, vcx);
                            return false;
                        }
                    }
                    
                    // With a handler that declined, only non-interactive callers asking for
                    // exceptions get the rethrow; the rest fall through to return false.
                    if (throwOnError && !interactive)
                        throw;
                }
                else
                {
                    Logger.Write(LogLevel.Error, "Version check failed and no handler available. ({0})", ConnectionType);
                }
            }
            catch (System.Exception x)
            {
                var sqlCeX = x as SqlCeException;
                if (throwOnError || (sqlCeX != null && sqlCeX.NativeError == 25035))
                    throw;
                Logger.Write(LogLevel.Error, "Exception while creating data context ({0}): {1}", ConnectionType, x);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Does nothing when the context is absent or is not the concrete DataContext.
        /// </summary>
        internal void WithFullDataContext(Action<DataContext> action)
        {
            var fullDataContext = dataContext as DataContext;
            if (fullDataContext != null)
                action(fullDataContext);
        }

        internal DataContextSettings CreateDataContextForkSettings()
        {
            if (!Initialized)
                throw new InvalidOperationException("Connection not yet initialized");

            // Besides the check above, FullDataContext throws if the stored context is not a
            // concrete DataContext.
            return CurrentSettings.DataContextSettings.CloneForFork(FullDataContext);
        }

        public class Settings
        {
            public DataContextSettings DataContextSettings { get; set; }

            public Guid UserAccountUuid { get; set; }

            public bool IsTenantAdmin { get; set; }

        }
    }
}
