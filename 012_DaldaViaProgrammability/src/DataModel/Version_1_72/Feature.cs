/*
 * Rewrites the revenue formula of the timesheet entity in one batch. The method looks up the
 * entity and its APP_Revenue property. It replaces the formula only when that property is
 * calculated and holds a different formula; in every other case the model stays as it was.
 */
using DaldaVia.Data.Localization.Default;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Triggers;
using DaldaVia.Data.Install;
using DaldaVia.Data;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Programmability.DataModel.Triggers;
using DaldaVia.UI.Common.Version;

namespace DaldaVia.Programmability.DataModel.Version_1_72
{
    #region Feature
    /// <summary>
    /// Container class for all version 1.72 batch methods.
    /// </summary>
    [Feature("969893FF-C0E3-42A1-9873-71F2C658A79D", "Features/Fixes for 1.72", false)]
    public class Feature
    {
        #region UpdateTimesheetRevenue
        /// <summary>
        /// The batch method(s) for the UpdateTimesheetRevenue feature for installation or update of the model.
        /// DaldaVia will automatically invoke this method when any entity/property in the UpdateTimesheetRevenue feature is added/changed/removed from the model.
        /// </summary>
        /// <param name="parameters">The batch parameters that are passed by DaldaVia.</param>
        [Batch("634A81EB-FF11-41A9-A7A8-C7EDC3E693BD", BatchMode.Once)]
        public static void UpdateTimesheetRevenue(BatchParameters parameters)
        {
            var context = parameters.DataContext;
            var model = parameters.Model;
            // When an invoice and a billed hourly rate are both set, the billed rate is used;
            // otherwise billable entries use the actual rate and all others give 0. Example: 2.5
            // hours on an invoiced entry with a billed rate of 80 gives 200. If not invoiced but
            // billable with an actual rate of 60, it gives 150. If not billable, it gives 0.
            var formula = ":Iif(Current.Invoice <> Null And Current.HourlyRateBilled <> Null, Current.DurationInHours * Current.HourlyRateBilled, :Iif(Current.APP_Billable = True, Current.DurationInHours * Current.HourlyRateActual, 0))";

            ModelEntityBase entity;
            ModelProperty property;
            // Both TryGetValue calls must succeed, so a model lacking the entity or the property
            // is left unchanged.
            if (model.Entities.TryGetValue("APP_Timesheet", out entity) && entity.Properties.TryGetValue("APP_Revenue", out property))
            {
                // The as cast yields null for a property of any other type, and the check skips
                // it. The inequality test leaves an already matching formula untouched.
                var calculatedProperty = property as CalculatedProperty;
                if (calculatedProperty != null && calculatedProperty.Formula != formula)
                {
                    calculatedProperty.Formula = formula;
                }
            }
        }
        #endregion

        public static BatchDelegate[] CreateBatches()
        {
            return new[] { new BatchDelegate(UpdateTimesheetRevenue) };
        }
    }
    #endregion
}
