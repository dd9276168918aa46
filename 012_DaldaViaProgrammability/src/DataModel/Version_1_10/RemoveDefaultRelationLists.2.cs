/*
 * Clears the default relation list setting on nine entities of the data model, but only where it
 * still holds that entity's standard list name, and then saves the model once. Each entity goes
 * through the same block. The block skips the entity when the model lacks it; otherwise it
 * compares the current DefaultRelationListName with the matching APP_Default…List name and sets it
 * to null on a match. A differing value is left as it is. On a repeated run the setting is null,
 * which matches no name, so nothing changes.
 */
using DaldaVia.Data.DataModel;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.UI.Common.Version;
using DaldaVia.Data.Install;

namespace DaldaVia.Programmability.DataModel.Version_1_10
{
    /// <summary>
    /// Remove default relation list.
    /// </summary>
    [Feature("B856CA70-3DCB-435A-9587-EEA56C806BC3", "Remove default relation list.", true)]
    public class RemoveDefaultRelationLists
    {
        /// <summary>
        /// Remove lists.
        /// </summary>
        /// <param name="parameters">Feature parameters.</param>
        [Batch("C2EE75F4-297E-4824-AA95-1D1677F7C4CC", BatchMode.ExecuteAlways, true)]
        public static void RemoveLists(BatchParameters parameters)
        {
            Model model = parameters.Model;
            DataContext context = parameters.DataContext;

            if (model.Entities.Contains("APP_WorkingTimeWeight"))
            {
                var entity = model.Entities["APP_WorkingTimeWeight"];
                // String == is an ordinal, case-sensitive comparison, so a name that differs only
                // in letter case is kept.
                if (entity.DefaultRelationListName == "APP_DefaultWorkingTimeWeightList")
                {
                    // Only the entity's setting is cleared; nothing here deletes the list itself.
                    entity.DefaultRelationListName = null;
                }
            }
            if (model.Entities.Contains("APP_WeeklyHoursOfWork"))
            {
                var entity = model.Entities["APP_WeeklyHoursOfWork"];
                if (entity.DefaultRelationListName == "APP_DefaultWeeklyHoursOfWorkList")
                {
                    entity.DefaultRelationListName = null;
                }
            }
            if (model.Entities.Contains("APP_TimesheetTemplate"))
            {
                var entity = model.Entities["APP_TimesheetTemplate"];
                if (entity.DefaultRelationListName == "APP_DefaultTimesheetTemplateList")
                {
                    entity.DefaultRelationListName = null;
                }
            }
            // APP_TemplateQuery is also edited by the batch that adds its APP_Query default, but
            // the two batches change different settings.
            if (model.Entities.Contains("APP_TemplateQuery"))
            {
                var entity = model.Entities["APP_TemplateQuery"];
                if (entity.DefaultRelationListName == "APP_DefaultTemplateQueryList")
                {
                    entity.DefaultRelationListName = null;
                }
            }
            if (model.Entities.Contains("APP_SickLeave"))
            {
                var entity = model.Entities["APP_SickLeave"];
                if (entity.DefaultRelationListName == "APP_DefaultSickLeaveList")
                {
                    entity.DefaultRelationListName = null;
                }
            }
            if (model.Entities.Contains("APP_OvertimeCorrection"))
            {
                var entity = model.Entities["APP_OvertimeCorrection"];
                if (entity.DefaultRelationListName == "APP_DefaultOvertimeCorrectionList")
                {
                    entity.DefaultRelationListName = null;
                }
            }
            if (model.Entities.Contains("APP_VacationEntitlement"))
            {
                var entity = model.Entities["APP_VacationEntitlement"];
                if (entity.DefaultRelationListName == "APP_DefaultVacationEntitlementList")
                {
                    entity.DefaultRelationListName = null;
                }
            }
            if (model.Entities.Contains("APP_LegalHolidayCalendar"))
            {
                var entity = model.Entities["APP_LegalHolidayCalendar"];
                if (entity.DefaultRelationListName == "APP_DefaultLegalHolidayCalendarList")
                {
                    entity.DefaultRelationListName = null;
                }
            }
            if (model.Entities.Contains("APP_ImportDefinition"))
            {
                var entity = model.Entities["APP_ImportDefinition"];
                // APP_DefaultImportDefinitionList is also the list the ImportDefinitions
                // navigation command is configured to open, and clearing this setting does not
                // change that reference.
                if (entity.DefaultRelationListName == "APP_DefaultImportDefinitionList")
                {
                    entity.DefaultRelationListName = null;
                }
            }

            // The model is saved even when no entity was present or nothing matched.
            context.SaveModel(model);

        }

        /// <summary>
        /// Create batches.
        /// </summary>
        /// <returns></returns>
        public static BatchDelegate[] CreateBatches()
        {
            // The array has one element, so RemoveLists is the only batch this feature supplies.
            return new BatchDelegate[] { RemoveLists };
        }
    }
}
