#region Usings

using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Localization;
using DaldaVia.Data.Localization.Default;

#endregion

namespace DaldaVia.Data
{
	/// <summary>
	/// A class which provides settings to construct <see cref="DataContext"/> instances.
	/// </summary>
	public class DataContextSettings
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DataContextSettings"/> class.
		/// </summary>
		public DataContextSettings()
		{
			// By default the model is validated, CLR properties are generated, and localizations
			// are prepared.
			this.ValidateModelOnLoad = true;
			this.IsSyncMode = false;
			this.DataContextType = DataContextType.NotSet;
			this.GenerateClrProperties = true;
			// Signatures are required unless a caller turns this on.
			this.AllowUnsignedScripts = false;
			this.Localizer = new DefaultLocalizationManager();
			this.AuditTrailReloadDataOfDeletedObject = true;
			this.PrepareLocalizations = true;
		}

		/// <summary>
		/// Gets or sets the database client to be used.
		/// </summary>
		public DbClient DbClient { get; set; }

		/// <summary>
		/// Gets or sets the database client settings.
		/// </summary>
		public DbClientSettings DbClientSettings { get; set; }

		/// <summary>
		/// Gets or sets the data context type. Only applicable for Sync databases.
		/// </summary>
		/// <value>
		/// The type of the data context.
		/// </value>
		public DataContextType DataContextType { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the model shall be validated on load.
		/// </summary>
		public bool ValidateModelOnLoad { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether missing system objects shall be installed (if enabled by the corresponding EnableModelVersionCheck-flag)..
		/// </summary>
		public bool InstallMissingSystemEntities { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the model version should be checked (if enabled by the corresponding EnableModelVersionCheck-flag).
		/// </summary>
		public bool PerformVersionCheck { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether unsigned scripts are allowed (= bypass script checksum validation and execution).
		/// </summary>
		public bool AllowUnsignedScripts { get; set; }

		/// <summary>
		/// Gets or sets the name localizer.
		/// </summary>
		public NameLocalizer Localizer { get; set; }

		/// <summary>
		/// These certificates are the ones script signatures are checked against when unsigned
		/// scripts are not allowed.
		/// </summary>
		public IEnumerable<X509Certificate2> Certificates { get; set; }

		/// <summary>
		/// True, if datacontext asks database to reload the data if datacontest has to access object which is already deleted.
		/// </summary>
		public bool AuditTrailReloadDataOfDeletedObject { get; set; }

		/// <summary>
		/// Gets or sets the model to be used by the data context.
		/// </summary>
		public Model Model { get; set; }

		/// <summary>
		/// Gets or sets the services the data context hands out through its Services property.
		/// </summary>
		public IServiceProvider Services { get; set; }

		/// <summary>
		/// Gets or sets the environment of the data context this settings shall be used for.
		/// </summary>
		public Environment Environment { get; set; }

		/// <summary>
		/// Gets or sets the original user detail UUID in a user substitution.
		/// </summary>
		public Guid? OriginalUserDetailUuid { get; set; }

		/// <summary>
		/// Gets or sets the original username in a user substitution.
		/// </summary>
		public string OriginalUsername { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether localizations shall be prepared upon entity object creation.
		/// </summary>
		public bool PrepareLocalizations { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether CLR properties shall be generated.
		/// </summary>
		public bool GenerateClrProperties { get; set; }

		/// <summary>
		/// Gets or sets the initialization XAML model stream (used by designer).
		/// </summary>
		internal Stream InitializationXamlModelStream { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the model exists only for Sync purposes.
		/// </summary>
		internal bool IsSyncMode { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether no initial DbClient should be created.
		/// </summary>
		internal bool SkipDbClientCreation { get; set; }

		/// <summary>
		/// A fork shares the parent's model, localizer, environment and installed-batches cache,
		/// and turns off install, version and blob-container steps that the parent has already
		/// done.
		/// </summary>
		public DataContextSettings CloneForFork(DataContext dataContext)
		{
			var clone = Clone();

			clone.PrepareLocalizations = false;
			clone.InitializationXamlModelStream = null;
			clone.InstallMissingSystemEntities = false;
			clone.PerformVersionCheck = false;
			// These changes apply to the cloned DbClientSettings only, so the parent's settings
			// are left untouched. DbClientSettings must not be null here.
			clone.DbClientSettings.EnsureBlobContainerExists = false;
			clone.DbClientSettings.InstallMissingSystemObjects = false;
			clone.DbClientSettings.PerformVersionCheck = false;
			// Sharing the cache keeps the fork from looking up installed batches again.
			clone.DbClientSettings.InstalledBatchesCache = dataContext.DbClient.InstalledBatchesCache;
			clone.Localizer = dataContext.Localizer;
			clone.Model = dataContext.Model;
			clone.Environment = dataContext.Environment;

			return clone;
		}

		/// <summary>
		/// This copy is shallow except for DbClientSettings. DbClient, Model, Certificates and the
		/// XAML stream are shared with the source.
		/// </summary>
		internal DataContextSettings Clone()
		{
			return new DataContextSettings
			{
				AllowUnsignedScripts = this.AllowUnsignedScripts,
				AuditTrailReloadDataOfDeletedObject = this.AuditTrailReloadDataOfDeletedObject,
				Certificates = this.Certificates,
				DataContextType = this.DataContextType,
				DbClient = this.DbClient,
				Environment = this.Environment,
				GenerateClrProperties = this.GenerateClrProperties,
				InitializationXamlModelStream = this.InitializationXamlModelStream,
				InstallMissingSystemEntities = this.InstallMissingSystemEntities,
				IsSyncMode = this.IsSyncMode,
				Localizer = this.Localizer,
				Model = this.Model,
				OriginalUserDetailUuid = this.OriginalUserDetailUuid,
				OriginalUsername = this.OriginalUsername,
				Services = this.Services,
				PerformVersionCheck = this.PerformVersionCheck,
				PrepareLocalizations = this.PrepareLocalizations,
				SkipDbClientCreation = this.SkipDbClientCreation,
				ValidateModelOnLoad = this.ValidateModelOnLoad,
				DbClientSettings = this.DbClientSettings.Clone()
			};
		}
	}
}
