/*
 * Coordinates database updates. The constructor adjusts the given settings, takes an exclusive
 * lock file for client mirror databases and opens a DbClient. PerformUpdate installs missing
 * system object batches and then system entity batches. PerformModelUpdate installs the features
 * collected from the exported IFeatureProvider instances; its own comment states that the system
 * objects have already been updated by then. Dispose releases the client and the lock file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Database;
using DaldaVia.Data.Install;
using DaldaVia.Common;
using DaldaVia.Data.DataModel.SyncObjects;
using DaldaVia.Data.Sync;
using CPMA = Microsoft.SqlServer.Management.Common;
using SMO = Microsoft.SqlServer.Management.Smo;
using DaldaVia.Data;
using System.Data.SqlServerCe;
using DaldaVia.UI.Common.Composition;
using DaldaVia.Data.Install.Versions;
using System.Threading;
using DaldaVia.UI.Version.Common;

namespace DaldaVia.UI.Common.Version
{
	public class UpdateCoordinator : IDisposable
	{
		/// <summary>
		/// Changes the caller's settings object: both version checks are switched off and, when
		/// application settings exist, the user account id is copied in.
		/// </summary>
		public UpdateCoordinator(DataContextSettings settings)
		{
			settings.PerformVersionCheck = false;
			settings.DbClientSettings.PerformVersionCheck = false;

			if (DaldaViaApplication.Current != null && DaldaViaApplication.Current.ApplicationSettings != null)
				settings.DbClientSettings.UserAccountId = DaldaViaApplication.Current.ApplicationSettings.UserAccountId;

			if (settings.DataContextType == DataContextType.ClientMirrorDatabase)
			{
				SqlCeConnectionStringBuilder cb = new SqlCeConnectionStringBuilder(settings.DbClientSettings.ConnectionString);
				string file = cb.DataSource + ".updatelock";
				try
				{
					// CreateNew throws IOException when the file already exists, which lets the
					// file act as a lock. DeleteOnClose removes the file when the stream is
					// disposed, releasing the lock for the next coordinator.
					this.LockFile = new FileStream(file, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);
				}
				catch(IOException ex)
				{
					Logger.Write(LogLevel.Error, ex, "Could not acquire update lock. Waiting for other update to complete.");
					this.HasEncounteredConcurrentUpdate = true;
					bool dbUpdateNotNecessarry = false;
					int retryCount = 0;
					int pausePerRetry = 2; //Sekunden
					// With 2 seconds per retry, 600 / 2 gives 300 retries, about ten minutes of
					// waiting. If every retry fails, the loop ends with LockFile still null.
					int maxRetries = 600 / pausePerRetry; //10Min
					do
					{
						Thread.Sleep(pausePerRetry * 1000);
						++retryCount;
						try
						{
							this.LockFile = new FileStream(file, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);
							Logger.Write(LogLevel.Information, "Successfully retried acquiring update lock - done waiting.");
							dbUpdateNotNecessarry = true; //nicht notwendig - der Lock kann erworben werden -> kein anderes Update läuft
						}
						catch (IOException exRetry)
						{
							Logger.Write(LogLevel.Information, exRetry, "Retried acquiring update lock.");
						}
					} while (!dbUpdateNotNecessarry && retryCount < maxRetries);
				}
			}
			this.DataContextSettings = settings;
			// DbClient is created only when no concurrent update was seen, that is, when the first
			// lock attempt succeeded or no lock was needed. Otherwise it stays null, even if a
			// later retry took the lock.
			if (!HasEncounteredConcurrentUpdate)
				this.DbClient = DbClient.Create(settings.DbClientSettings);
		}

		/// <summary>
		/// Gibt an ob währen des Updateprozesses ein anderes Initialisieren in der setting-db festgestellt wurde.
		/// </summary>
		public bool HasEncounteredConcurrentUpdate { get; private set; }

		/// <summary>
		/// When set, providers from the DaldaVia.Programmability assembly are left out of
		/// GetFeatures and FeatureCheckRequired.
		/// </summary>
		internal static bool ExcludeDaldaViaProgrammability
		{
			get;
			set;
		}

		DbClient DbClient { get; set; }

		FileStream LockFile { get; set; }

		DataContextSettings DataContextSettings { get; set; }

		/// <summary>
		/// Only an exact lowercase "de" or "en" is kept; anything else, including null or "EN",
		/// becomes "en" with a warning. ToList runs every provider once, so the result can be
		/// enumerated repeatedly without querying the providers again.
		/// </summary>
		public static IEnumerable<Feature> GetFeatures(string dataModelLanguage)
		{
			FeatureProviderParameters parameters = new FeatureProviderParameters();
			if (dataModelLanguage == "de" || dataModelLanguage == "en")
			{
				parameters.DataModelLanguage = dataModelLanguage;
			}
			else
			{
				// Default to "en" if an invalid/unsupported value is passed in.
				parameters.DataModelLanguage = "en";
				Logger.Write(LogLevel.Warning, "Defaulting DataModelLanguage to 'en' during GetFeatures due to provided value '{0}'.", dataModelLanguage);
			}

			return GetProviders().SelectMany(t => t.Value.GetFeatures(parameters)).ToList();
		}

		/// <summary>
		/// Returns true as soon as one provider is exported after any exclusion, without asking it
		/// for features.
		/// </summary>
		public static bool FeatureCheckRequired()
		{
			return GetProviders().Any();
		}

		/// <summary>
		/// Runs in two stages over the same DbClient. First, an InstallationManager on the bare
		/// client installs only the missing system object batches. Then a manager built on a
		/// DataContext rechecks them and installs the system object and entity batches together.
		/// </summary>
		public void PerformUpdate()
		{
			Logger.Write(LogLevel.Information, "Perform update on {0}", this.DataContextSettings.DataContextType);

			// SYSTEM OBJECTS

			// Hole die im Code kompilierten Batches für Systemobjekte.
			IEnumerable<InstallationComponent> systemObjectsCodeComponents = DbClient.GetSystemObjectsInstallationComponents();

			// Hole die im Code kompilierten Batches für Systementitäten.
			IEnumerable<InstallationComponent> systemEntitiesCodeComponents = DataContext.GetSystemEntitiesInstallationComponents();

			// Union der Batches von Systemobjekten und Systementitäten
			var allComponents = systemObjectsCodeComponents.Union(systemEntitiesCodeComponents);


			InstallationManager im = InstallationManager.Create(this.DbClient, null);

			// Hole die im Code kompilierten Batches für Systemobjekte, die nicht in der Datenbank sind.
			IEnumerable<InstallationComponent> missingComponents = im.GetMissingComponents(systemObjectsCodeComponents);

			if (missingComponents.Any())
			{
				Logger.Write(LogLevel.Information, "UpdateCoordinator missing SystemObjects\r\n{0}", string.Join("\r\n", missingComponents.Select(m => m.ComponentUuid.ToString())));
				im.InstallMissingUpdateBatches(systemObjectsCodeComponents);
			}

			// Hole die im Code kompilierten Batches für Systemobjekte, die ggf. nach dem letzten Batch installiert worden sind.
			DataContext con = DataContext.Create(new DataContextSettings()
			{
				DataContextType = this.DataContextSettings.DataContextType,
				DbClient = this.DbClient,
				InstallMissingSystemEntities = false,
				PerformVersionCheck = false,
				AllowUnsignedScripts = true,
			});
			// This second manager also receives the application's data model language, unlike the
			// first.
			im = InstallationManager.Create(con, null, DaldaViaApplication.Current.DataModelLanguage);

			IEnumerable<InstallationComponent> missingComponentsAfterSO = im.GetMissingComponents(systemObjectsCodeComponents);

			// A system object that is still missing is only logged as an error, and the method
			// carries on.
			if (missingComponentsAfterSO.Any())
			{
				Logger.Write(LogLevel.Error, "UpdateCoordinator still missing SytemObjects\r\n{0}", string.Join("\r\n", missingComponentsAfterSO.Select(m => m.ComponentUuid.ToString())));
			}

			// Union drops the components that InstallationComponent's equality treats as
			// duplicates; the deferred union is evaluated again here.
			missingComponents = im.GetMissingComponents(allComponents);

			if (missingComponents.Any())
			{
				Logger.Write(LogLevel.Information, "UpdateCoordinator missing SytemObjects/Entities\r\n{0}", string.Join("\r\n", missingComponents.Select(m => m.ComponentUuid.ToString())));
				// The missing batches are installed with system mode enabled on the context, and
				// system mode is disabled again afterwards.
				con.EnableSystemMode();
				im.InstallMissingUpdateBatches(allComponents);
				con.DisableSystemMode();
			}
		}

		public void PerformModelUpdate()
		{
			PerformModelUpdate(DaldaViaApplication.Current.DataModelLanguage);
		}

		/// <summary>
		/// Features are fetched first. A context type other than ClientMirrorDatabase or
		/// RoutingService throws InvalidOperationException.
		/// </summary>
		public void PerformModelUpdate(string language)
		{
			Logger.Write(LogLevel.Information, "Perform model update");

			IEnumerable<Feature> features = GetFeatures(language);
			// Die SystemObjects wurden schon aktualisiert
			switch (this.DataContextSettings.DataContextType)
			{
				// Synchronisiere zuerst die Mirror-Datenbank mit dem Server um diese mit einem vollem Datenstand zu updaten. Danach installiere die Features
				case DataContextType.ClientMirrorDatabase:
					SyncSettings s = new SyncSettings();
					// First throws if no ApplicationServer connection exists. The sync runs as the
					// server client's user account.
					s.ServerContext = DataContextConnections.Current.First(dcc => dcc.ConnectionType == ConnectionType.ApplicationServer).FullDataContext;
					s.CurrentUserAccountUuid = s.ServerContext.DbClient.UserAccountId;
					s.SyncContent = SyncContent.MandatoryForMirror;
					s.UseTransaction = true;

					s.CurrentDeviceId = DaldaViaApplication.Current.ApplicationSettings.DeviceId;

					DataContext context = DataContext.Create(new DataContextSettings()
					{
						DataContextType = this.DataContextSettings.DataContextType,
						DbClient = this.DbClient,
						InstallMissingSystemEntities = false,
						PerformVersionCheck = false,
						AllowUnsignedScripts = true,
					});

					// The sync and the feature install share one transaction, so a failure in
					// either rolls back both before the exception is rethrown.
					context.DbClient.BeginTransaction();
					try
					{
						context.Sync(s);
						InstallationManager im = InstallationManager.Create(context, null, language);
						im.ActivateAndInstallFeatures(features, ComponentInstallationOptions.None);
						context.DbClient.TryCommitTransaction();
					}
					catch (Exception)
					{
						context.DbClient.RollbackTransaction();
						throw;
					}
					break;
				// Installiere die Features direkt (System Mode muss enabled sein im Context)
				case DataContextType.RoutingService:
					// Unlike the other contexts built here, this one keeps PerformVersionCheck on,
					// and its features install in system mode without a transaction.
					context = DataContext.Create(new DataContextSettings()
					{
						DataContextType = this.DataContextSettings.DataContextType,
						DbClient = this.DbClient,
						InstallMissingSystemEntities = false,
						PerformVersionCheck = true,
						AllowUnsignedScripts = true,
					});

					InstallationManager manager = InstallationManager.Create(context, null, language);
					context.EnableSystemMode();
					manager.ActivateAndInstallFeatures(features);
					context.DisableSystemMode();

					break;
				default:
					throw new InvalidOperationException("Cannot perform update on unknown context type.");
			}
		}

		/// <summary>
		/// Both transaction helpers pass straight to the DbClient, so they depend on the
		/// constructor having created it.
		/// </summary>
		public void BeginTransaction()
		{
			this.DbClient.BeginTransaction();
		}

		public bool TryCommitTransaction()
		{
			return this.DbClient.TryCommitTransaction();
		}

		#region IDisposable Members
		/// <summary>
		/// Disposing the lock stream deletes the lock file, which lets a waiting coordinator
		/// acquire it.
		/// </summary>
		public void Dispose()
		{
			if(this.DbClient != null)
				this.DbClient.Dispose();
			if(this.LockFile != null)
				this.LockFile.Dispose();
		}
		#endregion

		static IEnumerable<System.Lazy<IFeatureProvider>> GetProviders()
		{
			IEnumerable<System.Lazy<IFeatureProvider>> featureProviders = CompositionCatalog.Current.GetExports<IFeatureProvider>();

			// Reading Value creates each provider instance just to check its assembly name, so
			// this filter does not keep the providers lazy.
			if (ExcludeDaldaViaProgrammability)
				featureProviders = featureProviders.Where(p => p.Value.GetType().Assembly.GetName().Name != "DaldaVia.Programmability");

			return featureProviders;
		}
	}
}
