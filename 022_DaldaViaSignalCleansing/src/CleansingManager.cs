/*
 * Drains queued signals from each installed signal provider in batches, passes each batch through
 * that provider's post-processing element, stores the results and reports the overall time span
 * covered. The constructor composes this instance through the composition catalog, which fills the
 * imported provider list before any run. DoCleansingAsync raises the in-progress flag and runs
 * DoCleansing on a task. DoCleansing takes the lock without waiting, so overlapping calls return
 * at once. CancelAndWait cancels the shared token and blocks until a running pass releases the
 * lock; the token is created only once, so after cancellation every later run returns without
 * work.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.SignalStorage;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Composition;

namespace DaldaVia.SignalCleansing
{
    /// <summary>
    /// A manager that is used for cleansing the data.
    /// </summary>
    public class CleansingManager
    {
        #region Private Constants

        /// <summary>
        /// The amount of signals per batch transaction during cleansing.
        /// </summary>
        private static readonly int CleansingBatchSize = 100;

        #endregion Private Constants

        #region Public Properties

        /// <summary>
        /// Gets a flag indication if a cleansing process is currently in progress.
        /// </summary>
        public bool CleansingInProgress { get; private set; }

        #endregion Public Properties

        #region Private Properties

        /// <summary>
        /// Gets or sets the data-context that is used in the cleansing-manager.
        /// </summary>
        private DataContext DataContext { get; set; }

        /// <summary>
        /// Gets or sets the signal-storage instance to store the cleansed signals with.
        /// </summary>
        private SignalStorageManager SignalStorageManager { get; set; }

        /// <summary>
        /// Gets or sets the cancellation token to cancel any cleansing actions with.
        /// </summary>
        private CancellationTokenSource Cancellation { get; set; }

        /// <summary>
        /// Gets or sets the list of cleansing providers available.
        /// </summary>
        [ImportMany(typeof(SignalProvider))]
        private IEnumerable<SignalProvider> SignalProvider { get; set; }
        

        #endregion Private Properties

        #region Private Fields

        /// <summary>
        /// Held by DoCleansing for a whole run; CancelAndWait waits on it to learn that a run has
        /// ended.
        /// </summary>
        private object lockObject = new object();

        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Constructs a cleansing-manager instance.
        /// </summary>
        /// <param name="dataContext">The data-context to use.</param>
        public CleansingManager(DataContext dataContext)
        {
            this.DataContext = dataContext;
            this.Cancellation = new CancellationTokenSource();
            this.SignalStorageManager = new SignalStorageManager(dataContext);

            var batch = new System.ComponentModel.Composition.Hosting.CompositionBatch();
            AttributedModelServices.AddPart(batch, this);
            // Fills the ImportMany SignalProvider property; without this composition the provider
            // list stays unset and DoCleansing has nothing to enumerate.
            CompositionCatalog.Current.Compose(batch);

            this.CleansingInProgress = false;
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Signals a cancellation and waits until the lock has been acquired again.
        /// </summary>
        public void CancelAndWait()
        {
            this.Cancellation.Cancel();
            // Blocks until a running DoCleansing leaves its finally block and releases the lock.
            lock (lockObject)
            {
                Monitor.Enter(lockObject);
                Monitor.Exit(lockObject);
            }
        }

        /// <summary>
        /// Starts a cleansing task that cleanses all queued data.
        /// </summary>
        public void DoCleansingAsync()
        {
            // Set before the task starts so callers see the run as pending right away; DoCleansing
            // clears it again if it cannot take the lock.
            this.CleansingInProgress = true;
            Task.Factory.StartNew(() => this.DoCleansing()).DebugWriteExceptions();
        }

        /// <summary>
        /// Starts the cleansing process.
        /// </summary>
        public void DoCleansing()
        {
            // Short-circuit: once cancellation is requested the lock is not attempted at all;
            // TryEnter returns false without waiting when another run holds the lock.
            if (this.Cancellation.IsCancellationRequested || !Monitor.TryEnter(this.lockObject))
            {
                // Clears the flag set by DoCleansingAsync when no run is left holding the lock to do so.
                if (Monitor.TryEnter(this.lockObject))
                {
                    this.CleansingInProgress = false;
                    Monitor.Exit(this.lockObject);
                }

                return;
            }

            this.CleansingInProgress = true;

            try
            {
                Logger.Write(LogLevel.Hint, "Cleansing has started.");

                DateTime? minBeginTime = null;
                DateTime? maxEndTime = null;

                // Only providers that report themselves installed in this data context are
                // drained, one after another, in the order the composition supplied them.
                foreach (var p in SignalProvider.Where(s => s.IsInstalled(this.DataContext)))
                {
                    try
                    {
                        var moreSignals = true;
                        do
                        {
                            // Each batch gets its own transaction, so batches committed before a
                            // failure stay stored.
                            this.DataContext.DbClient.BeginTransaction();

                            var signals = p.FetchSignals(this.DataContext, CleansingBatchSize).ToList();
                            Logger.Write(LogLevel.Details, "Source {0} provided {1} signals.", p.GetType().FullName, signals.Count);

                            DateTime? beginTime = null;
                            DateTime? endTime = null;

                            if (signals.Count == 0)
                            {
                                moreSignals = false;
                            }
                            else
                            {
                                // A batch holding only unfinalized signals ends this provider's
                                // loop, as an empty batch does; the base FetchSignals returns
                                // unfinalized signals only once no finalized ones remain, and then
                                // without the size limit.
                                if (signals.All(s => !(bool)s.GetMember("Finalized")))
                                {
                                    moreSignals = false;
                                }

                                var results = p.GetPostProcessingElement().Process(signals).ToList();
                                if (results.Count > 0)
                                {
                                    // The shape of the whole batch is judged from its first
                                    // result: point signals give their span by EventTime, duration
                                    // signals by the earliest BeginTime and latest EndTime,
                                    // skipping nulls. If every such value is null, Min on the
                                    // empty sequence throws and the batch is rolled back.
                                    if (results.First().Entity.Properties.Contains("EventTime"))
                                    {
                                        beginTime = results.Select(s => s.GetMember("EventTime")).Where(e => e != null).Select(e => (DateTime)e).Min();
                                        endTime = results.Select(s => s.GetMember("EventTime")).Where(e => e != null).Select(e => (DateTime)e).Max();
                                    }
                                    else if (results.First().Entity.Properties.Contains("BeginTime") && results.First().Entity.Properties.Contains("EndTime"))
                                    {
                                        beginTime = results.Select(s => s.GetMember("BeginTime")).Where(e => e != null).Select(e => (DateTime)e).Min();
                                        endTime = results.Select(s => s.GetMember("EndTime")).Where(e => e != null).Select(e => (DateTime)e).Max();
                                    }
                                }

                                // Called even when the post-processing element removed every
                                // signal.
                                SignalStorageManager.Store(results);
                            }

                            this.DataContext.DbClient.TryCommitTransaction();

                            // Widens the running span batch by batch, e.g. batches of 10:00–10:30
                            // and then 09:50–10:20 give 09:50–10:30.
                            if (beginTime.HasValue && endTime.HasValue)
                            {
                                if (minBeginTime.HasValue && maxEndTime.HasValue)
                                {
                                    if (beginTime.Value < minBeginTime.Value)
                                    {
                                        minBeginTime = beginTime;
                                    }

                                    if (endTime > maxEndTime)
                                    {
                                        maxEndTime = endTime;
                                    }
                                }
                                else
                                {
                                    minBeginTime = beginTime;
                                    maxEndTime = endTime;
                                }
                            }
                        } while (moreSignals && !Cancellation.IsCancellationRequested);
                    }
                    catch (Exception e)
                    {
                        // An exception in a batch rolls back that batch's transaction and ends
                        // this provider only; the next provider is still processed.
                        this.DataContext.DbClient.TryRollbackTransaction();
                        Logger.Write(LogLevel.Error, e, "Cleansing source {0} encountered exception.", p.GetType().FullName);
                    }

                    // Cancellation is checked only between batches and between providers, so a
                    // batch already in progress always finishes.
                    if (Cancellation.IsCancellationRequested)
                    {
                        break;
                    }
                }

                // Fires only when at least one batch yielded both a begin and an end time; the
                // duration spans from the earliest begin to the latest end across all providers.
                if (minBeginTime.HasValue && maxEndTime.HasValue)
                {
                    DaldaViaApplication.Current.ExecuteService<IApplicationMessageService>(s => s.OnCleansingHasFinished(new Duration(minBeginTime.Value, maxEndTime.Value)));
                }

                Logger.Write(LogLevel.Hint, "Cleansing has finished.");
            }
            finally
            {
                // Runs on success and on exceptions outside the per-provider catch, so the lock is
                // released and the flag cleared either way.
                this.CleansingInProgress = false;
                Monitor.Exit(this.lockObject);
            }
        }

        #endregion Public Methods
    }
}
