/*
 * Refreshes the standard and the admin timesheet forms in a single batch. It touches no entity,
 * property or stored record, only the two view definitions that EntityViewDefinitions rebuilds
 * from the model passed in. CreateBatches returns that one batch as the feature's whole list.
 */
using System.Linq;
using DaldaVia.Data.Install;
using DaldaVia.UI.Common.Version;

namespace DaldaVia.Programmability.DataModel.Version_1_75
{
	#region Feature
	/// <summary>
	/// Container class for all version 1.75 batch methods.
	/// </summary>
	[Feature("8A3CD481-5CD8-4032-AEF8-DB4C47B8E3BB", "Features/Fixes for 1.75", false)]
	public class Feature
	{
		#region UpdateTaskFilters
		/// <summary>
		/// The batch method(s) for the UpdateTaskFilters feature for installation or update of the model.
		/// DaldaVia will automatically invoke this method when any entity/property in the UpdateTaskFilters feature is added/changed/removed from the model.
		/// </summary>
		/// <param name="parameters">The batch parameters that are passed by DaldaVia.</param>
        [Batch("06891ECB-28B7-40D2-8133-BFC1AA4D95CD", BatchMode.Once)]
        public static void UpdateTaskFilters(BatchParameters parameters)
        {
            // Both forms are rebuilt one after the other, and each call gets the same model.
            EntityViews.EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_TimesheetForm");
            EntityViews.EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_TimesheetAdminForm");
        }
        #endregion

        public static BatchDelegate[] CreateBatches()
        {
            return new[] { new BatchDelegate(UpdateTaskFilters) };
        }
	}
	#endregion
}
