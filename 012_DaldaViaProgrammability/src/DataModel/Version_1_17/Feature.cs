/*
 * Holds the 1.17 batch, which adds two whole-number settings to the global settings entity, fills
 * its default form and list names when they are blank, refreshes localizations and entity views,
 * and saves the model. When a property was newly added, it then writes starting values into the
 * stored settings row. When there is no environment or current user, it briefly disables a write
 * permission and two triggers around that write.
 */
namespace DaldaVia.Programmability.DataModel.Version_1_17
{
	using System;
	using System.Linq;
	using DaldaVia.Common;
	using DaldaVia.Data;
	using DaldaVia.Data.Database;
	using DaldaVia.Data.DataModel;
	using DaldaVia.Data.Install;
	using DaldaVia.Data.Localization.Default;
	using DaldaVia.UI.Common.Version;
	using System.Windows;

	[Feature("A33CE5A5-9FC6-42E3-A7CD-198D10B72D39", "Minor changes for 1.17.", migrationsOnly: false)]
	public partial class Feature
	{
		/// <summary>
		/// Adds APP_ number of items properties to APP_GlobalSettings
		/// </summary>
		/// <param name="parameters">Batch parameters</param>
		[Batch(batchGuid: "4921A339-FE5B-4ACC-9681-BE115B159558", mode: BatchMode.Run, installApplicationBatch: false)]
		public static void GlobalSettingsNumberOfListItems (BatchParameters parameters)
		{
			const string GlobalSettingsEntityName = "APP_GlobalSettings";
			var model = parameters.Model;
			var dataContext = parameters.DataContext;

			if (!model.Entities.Contains(GlobalSettingsEntityName))
			{
				return;
			}

			var globalSettings = model.Entities[GlobalSettingsEntityName];

			// Set when either property is added. It alone decides whether the stored row gets the
			// starting values, so a rerun leaves saved values alone.
			bool needUpdate = false;

			if (!globalSettings.Properties.Contains("APP_NumberOfItemsInLists"))
			{
				needUpdate = true;
				// Precision 10 with Scale 0 makes this a whole-number count.
				var numberOfItemsInLists = new NumericProperty
				{
					Ownership = Ownership.ApplicationSpecific,
					Name = "APP_NumberOfItemsInLists",
					InvariantFriendlyName = "APP_NumberOfItemsInLists",
					Precision = 10,
					Scale = 0,
					IsNullable = true,
					IsDefaultDisplayProperty = false,
					ElementGuid = new Guid("159BA22E-170D-4EF9-8279-0559258A596F"),
				};
				globalSettings.Properties.Add(numberOfItemsInLists);
			}

			if (!globalSettings.Properties.Contains("APP_NumberOfItemsInRelationCells"))
			{
				needUpdate = true;
				var numberOfItemsInRelationCell = new NumericProperty
				{
					Ownership = Ownership.ApplicationSpecific,
					Name = "APP_NumberOfItemsInRelationCells",
					InvariantFriendlyName = "APP_NumberOfItemsInRelationCells",
					Precision = 10,
					Scale = 0,
					IsNullable = true,
					IsDefaultDisplayProperty = false,
					ElementGuid = new Guid("0E70C347-BA67-42F6-A703-0DC8937DA7C5"),
				};
				globalSettings.Properties.Add(numberOfItemsInRelationCell);
			}

			// Existing view names are kept; only null or empty ones get the defaults.
			if(string.IsNullOrEmpty(globalSettings.DefaultFormName))
			{
				globalSettings.DefaultFormName = "APP_GlobalSettingsForm";
			}
			if(string.IsNullOrEmpty(globalSettings.DefaultListName))
			{
				globalSettings.DefaultListName = "APP_DefaultGlobalSettingsList";
			}

			var localizations = DefaultLocalizationManager.GetApplicationLocalizations(dataContext);
			DataModel.Localization.Entities.SetLocalizations(localizations);
			DataModel.Localization.GenericKeys.SetLocalizations(localizations);
			DefaultLocalizationManager.SaveDirtyApplicationLocalizations(dataContext, localizations);

			// Runs after the localization save and before the model save, so the view changes go
			// out with the save below.
			EntityViews.EntityViewDefinitions.CreateEntityViewsThatDoNotExist(model);
			EntityViews.EntityViewDefinitions.UpdateAllChanged(model);

			// {B97C82DE-6B47-4E71-BED2-07F6EFFAACED} Save model changes.
			dataContext.SaveModel(model);

			if (needUpdate)
			{
				// Local system means the data context has no environment, or the environment has
				// no current user; only then are the permission and triggers switched off.
				var isLocalSystem = (dataContext.Environment == null) || (dataContext.Environment.CurrentUser == null);
				if (isLocalSystem)
				{
				    dataContext.Model.Entities["APP_GlobalSettings"].Permissions["APP_GlobalSettingsWrite"].IsDisabled = true;
					dataContext.Model.Entities["APP_GlobalSettings"].Triggers["APP_RefreshEnvironment"].IsDisabled = true;
					dataContext.Model.Entities["APP_GlobalSettings"].Triggers["APP_PreventInsertOrDelete"].IsDisabled = true;
				}

				// When the query yields null, no values are written, but the permission and
				// triggers are still switched back on below.
				var globalSettingObject = dataContext.SelectSingle("From G In APP_GlobalSettings Select G");
				if (globalSettingObject != null)
				{
					//doing it manually because updates will be rejected 
					globalSettingObject.SetMember("APP_NumberOfItemsInLists", 500);
					// Both starting values, 500 list items and 100 relation cell items, are set
					// even if only one property was new. An existing value of the other property
					// is therefore overwritten.
					globalSettingObject.SetMember("APP_NumberOfItemsInRelationCells", 100);
					dataContext.SaveObject(globalSettingObject);
				}

				if (isLocalSystem)
				{
					//revert previous changes
					{
					    // Re-enables the permission and both triggers switched off above, under
					    // the same local-system check.
					    dataContext.Model.Entities["APP_GlobalSettings"].Permissions["APP_GlobalSettingsWrite"].IsDisabled = false;
					    dataContext.Model.Entities["APP_GlobalSettings"].Triggers["APP_RefreshEnvironment"].IsDisabled = false;
					    dataContext.Model.Entities["APP_GlobalSettings"].Triggers["APP_PreventInsertOrDelete"].IsDisabled = false;
					}
				}
			}
		}
	}
}
