/*
 * Holds the options read by the Sync extension: the server context, the content to sync, the
 * direction, user and device identity, the transaction and initial-sync flags, and optional
 * progress handlers. The constructor defaults to all content, upload only, transactions on, and
 * empty ids.
 */
using Microsoft.Synchronization;
using System;

namespace DaldaVia.Data
{
    public sealed class SyncSettings
    {
        public SyncSettings()
        {
            ServerContext = null;
            SyncContent = Sync.SyncContent.All;
            Order = SyncDirectionOrder.Upload;
            CurrentUserAccountUuid = Guid.Empty;
            // Left empty here; Sync rejects an empty device id, so it must be assigned before the
            // settings are used.
            CurrentDeviceId = Guid.Empty;
            UseTransaction = true;
            IsInitialSync = false;
            StateChangedEventHandler = null;
            ProgressEventHandler = null;
            DaldaViaProgressEventHandler = null;
        }

        public DataContext ServerContext { get; set; }

        public Sync.SyncContent SyncContent { get; set; }

        [CLSCompliant(false)]
        public SyncDirectionOrder Order { get; set; }

        public Guid CurrentUserAccountUuid { get; set; }

        public Guid CurrentDeviceId { get; set; }

        public bool UseTransaction { get; set; }

        public bool IsInitialSync { get; set; }

        #region Sync Progress

        [CLSCompliant(false)]
        public EventHandler<SyncOrchestratorStateChangedEventArgs> StateChangedEventHandler { get; set; }
        
        [CLSCompliant(false)]
        public EventHandler<SyncStagedProgressEventArgs> ProgressEventHandler { get; set; }

        /// <summary>
        /// Gets or sets the DaldaVia sync progress event handler. This is an additional event handler to the <c>SyncStagedProgressEventArgs</c> event handler.
        /// The <c>SyncStagedProgressEventArgs</c> event handler will inform only about currently processed entity, wehereas this custom event contains also
        /// information about the sync direction (uploading or downloading).
        /// </summary>
        /// <value>The daldavia progress event handler.</value>
        public EventHandler<Sync.DaldaViaSyncProgressEventArgs> DaldaViaProgressEventHandler { get; set; }

        #endregion

        #region internal members

        /// <summary>
        /// These internal options are copied onto the SyncSession by Sync; the constructor does not
        /// set them, so they start as false and null.
        /// </summary>
        internal bool SkipChunks { get; set; }
        internal Sync.BlobRetryInfo BlobRetryInfo { get; set; }

        #endregion
    }
}
