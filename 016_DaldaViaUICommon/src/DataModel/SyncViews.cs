/*
 * An install batch that adds the sync device status list view to the model. It then loads the
 * application localizations, fills in the entity view texts and saves them. CreateBatches hands
 * the batch to the installer as a delegate.
 */
using DaldaVia.Data.DataModel;
using DaldaVia.UI.Common.DataModel.EntityViews;
using DaldaVia.UI.Common.Version;
using DaldaVia.UI.Common.DataModel.Localization;
using DaldaVia.Data.Localization.Default;
using DaldaVia.Data.Install;

namespace DaldaVia.UI.Common.DataModel
{
	[Feature("DC2F3E31-E1CE-4836-A190-7DB479D29399", "Update Sync Views")]
	public class SyncViews
	{
		[Batch("90D2E8B9-7D45-41D5-8259-DBAC0812446C", BatchMode.Install, false)]
		public static void AddSyncDeviceStatusList(BatchParameters parameters)
		{
			EntityViewDefinitions.CreateSyncDeviceStatusList(parameters.Model);

			var localizer = DefaultLocalizationManager.GetApplicationLocalizations(parameters.DataContext);

			Localization.EntityViews.SetLocalizations(localizer);

			// Runs after SetLocalizations so that the texts it just wrote are stored; swapping the
			// two steps would save before they exist.
			DefaultLocalizationManager.SaveDirtyApplicationLocalizations(parameters.DataContext, localizer);
		}

		public static BatchDelegate[] CreateBatches()
		{
			return new[] {new BatchDelegate(SyncViews.AddSyncDeviceStatusList), };
		}
	}
}
