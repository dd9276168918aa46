/*
 * Holds the 1.18 batch. It saves refreshed entity localizations and, when the user note form view
 * exists, rebuilds that form's definition and saves the model.
 */
namespace DaldaVia.Programmability.DataModel.Version_1_18
{
	using System;
	using System.Linq;
	using DaldaVia.Common;
	using DaldaVia.Data;
	using DaldaVia.Data.Database;
	using DaldaVia.Data.DataModel;
	using DaldaVia.Data.Install;
	using DaldaVia.Data.Localization.Default;
	using DaldaVia.UI.Common.Version;

	[Feature("9200CB43-3A49-44D3-8374-9745CEB22096", "Minor changes for 1.18.", migrationsOnly: false)]
	public partial class Feature
	{
		/// <summary>
		/// Localize user notes signal form
		/// </summary>
		/// <param name="parameters">Batch parameters</param>
		[Batch(batchGuid: "E49CD875-CDBD-41EC-9D4B-8EF2B04028BD", mode: BatchMode.Run, installApplicationBatch: false)]
		public static void LocalizeUserNoteSignalForm (BatchParameters parameters)
		{
			var dataContext = parameters.DataContext;
			var model = parameters.Model;

			// The localizations are loaded, filled and saved as dirty before the view update, so
			// this step does not depend on the view.
			var localizations = DefaultLocalizationManager.GetApplicationLocalizations(dataContext);
			DataModel.Localization.Entities.SetLocalizations(localizations);
			DefaultLocalizationManager.SaveDirtyApplicationLocalizations(dataContext, localizations);

			// Localizations are saved whether or not the view exists; without the view, the model
			// is neither changed nor saved.
			if (model.EntityViews.Contains("APP_UserNoteForm"))
			{
				EntityViews.EntityViewDefinitions.UpdateDefinition(model, "APP_UserNoteForm");
				dataContext.SaveModel(model);
			}
		}
	}
}
