/*
 * Holds the 1.20 batch, which adds eight nullable report settings to the global settings entity:
 * one boolean, four text and three numeric properties. Each property is added only when its name
 * is missing, so a rerun adds only what is absent, and the model is saved at the end. No
 * localizations, entity views or stored values are touched here, and none of the new properties
 * gets a default value.
 */
namespace DaldaVia.Programmability.DataModel.Version_1_20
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

	[Feature("3CB032D8-D372-47D6-9D97-B920240BB216", "Minor changes for 1.20.", migrationsOnly: false)]
	public partial class Feature
	{
		/// <summary>
		/// Add reporting settings to the global settings
		/// </summary>
		/// <param name="parameters">Batch parameters</param>
		[Batch(batchGuid: "CD1484C8-9620-488D-9A98-8550E2D7D1C3", mode: BatchMode.Run, installApplicationBatch: false)]
		public static void AddReportingSettingsToGlobalSettings (BatchParameters parameters)
		{
			const string GlobalSettingsEntityName = "APP_GlobalSettings";
			var model = parameters.Model;
			var dataContext = parameters.DataContext;

			// Without the global settings entity nothing is added and the model is not saved.
			if (!model.Entities.Contains(GlobalSettingsEntityName))
			{
				return;
			}

			var globalSettings = model.Entities[GlobalSettingsEntityName];

			#region Add properties to the global settings

			// Each block checks its own name, so a model that already holds some of these settings
			// receives only the rest, each with its fixed element GUID.
			if (!globalSettings.Properties.Contains("APP_ReportingShowFilter"))
			{
				// Unlike the 1.16 boolean setting, this one sets no default expression.
				var reportingShowFilter = new BooleanProperty
				{
					Ownership = Ownership.ApplicationSpecific,
					Name = "APP_ReportingShowFilter",
					InvariantFriendlyName = "APP_ReportingShowFilter",
					IsNullable = true,
					IsDefaultDisplayProperty = false,
					ElementGuid = new Guid("43EAAB23-4078-40B9-B46D-619C85698CE9"),
				};
				globalSettings.Properties.Add(reportingShowFilter);
			}

			if (!globalSettings.Properties.Contains("APP_ReportingPageOrientation"))
			{
				// Page orientation is stored as free text rather than as a numeric or boolean
				// code.
				var reportingPageOrientation = new TextProperty
				{
					Ownership = Ownership.ApplicationSpecific,
					Name = "APP_ReportingPageOrientation",
					InvariantFriendlyName = "APP_ReportingPageOrientation",
					IsNullable = true,
					IsDefaultDisplayProperty = false,
					ElementGuid = new Guid("9DEF20F7-51FC-4260-ABB0-9024B080EC5E"),
				};
				globalSettings.Properties.Add(reportingPageOrientation);
			}

			if (!globalSettings.Properties.Contains("APP_ReportingPageWidth"))
			{
				// Precision 10 with Scale 2 lets page sizes hold two fractional digits, for
				// example 210.25, unlike the whole-number font size below.
				var reportingPageWidth = new NumericProperty
				{
					Ownership = Ownership.ApplicationSpecific,
					Name = "APP_ReportingPageWidth",
					InvariantFriendlyName = "APP_ReportingPageWidth",
					Precision = 10,
					Scale = 2,
					IsNullable = true,
					IsDefaultDisplayProperty = false,
					ElementGuid = new Guid("8A9C5432-009D-4E65-8D49-69017D8DD2BC"),
				};
				globalSettings.Properties.Add(reportingPageWidth);
			}

			// Height matches width in precision, scale and nullability, differing only in name and
			// GUID.
			if (!globalSettings.Properties.Contains("APP_ReportingPageHeight"))
			{
				var reportingPageHeight = new NumericProperty
				{
					Ownership = Ownership.ApplicationSpecific,
					Name = "APP_ReportingPageHeight",
					InvariantFriendlyName = "APP_ReportingPageHeight",
					Precision = 10,
					Scale = 2,
					IsNullable = true,
					IsDefaultDisplayProperty = false,
					ElementGuid = new Guid("72DF2FB9-FCF7-4E6E-A1CE-16F2103C4C06"),
				};
				globalSettings.Properties.Add(reportingPageHeight);
			}

			if (!globalSettings.Properties.Contains("APP_ReportingFontFamily"))
			{
				// Font family is free text; nothing here checks it against a list of fonts.
				var reportingFontFamily = new TextProperty
				{
					Ownership = Ownership.ApplicationSpecific,
					Name = "APP_ReportingFontFamily",
					InvariantFriendlyName = "APP_ReportingFontFamily",
					IsNullable = true,
					IsDefaultDisplayProperty = false,
					ElementGuid = new Guid("FE1495CE-0019-4112-A323-DFDF1D0810CA"),
				};
				globalSettings.Properties.Add(reportingFontFamily);
			}

			if (!globalSettings.Properties.Contains("APP_ReportingFontSize"))
			{
				// Precision 3 with Scale 0 limits the font size to whole numbers of at most three
				// digits, such as 12.
				var reportingFontSize = new NumericProperty
				{
					Ownership = Ownership.ApplicationSpecific,
					Name = "APP_ReportingFontSize",
					InvariantFriendlyName = "APP_ReportingFontSize",
					Precision = 3,
					Scale = 0,
					IsNullable = true,
					IsDefaultDisplayProperty = false,
					ElementGuid = new Guid("C4975924-50C2-4467-8948-B7831BA444A1"),
				};
				globalSettings.Properties.Add(reportingFontSize);
			}

			if (!globalSettings.Properties.Contains("APP_ReportingWrapMode"))
			{
				// Wrap mode is another free-text setting with no default.
				var reportingWrapMode = new TextProperty
				{
					Ownership = Ownership.ApplicationSpecific,
					Name = "APP_ReportingWrapMode",
					InvariantFriendlyName = "APP_ReportingWrapMode",
					IsNullable = true,
					IsDefaultDisplayProperty = false,
					ElementGuid = new Guid("F9B4E97C-7FFD-4F82-A612-73CE6EB39241"),
				};
				globalSettings.Properties.Add(reportingWrapMode);
			}

			if (!globalSettings.Properties.Contains("APP_ReportingMainColor"))
			{
				var reportingMainColor = new TextProperty
				{
					Ownership = Ownership.ApplicationSpecific,
					Name = "APP_ReportingMainColor",
					InvariantFriendlyName = "APP_ReportingMainColor",
					IsNullable = true,
					IsDefaultDisplayProperty = false,
					ElementGuid = new Guid("D9D5FF38-D455-4E58-8DAE-BBC494E32DC0"),
				};
				// The save that follows runs even when every property already existed.
				globalSettings.Properties.Add(reportingMainColor);
			}

			#endregion

			// {B97C82DE-6B47-4E71-BED2-07F6EFFAACED} Save model changes.
			dataContext.SaveModel(model);
		}
	}
}
