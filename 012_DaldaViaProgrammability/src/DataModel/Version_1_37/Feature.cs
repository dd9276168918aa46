namespace DaldaVia.Programmability.DataModel.Version_1_37 {
	using DaldaVia.UI.Common.Version;
	using DaldaVia.Data;
	using DaldaVia.Data.Install;
	using DaldaVia.Data.DataModel;
	using DaldaVia.Data.DataModel.Actions;
	using DaldaVia.Programmability.DataModel;
	using DaldaVia.Programmability.DataModel.Localization;
	using DaldaVia.Programmability.DataModel.EntityViews;
	#pragma warning disable 162

	/// <summary>
	/// Provides methods that upgrade the solution to a certain version.
	/// </summary>
	[Feature("5BF94E32-77F9-496F-AE7E-6BD5FBCBAB15", "Minor changes for 1.37.", false)]
	public class Feature {

		/// <summary>
		/// Fixes missing links in certain entities.
		/// </summary>
		/// <param name="parameters"></param>
		[Batch("5E6E304B-7FEF-4A1F-A112-18D4F1C014DB", BatchMode.OnceCreateNew, false)]
		public static void FixEntityViews(BatchParameters parameters) {
			var model = parameters.Model;
			var dataContext = parameters.DataContext;
			EntityViewDefinitions.UpdateDefinition(model, "APP_DefaultUserDetailList");
			EntityViewDefinitions.UpdateDefinition(model, "APP_DefaultUserDetailRelationList");
			EntityViewDefinitions.UpdateDefinition(model, "APP_UserDetailForm");
			// The class is named in full because this file imports another EntityViewDefinitions.
			// Without the prefix, the call would bind to the imported class instead.
			DaldaVia.UI.Common.DataModel.EntityViews.EntityViewDefinitions.UpdateDefinition(model, "APP_DefaultEntityViewReportList");
			DaldaVia.UI.Common.DataModel.EntityViews.EntityViewDefinitions.UpdateDefinition(model, "APP_EntityViewReportAdminForm");
			DaldaVia.UI.Common.DataModel.EntityViews.EntityViewDefinitions.UpdateDefinition(model, "APP_EntityViewReportForm");
			// This is set after the view updates and before SaveModel, so it is stored in the same
			// save as the view changes.
			model.Entities["APP_ImportLog"].Properties["APP_ReportFileName"].IsDefaultDisplayProperty = true;
			dataContext.SaveModel(model);
		}

		/// <summary>
		/// Creates the batches for this version.
		/// </summary>
		public static BatchDelegate[] CreateBatches() {
			// The only batch for this version.
			return new BatchDelegate[] {
				FixEntityViews,
			};
		}
	}
}
