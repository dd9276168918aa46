namespace DaldaVia.Programmability.DataModel.Version_1_26 {
	using System;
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
	[Feature("FBB2F6FE-27D4-4DC7-86F9-5AAE0CE098A5", "Minor changes for 1.26.", false)]
	public class Feature {

		/// <summary>
		/// Adds new validation rule to overtime correction.
		/// </summary>
		/// <param name="parameters"></param>
		[Batch("40411726-B5BD-4C9C-8287-E6DDCCA9FDFB", BatchMode.OnceCreateNew, false)]
		public static void ValidateOvertimeCorrection(BatchParameters parameters) {
			var model = parameters.Model;
			var dataContext = parameters.DataContext;
			// The condition holds only when OvertimeInHours has a value; a null value fails with
			// this message.
			var noEmptyOvertimeCorrection = new ValidationRule() {
				Name = "NoEmptyOvertimeCorrection",
				InvariantFriendlyName = "NoEmptyOvertimeCorrection",
				Condition = "Current.OvertimeInHours <> Null",
				Message = "A value for overtime has to be provided.",
				Ownership = Ownership.ApplicationSpecific,
				ElementGuid = new Guid("836691F5-BACD-4C15-880A-24AF8B2D00B8"),
			};
			// No Contains check: if the rule already exists this Add is not guarded against a
			// duplicate name.
			model.Entities["APP_OvertimeCorrection"].ValidationRules.Add(noEmptyOvertimeCorrection);

			// Add new localizations
			var localizationElements = DefaultLocalizationManager.GetApplicationLocalizations(dataContext);
			Entities.SetLocalizations(localizationElements);
			DefaultLocalizationManager.SaveDirtyApplicationLocalizations(dataContext, localizationElements);

			dataContext.SaveModel(model);
		}

		/// <summary>
		/// Updating source on queries for vacation and overtime.
		/// </summary>
		/// <param name="parameters"></param>
		[Batch("EB23589C-5DBA-4D3D-888F-9DC3EEB357C7", BatchMode.OnceCreateNew, false)]
		public static void PythonSourceVacationAndOvertimeLists(BatchParameters parameters) {
		}

		/// <summary>
		/// Updating source on queries for vacation and overtime.
		/// </summary>
		/// <param name="parameters"></param>
		[Batch("348743FD-BF12-4003-82C5-99DBE5B87E1C", BatchMode.OnceCreateNew, false)]
		public static void PythonSourceVacationAndOvertimeListsShot2(BatchParameters parameters) {
			var model = parameters.Model;
			EntityViewDefinitions.UpdateDefinition(model, "APP_DefaultVacationList");
			EntityViewDefinitions.UpdateDefinition(model, "APP_OvertimePerEffectiveDateList");
			EntityViewDefinitions.UpdateDefinition(model, "APP_TargetActualHoursComparisonList");
			EntityViewDefinitions.UpdateDefinition(model, "APP_VacationPerEffectiveDateList");
			// Only the four named views are updated; other views are left untouched.
			parameters.DataContext.SaveModel(model);
		}

		/// <summary>
		/// Creates the batches for this version.
		/// </summary>
		public static BatchDelegate[] CreateBatches() {
			// The empty batch is still listed so its id is recorded as run; the Shot2 batch
			// carries the actual view updates.
			return new BatchDelegate[] {
				ValidateOvertimeCorrection,
				PythonSourceVacationAndOvertimeLists,
				PythonSourceVacationAndOvertimeListsShot2,
			};
		}
	}
}
