/*
 * Moves every SYS_UIModule record from the TimesheetModule type name to the
 * TimesheetCalendarModule type name, saving each record in turn.
 */
using System.Linq;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Database;
using DaldaVia.UI.Common.Version;
using DaldaVia.Data.Install;

namespace DaldaVia.Programmability.DataModel.Version_1_10
{
    /// <summary>
    /// Update module name feature which uses the TimesheetCalendarModule.
    /// </summary>
    [Feature("802CEB34-CEC9-4940-8959-6251FF8EFFB6", "Data Model Internationalization", true)]
    public class UpdateTimesheetModuleNameFeature
    {
        /// <summary>
        /// Update TimesheetModuleName.
        /// </summary>
        /// <param name="parameters"></param>
        [Batch("CC0C4AD9-0A2A-4CBB-B2B1-9E41E9525171", BatchMode.ExecuteAlways, true)]
        public static void UpdateTimesheetModuleName(BatchParameters parameters)
        {
            var modules = parameters.DataContext.Select(@"From S In SYS_UIModule Where S.SYS_UIModuleTypeName = 'DaldaVia.UI.Modules.Timesheet.TimesheetModule' Select S");
            // A null or empty result skips the loop. After a run, the renamed modules no longer
            // match the query, so repeating the batch changes nothing.
            if (modules != null && modules.Count > 0)
            {
                foreach (var module in modules)
                {
                    // Only the type name changes; the other members of the module are not touched.
                    module.SetMember("SYS_UIModuleTypeName", "DaldaVia.UI.Modules.TimesheetCalendar.TimesheetCalendarModule");
                    parameters.DataContext.SaveObject(module);
                }
            }
        }

        /// <summary>
        /// Create batches.
        /// </summary>
        /// <returns></returns>
        public static BatchDelegate[] CreateBatches()
        {
            return new BatchDelegate[] { UpdateTimesheetModuleName };
        }

    }
}
