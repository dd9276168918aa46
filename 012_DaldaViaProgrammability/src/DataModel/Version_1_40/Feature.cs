/*
 * Updates the stored report definition of one entity-view report, found by a fixed UUID, with the
 * APP_SalesTrend definition from ReportDefinitions. CreateBatches returns that single batch method
 * as a BatchDelegate.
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

namespace DaldaVia.Programmability.DataModel.Version_1_40
{
    [DaldaVia.UI.Common.Version.Feature("94AD5B9D-EE93-4C5B-8B0D-554A8544D2EC", "Features/Fixes for 1.40")]
    public class Feature
    {
        #region Batches for: Updating to 1.40

		[Batch("1182E85B-7CD5-41E1-9441-8B36F6573A12")]
		public static void FixSalesTrendReport(BatchParameters parameters)
        {
			DaldaVia.Data.DataModel.Model model = parameters.Model;
			DataContext dataContext = parameters.DataContext;

			// SelectSingle yields null when no report has this UUID. The guard below then skips
			// the update, so a database without this report is left as it is.
			EntityObject entityViewReport = dataContext.SelectSingle("From R In APP_EntityViewReport Where R.APP_EntityViewReportUuid = @Rid Select R", new[] { new QueryParameter("@Rid", new Guid("662609AE-5C8C-4FAF-AE1F-AEAE13631007")) });
			byte[] definition = null;
			// The && short-circuits, so GetDefinition runs only for an existing report. The bytes
			// are written and saved only when it returns true.
			if (entityViewReport != null && ReportDefinitions.GetDefinition("APP_SalesTrend", out definition))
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
				FixSalesTrendReport
            };
        }

        #endregion
	}
}
