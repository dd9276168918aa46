/*
 * Holds the two 1.16 batches, each tagged with a fixed batch GUID and run mode. The first adds a
 * nullable boolean setting to the global settings entity and stores English and German
 * localizations for it. The second adds a timesheet index on SQL Compact databases only.
 */
namespace DaldaVia.Programmability.DataModel.Version_1_16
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

	[Feature("1339678B-DCD5-4992-B8DC-C2284783BA11", "Minor changes for 1.16.", migrationsOnly: false)]
	public partial class Feature
	{
		/// <summary>
		/// Adds APP_ShowAbsoluteWorkingTimeInCalendar to APP_GlobalSettings
		/// </summary>
		/// <param name="parameters">Batch parameters</param>
		[Batch(batchGuid: "49E2FB4B-F938-4CC4-821B-8CA44CC02B3A", mode: BatchMode.Run, installApplicationBatch: false)]
		public static void GlobalSettingsShowAbsoluteWorkingTimeInCalendar(BatchParameters parameters)
		{
			const string GlobalSettingsEntityName = "APP_GlobalSettings";
			var model = parameters.Model;
			var dataContext = parameters.DataContext;

			// Models without the global settings entity are left untouched.
			if (!model.Entities.Contains(GlobalSettingsEntityName))
			{
				return;
			}

			var globalSettings = model.Entities[GlobalSettingsEntityName];
			// Returning when the property already exists means a repeat run adds nothing and also
			// skips the localization step.
			if(globalSettings.Properties.Contains("APP_ShowAbsoluteWorkingTimeInCalendar"))
			{
				return;
			}

			// The fixed element GUID gives the property the same identity in every model this
			// batch runs on; its default expression is the text False.
			var showAbsoluteWorkingTimeInCalendar = new BooleanProperty
			{
				Ownership = Ownership.ApplicationSpecific,
				Name = "APP_ShowAbsoluteWorkingTimeInCalendar",
				InvariantFriendlyName = "APP_ShowAbsoluteWorkingTimeInCalendar",
				IsNullable = true,
				IsDefaultDisplayProperty = false,
				ElementGuid = new Guid("7CB7C2C8-149C-45B8-A412-A1FAF9563F29"),
				DefaultValueExpression = "False"
			};
			globalSettings.Properties.Add(showAbsoluteWorkingTimeInCalendar);

			#region Add localizations

			// Localizations are loaded and both language helpers write into the global settings
			// entry before the dirty set is saved, so both languages go out in one save.
			var localizations = DefaultLocalizationManager.GetApplicationLocalizations(dataContext);

			DataModel.Localization.Entities_en.SetGlobalSettingsLocalization(localizations.Entities[GlobalSettingsEntityName]);
			DataModel.Localization.Entities_de.SetGlobalSettingsLocalization(localizations.Entities[GlobalSettingsEntityName]);

			DefaultLocalizationManager.SaveDirtyApplicationLocalizations(dataContext, localizations);

			#endregion
		}
		/// <summary>
		/// Adds index for Timesheet.Relation_APP_UserDetail
		/// </summary>
		/// <param name="parameters">Batch parameters</param>
		[Batch(batchGuid: "D6DBF415-98FA-45AB-A039-480830F5F695", mode: BatchMode.Run, installApplicationBatch: false)]
		public static void AddClientTimesheetUserDetailIndex(BatchParameters parameters)
		{
			// Other database clients get no index; the script runs only through the SQL Compact
			// client.
			if(parameters.DataContext.DbClient is SqlCompactDbClient)
			{
				((SqlCompactDbClient)parameters.DataContext.DbClient).ExecuteScript("CREATE INDEX IX_APP_Timesheet_APP_UserDetail ON APP_Timesheet (Relation_APP_UserDetail)");
			}
		}
	}
}
