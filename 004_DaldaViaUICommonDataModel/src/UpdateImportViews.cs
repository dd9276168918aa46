/*
 * Refreshes the import log list, the import definition list and the import log form from their
 * current definitions, then stores the generic translations.
 */
using DaldaVia.Data;
using DaldaVia.Data.Install;
using DaldaVia.Data.Localization.Default;
using DaldaVia.UI.Common.DataModel.EntityViews;
using DaldaVia.UI.Common.DataModel.Localization;
using DaldaVia.UI.Common.Version;

namespace DaldaVia.UI.Common.DataModel
{
    [Feature("F7A6A91E-A34A-49B3-A260-B85EACB0747C", "Update import views")]
    public class UpdateImportViews
    {
        [Batch("52F5C233-FA62-4746-AFB8-DB993316214D", BatchMode.UpdateAndInstall)]
        public static void RemoveFilesFromLists(BatchParameters parameters)
        {
            // Despite the batch name, the code here only re-applies the definitions of these three
            // views by name; what changes in them is decided inside UpdateDefinition.
            EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_DefaultImportLogList");
            EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_DefaultImportDefinitionList");
            EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_ImportLogForm");

            // Only the generic key group is written before saving.
            DefaultLocalizer app = DefaultLocalizationManager.GetApplicationLocalizations(parameters.DataContext);
            GenericKeys.SetLocalizations(app);
            DefaultLocalizationManager.SaveDirtyApplicationLocalizations(parameters.DataContext, app);
        }

        public static BatchDelegate[] CreateBatches() => new BatchDelegate[] {
            RemoveFilesFromLists
        };

    }
}
