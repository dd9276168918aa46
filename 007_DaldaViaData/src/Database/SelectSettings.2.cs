namespace DaldaVia.Data.Database
{
    /// <summary>
    /// Settings for a select query.
    /// </summary>
    public sealed class SelectSettings
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SelectSettings"/> class.
        /// </summary>
        public SelectSettings()
        {
            // default values          
            this.MaxRowCount = null;
            // By default blob contents are read, which can make result sets large; choose another
            // mode for lightweight queries.
            this.BlobHandling = BlobHandling.ReadBlobs;
            // A null environment means no specific environment was requested for the query.
            this.Environment = null;
            // Permission checks apply unless this is set internally.
            this.IgnorePermissions = false;

            // Relations are included automatically, and optimization hints are applied unless they
            // are turned off.
            this.AutoIncludeRelations = true;
            this.ApplyOptimization = true;
            // Update lock hints are off by default, so plain reads do not take update locks.
            this.WithUpdateLock = false;
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets the row count which shall be returned by the query.
        /// </summary>
        public long? MaxRowCount
        {
            // A null value means no row limit.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a specifc environment in which the query shall be performed.
        /// </summary>
        public Environment Environment
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the blob handling mode for the query.
        /// </summary>
        public BlobHandling BlobHandling
        {
            get;
            set;
        }
        #endregion Public properties

        #region Internal/Private/Protected properties
        /// <summary>
        /// Gets or sets a value indicating whether the query should be performed without checking permissions.
        /// </summary>
        internal bool IgnorePermissions
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether every query set evaluation should be skipped.
        /// </summary>
        internal bool SkipEveryQuerySetEvaluation
        {
            // This is not set in the constructor and so defaults to false, as IncludeAll does.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether everything should be included.
        /// </summary>
        internal bool IncludeAll
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the query should automatically include relations.
        /// </summary>
        internal bool AutoIncludeRelations
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a flag indicating that the SQL server should apply optimization hints to the query.
        /// </summary>
        internal bool ApplyOptimization
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a flag indicating that the SQL server should apply update lock hints to the query.
        /// </summary>
        internal bool WithUpdateLock
        {
            get;
            set;
        }
        #endregion
    }
}
