/*
 * Settings for one query, which the deserializer reads for its environment and permission
 * handling; the constructor sets defaults, and every flag not assigned there stays false.
 */
using System;
using System.Linq;
using DaldaVia.Common;

namespace DaldaVia.Data.Database
{
    /// <summary>
    /// Query execution settings.
    /// </summary>
    public sealed class SelectSettings
    {
		/// <summary>
		/// Gets/sets the maximum count of rows which will be returned.
		/// </summary>
        public long? MaxRowCount
        {
            get;
            set;
        }

		/// <summary>
		/// Gets/sets the environment which will be used for query execution.
		/// If no environment is given, the environment from the query string will be used.
		/// </summary>
		public Environment Environment
		{
			// Passed to entity creation and permission initialization during deserialization.
			get;
			set;
		}

		/// <summary>
		/// Gets/sets how binary properties which are stored as blobs will be handled.
		/// </summary>
		public BlobHandling BlobHandling
		{
			get;
			set;
		}

		/// <summary>
		/// true if permission evaluation checks are disabled, otherwise false.
		/// </summary>
		public bool IgnorePermissions
		{
			get;
			set;
		}

		/// <summary>
		/// true if permission evaluation checks for members are disabled, otherwise false.
		/// </summary>
		public bool IgnoreMemberPermissions
		{
			// When true, the deserializer gives every returned object write permission instead of
			// evaluating permissions.
			get;
			set;
		}

		/// <summary>
		/// True to skip only the last set evaluation, otherwise false.
		/// This does not have an public API light this <see cref="IgnoreMemberPermissions"/> which will skip all permission checks.
		/// </summary>
		internal bool SkipEveryQuerySetEvaluation
		{
			// Has the same effect as IgnoreMemberPermissions in DeserializeRow: full write
			// permission on every object.
			get;
			set;
		}

		/// <summary>
		/// When set to true, forces the query to include all related objects, ignoring the AUTO INCLUDE definition
		/// </summary>
		public bool IncludeAll { get; set; }

		/// <summary>
		/// When set to true, it will automatically include missing related objects at the end of the query execution
		/// </summary>
		public bool AutoIncludeRelations { get; set; }

		/// <summary>
		/// This should only be deactivated in very special cases
		/// </summary>
		internal bool ApplyOptimization
		{
			get; set;
		}

		/// <summary>
		/// This is required for ensuring that the same objectid which has been read, can be written
		/// without any error. It should only be used in transactions.
		/// </summary>
		internal bool WithUpdateLock
		{
			get; set;
		}


        /// <summary>
        /// Defaults: no row limit, blobs read, no environment override, relations auto-included,
        /// optimization applied and no update lock; IgnoreMemberPermissions,
        /// SkipEveryQuerySetEvaluation and IncludeAll stay false.
        /// </summary>
        public SelectSettings()
        {
            this.MaxRowCount = null;
			// ReadBlobs makes the deserializer fetch blob contents from storage instead of storing
			// blob ids.
			this.BlobHandling = BlobHandling.ReadBlobs;
			this.Environment = null;
			this.IgnorePermissions = false;
			this.AutoIncludeRelations = true;
			this.ApplyOptimization = true;
            this.WithUpdateLock = false;
        }
    }
}
