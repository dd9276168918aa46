/*
 * Defines install batches for the 1.51 release. Each batch is tagged with a Batch attribute, and
 * CreateBatches hands them out in a fixed order. Every batch passes a view name from the shared
 * model to EntityViewDefinitions.UpdateDefinition. The first batch also refreshes application
 * localization keys and then saves the model through the batch's data context.
 */
using DaldaVia.Data.Install;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Programmability.DataModel.EntityViews;
using DaldaVia.UI.Common.Version;

namespace DaldaVia.Programmability.DataModel.Version_1_51
{
    [Feature("F06D61F7-8A18-4941-8B93-048433DEB96A", "Features/Fixes for 1.51", false)]
    public class Feature
    {
        [Batch("06292C63-45A5-4B67-9C1A-76AE539C31BB", BatchMode.Immediate, false)]
        public static void TaskWithoutTimesheetsInBudgetaryControlOfTasksList(DaldaVia.Data.Install.BatchParameters parameters)
        {
            var model = parameters.Model;
            var dc = parameters.DataContext;

            EntityViewDefinitions.UpdateDefinition(model, "APP_BudgetaryControlOfTasksList");

            // Localizations are read, updated in memory by GenericKeys.SetLocalizations and then
            // written back. The set step must sit between the read and the save, or the new keys
            // are not part of what gets saved.
            var appLocalized = Data.Localization.Default.DefaultLocalizationManager.GetApplicationLocalizations(dc);
            DaldaVia.Programmability.DataModel.Localization.GenericKeys.SetLocalizations(appLocalized);
            Data.Localization.Default.DefaultLocalizationManager.SaveDirtyApplicationLocalizations(dc, appLocalized);

            // Saves the model after the view update, through the same data context that the
            // localizations used.
            dc.SaveModel(model);
        }

        [Batch("81D96C62-D125-472C-8A2A-D9A4F50CDA20", BatchMode.Immediate, false)]
        public static void UpdateWorkingTimeViolationList(BatchParameters parameters)
        {
            EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_DefaultWorkingTimeViolationList");
        }

        [Batch("{987810C9-A977-4006-801E-A7B6CA38DB88}", BatchMode.Immediate, false)]
        public static void UpdateBudgetaryControlOfProjectsList(BatchParameters parameters)
        {
            EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_BudgetaryControlOfProjectsList");
        }

        public static BatchDelegate[] CreateBatches()
        {
            // The array keeps the three batches in the order they are listed. A batch method left
            // out of this array is not returned by CreateBatches, even if it carries a Batch
            // attribute.
            return new BatchDelegate[]{
                TaskWithoutTimesheetsInBudgetaryControlOfTasksList,
                UpdateWorkingTimeViolationList,
                UpdateBudgetaryControlOfProjectsList
                };
        }

    }
}
