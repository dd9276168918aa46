namespace DaldaVia.Programmability.DataModel.Version_1_31 {
	using DaldaVia.UI.Common.Version;
	using DaldaVia.Data;
	using DaldaVia.Data.Install;
	using DaldaVia.Data.DataModel;
	using DaldaVia.Data.DataModel.Actions;
	using DaldaVia.Programmability.DataModel;
	using DaldaVia.Programmability.DataModel.Localization;
	using DaldaVia.Programmability.DataModel.EntityViews;
	using DaldaVia.Data.Localization.Default;

	/// <summary>
	/// Provides methods that upgrade the solution to a certain version.
	/// </summary>
	[Feature("D2D4D7D9-F5E5-4746-B064-E1577707677E", "Minor changes for 1.31.", false)]
	public class Feature {

		/// <summary>
		/// Updates reports as well as folders.
		/// </summary>
		/// <param name="parameters"></param>
		[Batch("D6C839D3-243A-4150-9CE2-8EE58F31ADC1", BatchMode.OnceCreateNew, false)]
		public static void UpdatePythonLists(BatchParameters parameters) {
			var model = parameters.Model;
			var dataContext = parameters.DataContext;
			var localizationElements = DefaultLocalizationManager.GetApplicationLocalizations(dataContext);
			// Localizations are stored separately from the model and saved through their own
			// manager, not by SaveModel.
			Entities.SetLocalizations(localizationElements);
			DefaultLocalizationManager.SaveDirtyApplicationLocalizations(dataContext, localizationElements);
			// Missing views are created first so that UpdateAllChanged also covers them.
			EntityViewDefinitions.CreateEntityViewsThatDoNotExist(model);
			EntityViewDefinitions.UpdateAllChanged(model);
			dataContext.SaveModel(model);
		}

		/// <summary>
		/// Updates reports as well as folders.
		/// </summary>
		/// <param name="parameters"></param>
		[Batch("EB46C4CB-01CA-4B9F-A4B8-021CBCA62A86", BatchMode.OnceCreateNew, false)]
		public static void UpdateDefaultTimeReportList(BatchParameters parameters) {
			var model = parameters.Model;
			var dataContext = parameters.DataContext;
			// Rerunning UpdateAllChanged in a second batch with its own id lets installs that
			// already ran the first batch pick up later view changes.
			EntityViewDefinitions.UpdateAllChanged(model);
			dataContext.SaveModel(model);
		}

		/// <summary>
		/// Creates the batches for this version.
		/// </summary>
		public static BatchDelegate[] CreateBatches() {
			// Both batches run in this order; the second only refreshes changed views.
			return new BatchDelegate[] {
				UpdatePythonLists,
				UpdateDefaultTimeReportList,
			};
		}
	}
}
