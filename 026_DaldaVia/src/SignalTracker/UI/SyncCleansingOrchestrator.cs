/*
 * Runs cleansing and synchronization of the tracker process: a sync first cleanses the recorded
 * signals into chunks, then synchronizes. With automatic synchronization on, a sync starts once the
 * settings' interval has passed since the last one; DeferSync (user activity in the desktop UI)
 * moves that moment on. The desktop UI reaches cleansing and signal removal through the WCF pipe
 * SignalTracker.SyncCleansingOrchestrator.
 */
using System;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.SignalCleansing;
using DaldaVia.SignalStorage;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Interfaces;

namespace DaldaVia.SignalTracker.UI
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class SyncCleansingOrchestrator : ISyncCleansingOrchestrator
    {
        /// <summary>
        /// How long the automatic sync waits after user activity when DeferSync names no time.
        /// </summary>
        private static readonly TimeSpan DefaultDeferral = TimeSpan.FromMinutes(1);

        private static readonly TimeSpan CheckInterval = TimeSpan.FromSeconds(10);

        private readonly CleansingManager cleansingManager;
        private readonly SyncManager syncManager;
        private readonly DataContext dataContext;
        private readonly Timer timer;
        private readonly object lockObject = new object();
        private DateTime nextSync;
        private Task syncTask = Task.FromResult(0);
        private ServiceHost serviceHost;

        public SyncCleansingOrchestrator(CleansingManager cleansingManager, SyncManager syncManager, DataContext dataContext)
        {
            this.cleansingManager = cleansingManager;
            this.syncManager = syncManager;
            this.dataContext = dataContext;
            this.nextSync = DateTime.Now + DaldaViaApplication.Current.ApplicationSettings.AutomaticSynchronizationInterval;
            this.timer = new Timer(o => this.SyncWhenDue(), null, CheckInterval, CheckInterval);
        }

        public bool SyncInProgress
        {
            get { return this.syncManager.SyncInProgress || !this.syncTask.IsCompleted; }
        }

        public bool CleansingInProgress
        {
            get { return this.cleansingManager.CleansingInProgress; }
        }

        /// <summary>
        /// Cleanses, then synchronizes, on a background task; does nothing while a sync runs.
        /// </summary>
        public void InitializeSync()
        {
            lock (this.lockObject)
            {
                if (this.SyncInProgress)
                {
                    return;
                }

                this.nextSync = DateTime.Now + DaldaViaApplication.Current.ApplicationSettings.AutomaticSynchronizationInterval;
                this.syncTask = Task.Factory.StartNewWithCulture(() =>
                {
                    this.cleansingManager.DoCleansing();
                    this.syncManager.SyncAsync();
                }).DebugWriteExceptions();
            }
        }

        public bool InitializeCleansing()
        {
            if (this.cleansingManager.CleansingInProgress)
            {
                return false;
            }

            this.cleansingManager.DoCleansingAsync();
            return true;
        }

        public void RemoveSignalsWithinRange(DateTime begin, DateTime end, Guid deviceUuid, Guid entityUuid)
        {
            new SignalStorageManager(this.dataContext).RemoveSignalsWithinRange(begin, end, deviceUuid, entityUuid);
        }

        public void DeferSync(TimeSpan? timeSpan)
        {
            lock (this.lockObject)
            {
                var deferred = DateTime.Now + (timeSpan ?? DefaultDeferral);
                if (deferred > this.nextSync)
                {
                    this.nextSync = deferred;
                }
            }
        }

        public void StartService()
        {
            this.serviceHost = new ServiceHost(this, new Uri(IdentifierHelper.CreatePipeName("SignalTracker.SyncCleansingOrchestrator", false)));
            this.serviceHost.AddServiceEndpoint(typeof(ISyncCleansingOrchestrator), new NetNamedPipeBinding(), "Service");
            this.serviceHost.Open();
        }

        public void StopService()
        {
            if (this.serviceHost != null && this.serviceHost.State == CommunicationState.Opened)
            {
                this.serviceHost.Close();
            }

            this.serviceHost = null;
        }

        /// <summary>
        /// Stops the automatic sync, cancels cleansing and waits for a sync start that is under way.
        /// </summary>
        public void CancelAndWait()
        {
            this.timer.Dispose();
            this.cleansingManager.CancelAndWait();
            try
            {
                this.syncTask.Wait();
            }
            catch (AggregateException)
            {
                // Logged by DebugWriteExceptions.
            }
        }

        private void SyncWhenDue()
        {
            if (DaldaViaApplication.Current.ApplicationSettings.AutomaticSynchronization && DateTime.Now >= this.nextSync)
            {
                this.InitializeSync();
            }
        }
    }
}
