// Stand-in for the Sync Framework orchestrator and provider base: sessions that move change batches between two providers.
using System;

namespace Microsoft.Synchronization
{
    public enum SyncProviderPosition
    {
        Local,
        Remote
    }

    /// <summary>
    /// UploadAndDownload is the value 0: SyncSettings starts from 0 and the sync view (SyncManager),
    /// which sets no order, numbers its steps for an upload followed by a download.
    /// </summary>
    public enum SyncDirectionOrder
    {
        UploadAndDownload,
        Upload,
        Download,
        DownloadAndUpload
    }

    public enum SyncOrchestratorState
    {
        Ready,
        UploadingChanges,
        DownloadingChanges
    }

    public sealed class SyncProviderConfiguration
    {
        public ConflictResolutionPolicy ConflictResolutionPolicy { get; set; }
    }

    /// <summary>
    /// The state of one session between a source and a destination provider.
    /// </summary>
    public sealed class SyncSessionContext
    {
        internal SyncSessionContext()
        {
        }

        /// <summary>
        /// The exception that ended the session, or null while it goes well.
        /// </summary>
        public Exception SyncSessionStatus { get; internal set; }

        /// <summary>
        /// Sessions here run to their end or to an error; none is canceled.
        /// </summary>
        public bool IsCanceled()
        {
            return false;
        }
    }

    /// <summary>
    /// Statistics of a session handed to the destination with each batch.
    /// </summary>
    public sealed class SyncSessionStatistics
    {
        internal SyncSessionStatistics()
        {
        }
    }

    /// <summary>
    /// A provider that syncs by knowledge: as destination it names the batch size and its
    /// knowledge and applies batches; as source it hands out the changes the destination lacks.
    /// </summary>
    public abstract class KnowledgeSyncProvider
    {
        protected KnowledgeSyncProvider()
        {
            Configuration = new SyncProviderConfiguration();
        }

        public SyncProviderConfiguration Configuration { get; private set; }

        public abstract SyncIdFormatGroup IdFormats { get; }

        public abstract void BeginSession(SyncProviderPosition position, SyncSessionContext syncSessionContext);

        public abstract void EndSession(SyncSessionContext syncSessionContext);

        public abstract void GetSyncBatchParameters(out uint batchSize, out SyncKnowledge knowledge);

        public abstract ChangeBatch GetChangeBatch(uint batchSize, SyncKnowledge destinationKnowledge, out object changeDataRetriever);

        public abstract void ProcessChangeBatch(ConflictResolutionPolicy resolutionPolicy, ChangeBatch sourceChanges, object changeDataRetriever, SyncCallbacks syncCallbacks, SyncSessionStatistics sessionStatistics);
    }

    public sealed class SyncOrchestratorStateChangedEventArgs : EventArgs
    {
        internal SyncOrchestratorStateChangedEventArgs(SyncOrchestratorState newState)
        {
            NewState = newState;
        }

        public SyncOrchestratorState NewState { get; private set; }
    }

    public sealed class SyncStagedProgressEventArgs : EventArgs
    {
        internal SyncStagedProgressEventArgs(uint completedWork, uint totalWork)
        {
            CompletedWork = completedWork;
            TotalWork = totalWork;
        }

        /// <summary>
        /// The work done so far in the current session.
        /// </summary>
        public uint CompletedWork { get; private set; }

        public uint TotalWork { get; private set; }
    }

    /// <summary>
    /// Syncs the local and the remote provider: one session per direction (upload sends the
    /// local changes to the remote provider), in the order Direction gives.
    /// </summary>
    public class SyncOrchestrator
    {
        public KnowledgeSyncProvider LocalProvider { get; set; }

        public KnowledgeSyncProvider RemoteProvider { get; set; }

        public SyncDirectionOrder Direction { get; set; }

        public event EventHandler<SyncStagedProgressEventArgs> SessionProgress;

        public event EventHandler<SyncOrchestratorStateChangedEventArgs> StateChanged;

        public void Synchronize()
        {
            bool[] uploads =
                Direction == SyncDirectionOrder.Upload ? new[] { true } :
                Direction == SyncDirectionOrder.Download ? new[] { false } :
                Direction == SyncDirectionOrder.UploadAndDownload ? new[] { true, false } : new[] { false, true };

            try
            {
                foreach (bool upload in uploads)
                {
                    if (upload)
                    {
                        OnStateChanged(SyncOrchestratorState.UploadingChanges);
                        RunSession(LocalProvider, SyncProviderPosition.Local, RemoteProvider, SyncProviderPosition.Remote);
                    }
                    else
                    {
                        OnStateChanged(SyncOrchestratorState.DownloadingChanges);
                        RunSession(RemoteProvider, SyncProviderPosition.Remote, LocalProvider, SyncProviderPosition.Local);
                    }
                }
            }
            finally
            {
                OnStateChanged(SyncOrchestratorState.Ready);
            }
        }

        /// <summary>
        /// Moves batches until the source marks one as the last: the destination names the batch
        /// size and its knowledge, the source answers with the changes, the destination applies
        /// them. A failure is recorded on the session context before both sessions end.
        /// </summary>
        private void RunSession(KnowledgeSyncProvider source, SyncProviderPosition sourcePosition, KnowledgeSyncProvider destination, SyncProviderPosition destinationPosition)
        {
            SyncSessionContext context = new SyncSessionContext();
            source.BeginSession(sourcePosition, context);
            destination.BeginSession(destinationPosition, context);

            try
            {
                SyncSessionStatistics statistics = new SyncSessionStatistics();
                uint completedWork = 0;
                ChangeBatch batch;
                do
                {
                    destination.GetSyncBatchParameters(out uint batchSize, out SyncKnowledge destinationKnowledge);
                    batch = source.GetChangeBatch(batchSize, destinationKnowledge, out object changeDataRetriever);
                    destination.ProcessChangeBatch(destination.Configuration.ConflictResolutionPolicy, batch, changeDataRetriever, new SyncCallbacks(), statistics);

                    uint totalWork = completedWork + batch.RemainingSessionWorkEstimate;
                    completedWork += batch.BatchWorkEstimate;
                    SessionProgress?.Invoke(this, new SyncStagedProgressEventArgs(completedWork, Math.Max(totalWork, completedWork)));
                }
                while (!batch.IsLastBatch);
            }
            catch (Exception ex)
            {
                context.SyncSessionStatus = ex;
                source.EndSession(context);
                destination.EndSession(context);
                throw;
            }

            source.EndSession(context);
            destination.EndSession(context);
        }

        private void OnStateChanged(SyncOrchestratorState newState)
        {
            StateChanged?.Invoke(this, new SyncOrchestratorStateChangedEventArgs(newState));
        }
    }
}
