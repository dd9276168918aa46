/*
 * Upgrade step that detaches nine entities of the data model from their default relation lists.
 * The batch method takes the model and data context from the batch parameters. For each entity, it
 * clears DefaultRelationListName only while that value still names the matching default list, and
 * then writes the whole model back once. CreateBatches exposes that method as a one-element
 * delegate array. The Feature and Batch attributes carry the identifiers and the upgrade mode
 * under which the step is registered.
 */
using System;
using System.ComponentModel.Composition;

using DaldaVia.UI.Common.Version;
using DaldaVia.Data.Install;
using DaldaVia.Common;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Programmability.DataModel.Version_1_10
{
    /// <summary>
    /// Remove the following lists:
    ///
    /// APP_DefaultWorkingTimeWeightList
    /// APP_DefaultWeeklyHoursOfWorkList
    /// APP_DefaultTimesheetTemplateList
    /// APP_DefaultTemplateQueryList
    /// APP_DefaultSickLeaveList
    /// APP_DefaultOvertimeCorrectionList
    /// APP_DefaultVacationEntitlementList
    /// APP_DefaultLegalHolidayCalendarList
    /// APP_DefaultImportDefinitionList
    /// </summary>
    [Feature("B856CA70-3DCB-435A-9587-EEA56C806BC3", 
             "Remove default relation list.",
              true)]
    public class RemoveDefaultRelationLists
    {

        /// <summary>
        /// Every block follows the same pattern: skip the entity if the model lacks it, and clear
        /// the list name only on an exact match, so an entity pointed at some other list keeps that
        /// choice. For example, APP_SickLeave set to "APP_DefaultSickLeaveList" becomes null, while
        /// APP_SickLeave set to any other list name is left as it is.
        /// </summary>
        [Batch("C2EE75F4-297E-4824-AA95-1D1677F7C4CC",
               BatchMode.Upgrade,
               true)]
        public static void RemoveLists(BatchParameters parameters)
        {
            Model model = parameters.Model;
            var dataContext = parameters.DataContext;

            // Contains is checked before the indexer so that a model without this entity is
            // skipped instead of looked up.
            if (model.Entities.Contains("APP_WorkingTimeWeight"))
            {
                var entity = model.Entities["APP_WorkingTimeWeight"];

                if (entity.DefaultRelationListName == "APP_DefaultWorkingTimeWeightList")
                {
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

                if (entity.DefaultRelationListName == "APP_DefaultImportDefinitionList")
                {
                    entity.DefaultRelationListName = null;
                }
            }

            // The model is saved once after all nine checks, even when none of them changed
            // anything. Running the step again finds the names already null and saves the model
            // unchanged.
            dataContext.SaveModel(model);
        }

        /// <summary>
        /// Returns this feature's single batch as a delegate array, so another batch method would
        /// also have to be added to this array.
        /// </summary>
        public static BatchDelegate[] CreateBatches()
        {
            return new BatchDelegate[] { RemoveLists };
        }
    }
}
