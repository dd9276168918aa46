/*
 * Adds the sync device status list to the model and stores the entity view translations it needs.
 */
using DaldaVia.Data;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.Data.DataModel.Triggers;
using DaldaVia.Data.Install;
using DaldaVia.Data.Localization.Default;
using DaldaVia.Data.Synchronisation;
using DaldaVia.UI.Common.DataModel.EntityViews;
using DaldaVia.UI.Common.DataModel.Localization;
using DaldaVia.UI.Common.DataModel.Synchronisation;
using DaldaVia.UI.Common.Version;

namespace DaldaVia.UI.Common.DataModel
{
    [Feature("DC2F3E31-E1CE-4836-A190-7DB479D29399", "Update Sync Views")]
    public class SyncViews
    {
        [Batch("90D2E8B9-7D45-41D5-8259-DBAC0812446C", BatchMode.UpdateAndInstall)]
        public static void AddSyncDeviceStatusList(BatchParameters parameters)
        {
            // The list is created first; the translations are then loaded, written and saved
            // through one localizer object, and only the EntityViews key group is applied.
            EntityViewDefinitions.CreateSyncDeviceStatusList(parameters.Model);

            DefaultLocalizer app = DefaultLocalizationManager.GetApplicationLocalizations(parameters.DataContext);
            Localization.EntityViews.SetLocalizations(app);
            DefaultLocalizationManager.SaveDirtyApplicationLocalizations(parameters.DataContext, app);
        }



        /// <summary>
        /// This feature has a single batch, and this array exposes it.
        /// </summary>
        public static BatchDelegate[] CreateBatches() => new BatchDelegate[] {
            AddSyncDeviceStatusList
        };

    }
}
