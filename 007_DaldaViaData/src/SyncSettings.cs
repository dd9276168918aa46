namespace DaldaVia.Data
{
    using System;

    using Microsoft.Synchronization;

    using DaldaVia.Data.Sync;

    /// <summary>
    /// Contains the settings used on Synchromization between two <see cref="DataContext" />
    /// </summary>
    public sealed class SyncSettings
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SyncSettings" /> class.
        /// </summary>
        public SyncSettings()
        {
            // The defaults sync model and data inside a transaction, with empty user and device
            // ids and no handlers.
            this.ServerContext = null;
            this.SyncContent = SyncContent.ModelAndData;
            // Order is set from 0, which is the SyncDirectionOrder member with the underlying
            // value zero.
            this.Order = 0;
            // Guid.Empty stands for no current user; the same holds for CurrentDeviceId below.
            this.CurrentUserAccountUuid = Guid.Empty;
            this.CurrentDeviceId = Guid.Empty;
            // UseTransaction is on by default; turning it off must be done explicitly per sync.
            this.UseTransaction = true;
            // A sync is treated as incremental unless IsInitialSync is set.
            this.IsInitialSync = false;
            // Handlers are plain properties, not events, so assigning one replaces any earlier
            // handler.
            this.StateChangedEventHandler = null;
            this.ProgressEventHandler = null;
            this.DaldaViaProgressEventHandler = null;
        }

        #endregion;

        #region Public Events

        /// <summary>
        /// Triggers the sync state changed.
        /// </summary>
        [CLSCompliant(false)]
        public EventHandler<SyncOrchestratorStateChangedEventArgs> StateChangedEventHandler { get; set; }

        /// <summary>
        /// Triggers the sync progress.
        /// </summary>
        [CLSCompliant(false)]
        public EventHandler<SyncStagedProgressEventArgs> ProgressEventHandler { get; set; }

        /// <summary>
        /// Triggers the sync progress.
        /// </summary>
        public EventHandler<DaldaViaSyncProgressEventArgs> DaldaViaProgressEventHandler { get; set; }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the server context.
        /// </summary>
        /// <value>
        /// The server context.
        /// </value>
        public DataContext ServerContext { get; set; }

        /// <summary>
        /// Gets or sets the sync content.
        /// </summary>
        /// <value>
        /// The sync content.
        /// </value>
        public SyncContent SyncContent { get; set; }

        /// <summary>
        /// Gets or sets the order.
        /// </summary>
        /// <value>
        /// The order.
        /// </value>
        [CLSCompliant(false)]
        public SyncDirectionOrder Order { get; set; }

        /// <summary>
        /// Gets or sets the current user account uuid.
        /// </summary>
        /// <value>
        /// The current user account uuid.
        /// </value>
        public Guid CurrentUserAccountUuid { get; set; }

        /// <summary>
        /// Gets or sets the current device id.
        /// </summary>
        /// <value>
        /// The current device id.
        /// </value>
        public Guid CurrentDeviceId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to use transaction.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [use transaction]; otherwise, <c>false</c>.
        /// </value>
        public bool UseTransaction { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is initial sync.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is initial sync; otherwise, <c>false</c>.
        /// </value>
        public bool IsInitialSync { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to skip tombstone and moving attachment chunks.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [skip chunks]; otherwise, <c>false</c>.
        /// </value>
        internal bool SkipChunks { get; set; }

        /// <summary>
        /// Gets or sets the BLOB retry information.
        /// </summary>
        /// <value>
        /// The BLOB retry information.
        /// </value>
        internal BlobRetryInfo BlobRetryInfo { get; set; }

        #endregion;
    }
}
