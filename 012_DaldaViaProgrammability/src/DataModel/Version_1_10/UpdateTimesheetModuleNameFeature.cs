/*
 * Upgrade step that moves stored UI module records from the timesheet module type to the timesheet
 * calendar module type. It selects every SYS_UIModule whose type name is the old one, rewrites the
 * type name, and saves each record on its own. CreateBatches exposes the batch.
 */
using System.ComponentModel.Composition;

using DaldaVia.UI.Common.Version;
using DaldaVia.Data.Install;
using DaldaVia.Common;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Programmability.DataModel.Version_1_10
{
    [Feature("802CEB34-CEC9-4940-8959-6251FF8EFFB6",
             "Data Model Internationalization",
             true)]
    public class UpdateTimesheetModuleNameFeature
    {

        [Batch("CC0C4AD9-0A2A-4CBB-B2B1-9E41E9525171",
               BatchMode.Upgrade,
               true)]
        public static void UpdateTimesheetModuleName(BatchParameters parameters)
        {
            string queryString = @"From S In SYS_UIModule Where S.SYS_UIModuleTypeName = 'DaldaVia.UI.Modules.Timesheet.TimesheetModule' Select S";
            var timesheetModule = parameters.DataContext.Select(queryString);

            // A null or empty result skips the loop. Because updated records no longer match the
            // query, running the step again changes nothing.
            if (null != timesheetModule)
            {
                if (timesheetModule.Count > 0)
                {
                    foreach (var item in timesheetModule)
                    {
                        item.SetMember("SYS_UIModuleTypeName", "DaldaVia.UI.Modules.TimesheetCalendar.TimesheetCalendarModule");
                        parameters.DataContext.SaveObject(item);
                    }
                }
            }
        }

        public static BatchDelegate[] CreateBatches()
        {
            return new BatchDelegate[] { UpdateTimesheetModuleName };
        }
    }
}
