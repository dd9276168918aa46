/*
 * Two upgrade batches adjust import entities. One adds a boolean test-import flag to the import
 * log and refreshes its default list. The other points the import definition at a fixed default
 * form. Neither batch changes an entity that is missing from the model, and the flag is added only
 * when absent.
 */
using DaldaVia.Common.Security;
using DaldaVia.Data.Localization.Default;
using DaldaVia.Data.Localization.Helpers;
using DaldaVia.UI.Common.DataModel.EntityViews;
using DaldaVia.UI.Common.DataModel.Localization;
using DaldaVia.UI.Common.Version;

namespace DaldaVia.UI.Common.DataModel
{
	using DaldaVia.Data;
	using DaldaVia.Data.DataModel;
	using DaldaVia.Data.Install;

	[Feature("0FE712FC-4E7E-4709-A5EA-8595894F40EB", "Adds APP_IsTestImport to ImportLog entity", true)]
	public class ImporterIsTestImport
	{

		#region Methods

		[Batch("D8C17787-46FE-4A5A-9009-76ADD10A66DE", BatchMode.Upgrade, true)]
		public static void CreateIsTestImport(BatchParameters parameters)
		{
			ModelEntityBase importlogEntity;
			// When APP_ImportLog is missing, the property step is skipped, but the list definition
			// and localizations are still updated.
			if (parameters.Model.Entities.TryGetValue("APP_ImportLog", out importlogEntity))
			{
				if (!importlogEntity.Properties.Contains("APP_IsTestImport"))
				{
					// New import log rows default to True through the expression; the property is
					// nullable and is not a display property.
					var importlogproperty = new DaldaVia.Data.DataModel.BooleanProperty()
					{
						Name = "IsTestImport", InvariantFriendlyName = "IsTestImport", DefaultValueExpression = "True", IsDefaultDisplayProperty = false,
						Ownership = Ownership.Application, IsNullable = true, ElementGuid = new System.Guid("3CA5FAD6-1358-47C2-992B-6D2245784C43"),
					};

					importlogEntity.Properties.Add(importlogproperty);
				}
			}

			EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_DefaultImportLogList");

			var localizer = DefaultLocalizationManager.GetApplicationLocalizations(parameters.DataContext);
			Entities.SetLocalizations(localizer);
			DefaultLocalizationManager.SaveDirtyApplicationLocalizations(parameters.DataContext, localizer);
		}


		[Batch("313584E5-7CB6-462E-A681-D1F3E6F304D1", BatchMode.Upgrade, true)]
		public static void SetDefaultFormNameOnImportDefinition(BatchParameters parameters)
		{
			ModelEntityBase importDefinitionEntity;
			if (parameters.Model.Entities.TryGetValue("APP_ImportDefinition", out importDefinitionEntity))
			{
				// Assigns only when the name differs, so a model already using this form is left
				// untouched.
				if (importDefinitionEntity.DefaultFormName != "DaldaVia.UI.Import.ImportDefinitionView")
				{
					importDefinitionEntity.DefaultFormName = "DaldaVia.UI.Import.ImportDefinitionView";
				}
			}
		}

		public static BatchDelegate[] CreateBatches()
		{
			return new BatchDelegate[]
			{
				new BatchDelegate(CreateIsTestImport),
				new BatchDelegate(SetDefaultFormNameOnImportDefinition),
			};
		}

		#endregion Methods
	}
}
