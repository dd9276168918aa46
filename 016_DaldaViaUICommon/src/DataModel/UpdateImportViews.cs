/*
 * An install batch that re-applies the view definitions for the default import log list, the
 * import definition list and the import log form. It then loads the application localizations,
 * fills in the generic key texts and saves them. CreateBatches exposes this single batch to the
 * installer.
 */
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Localization.Default;
using DaldaVia.UI.Common.DataModel.EntityViews;
using DaldaVia.UI.Common.DataModel.Localization;
using DaldaVia.UI.Common.Version;
using DaldaVia.Data.Install;

namespace DaldaVia.UI.Common.DataModel
{
	[Feature("F7A6A91E-A34A-49B3-A260-B85EACB0747C", "Update import views")]
	public class UpdateImportViews
	{
		[Batch("52F5C233-FA62-4746-AFB8-DB993316214D", BatchMode.Install, false)]
		public static void RemoveFilesFromLists(BatchParameters parameters)
        {
            EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_DefaultImportLogList");
            EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_DefaultImportDefinitionList");
            EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_ImportLogForm");
            var localizer = DefaultLocalizationManager.GetApplicationLocalizations(parameters.DataContext);

            // Fills the loaded localizer in place; nothing is stored until the save call below.
            GenericKeys.SetLocalizations(localizer);

            DefaultLocalizationManager.SaveDirtyApplicationLocalizations(parameters.DataContext, localizer);
        }

        public static BatchDelegate[] CreateBatches()
        {
            return new[] { new BatchDelegate(UpdateImportViews.RemoveFilesFromLists) };
        }
	}
}
