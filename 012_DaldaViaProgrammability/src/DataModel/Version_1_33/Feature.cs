/*
 * Adds a calculated DurationInHours property and the IDuration interface to APP_SickLeave, then
 * refreshes localizations and saves the model. All of this happens only when the entity exists.
 * Each addition is guarded, so parts already present are left alone. CreateBatches exposes the
 * single batch.
 */
namespace DaldaVia.Programmability.DataModel.Version_1_33 {
	using System;
	using System.Linq;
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
	[Feature("66238A76-2024-4126-A8AD-D403FD64CBE3", "Minor changes for 1.33.", false)]
	public class Feature {

		/// <summary>
		/// Adds the interface IDuration to the entity APP_SickLeave
		/// </summary>
		/// <param name="parameters"></param>
		[Batch("D1FCDA52-260E-4694-9B6B-4A175A7A5296", BatchMode.OnceCreateNew, false)]
		public static void AddInterfaceToSickLeave(BatchParameters parameters) {
			var model = parameters.Model;
			var dataContext = parameters.DataContext;
			// A model without APP_SickLeave is left untouched, and nothing is saved.
			if (model.Entities.Contains("APP_SickLeave")) {
				var sickLeaveEntity = model.Entities["APP_SickLeave"];
				if (!sickLeaveEntity.Properties.Contains("DurationInHours")) {
					// The formula multiplies the time span by 24. If the span is measured in days,
					// 08:00 to 14:00 gives 0.25 × 24 = 6 hours.
					sickLeaveEntity.Properties.Add(new CalculatedProperty() {
						Name = "DurationInHours",
						InvariantFriendlyName = "Duration [h]",
						Formula = "(Current.EndTime - Current.BeginTime) * 24",
						ElementGuid = new Guid("9D265EC4-646E-4B3E-A039-7FCDB298EE67"),
						Ownership = Ownership.ApplicationSpecific
					});
				}
				// The interface is found by comparing its full type name string. It is added only
				// when no match exists, so it never appears twice.
				if (sickLeaveEntity.ImplementedInterfaces.FirstOrDefault(i => i.InterfaceTypeName == "DaldaVia.Data.DataModel.IDuration") == null) {
					sickLeaveEntity.AddImplementedInterface("DaldaVia.Data.DataModel.IDuration");
				}
				var localizationElements = DefaultLocalizationManager.GetApplicationLocalizations(dataContext);
				Entities.SetLocalizations(localizationElements);
				DefaultLocalizationManager.SaveDirtyApplicationLocalizations(dataContext, localizationElements);
				// The save sits inside the existence check, so it happens only when the entity was
				// present.
				dataContext.SaveModel(model);
			}
		}

		/// <summary>
		/// Creates the batches for this version.
		/// </summary>
		public static BatchDelegate[] CreateBatches() {
			return new BatchDelegate[] {
				AddInterfaceToSickLeave,
			};
		}
	}
}
