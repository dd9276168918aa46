/*
 * Runs the 1.80 upgrade as one online batch. The batch adds a nullable boolean break-check setting
 * to the global settings entity and changes the info link of one working-time limit record. It
 * refreshes both affected form definitions, then saves the application localizations that changed.
 */
using System;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Install;
using DaldaVia.Data.Localization;
using DaldaVia.Data.Localization.Default;
using DaldaVia.Programmability.DataModel.Localization;
using DaldaVia.Programmability.DataModel.EntityViews;
using DaldaVia.UI.Common.Version;

namespace DaldaVia.Programmability.DataModel.Version_1_80
{
	[Feature("99E1D73A-6120-4F11-832C-E02AA6D5C574", "Features/Fixes for 1.80", false)]
	public class Feature
	{
		[Batch("4CC13F74-371F-4C5E-9317-38CD740C8C1B", BatchMode.Online, false)]
		public static void FeatureChanges(BatchParameters parameters)
		{
			UpdateGlobalSettings(parameters);
			UpdateCurrentWorkingTimeLimit(parameters);

			// Update DB-based localizations
			var localizer = DefaultLocalizationManager.GetApplicationLocalizations(parameters.DataContext);
			Entities.SetLocalizations(localizer);
			GenericKeys.SetLocalizations(localizer);
			// This runs after both Set calls, so the localization changes they make are part of
			// what gets saved.
			DefaultLocalizationManager.SaveDirtyApplicationLocalizations(parameters.DataContext, localizer);
		}

		public static void UpdateGlobalSettings(BatchParameters parameters)
		{
			const string globalSettingsName = "APP_GlobalSettings";

            var globalSettings = parameters.Model.Entities[globalSettingsName];
            const string propAPP_BreakCheckAllWorkDurationsForBreaksIsActive = "APP_BreakCheckAllWorkDurationsForBreaksIsActive";
            // The property is added only when its name is missing, so running the batch again
            // creates no duplicate.
            if (!globalSettings.Properties.Contains(propAPP_BreakCheckAllWorkDurationsForBreaksIsActive))
            {
                var item = new BooleanProperty
                {
                    Name = propAPP_BreakCheckAllWorkDurationsForBreaksIsActive,
                    ElementGuid = new Guid("95A40489-5FFB-432F-8B6F-F79E983FDCAC"),
                    Ownership = Ownership.ApplicationSpecific,
                    InvariantFriendlyName = "Check all time sheet entries for breaks.",
                    DefaultValueExpression = "False",
                    IsNullable = true
                };
                globalSettings.Properties.Add(item);
            }

            // The form definition is refreshed whether or not the property was just added.
            EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_GlobalSettingsForm");
		}

		public static void UpdateCurrentWorkingTimeLimit(BatchParameters parameters)
		{
			// The record is located by its Code value, so only that one working-time limit is
			// updated.
			var workingTimeLimit2018 = parameters.DataContext.SelectSingle(@"From W In WorkingTimeLimit Where W.Code = 'DefaultAustriaValidFrom201809' Select W");
			workingTimeLimit2018.SetMember("APP_InfoUrl2", "https://www.wko.at/arbeitszeit/uebersicht");
			parameters.DataContext.SaveObject(workingTimeLimit2018);
			EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_WorkingTimeLimitForm");
		}

		public static BatchDelegate[] CreateBatches()
		{
			// FeatureChanges is the only batch. FeatureProviderNG registers this type and this
			// array as its last entry.
			return new BatchDelegate[] { FeatureChanges };
		}
	}
}
