/*
 * Regenerates the APP_DefaultTimeReportList entity view, refreshes the application localizations,
 * and then replaces the stored definition of one time report, found by a fixed UUID, with the
 * APP_TimeReport definition. The steps run in that order inside one batch method, which
 * CreateBatches returns as its only delegate. BugFixesInNavCommandsAndTimeReport in the 1.49
 * feature repeats the same view update and report reload.
 */
using System;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Database;
using DaldaVia.Data.Install;
using DaldaVia.UI.Common.Version;
using DaldaVia.Programmability.DataModel.Reports;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Programmability.DataModel.EntityViews;

namespace DaldaVia.Programmability.DataModel.Version_1_46
{
    [DaldaVia.UI.Common.Version.Feature("D5D5EABD-CC52-4825-AAB8-5580EBF178F0", "Features/Fixes for 1.46")]
    public class Feature
    {
        #region Batches for: Updating to 1.46

		[Batch("A01391CF-D7CA-4AF5-BB66-7749FFB28978")]
		public static void DefaultTimeReportList(BatchParameters parameters)
        {
			DaldaVia.Data.DataModel.Model model = parameters.Model;
			DataContext dataContext = parameters.DataContext;

			// Preparation
			EntityViewDefinitions.UpdateDefinition(model, "APP_DefaultTimeReportList");
			
			// Loads the application localizations once. The entity, entity-view, generic-key and
			// navigation-module helpers then write their entries into this one localizer, and it
			// is saved back afterwards, so the save call must stay after all four helpers.
			DaldaVia.Data.Localization.Default.DefaultLocalizer localizer = DaldaVia.Data.Localization.Default.DefaultLocalizationManager.GetApplicationLocalizations(dataContext);
			DaldaVia.Programmability.DataModel.Localization.Entities.SetLocalizations(localizer);
			DaldaVia.Programmability.DataModel.Localization.EntityViews.SetLocalizations(localizer);
			DaldaVia.Programmability.DataModel.Localization.GenericKeys.SetLocalizations(localizer);
			DaldaVia.Programmability.DataModel.Localization.NavigationModuleFriendlyNames.SetNavigationModuleFriendlyNames(localizer);
			DaldaVia.Data.Localization.Default.DefaultLocalizationManager.SaveDirtyApplicationLocalizations(dataContext, localizer);

			// Looks up the time report by a fixed UUID. If the report is missing or GetDefinition
			// returns false, the row is not touched and nothing is saved.
			EntityObject entityViewReport = dataContext.SelectSingle("From R In APP_EntityViewReport Where R.APP_EntityViewReportUuid = @Rid Select R", new[] { new QueryParameter("@Rid", new Guid("7DD35F33-D2C1-49ED-B341-D2C2250E7A49")) });
			byte[] definition = null;
			if (entityViewReport != null && ReportDefinitions.GetDefinition("APP_TimeReport", out definition))
			{
				entityViewReport.SetMember("ReportDefinition", definition);
				dataContext.SaveObject(entityViewReport);
			}
		}
		
        #endregion

        #region All batches

        public static BatchDelegate[] CreateBatches()
        {
            return new BatchDelegate[] {
				DefaultTimeReportList
            };
        }

        #endregion
	}
}
