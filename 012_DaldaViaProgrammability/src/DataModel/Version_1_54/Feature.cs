/*
 * Defines a single 1.54 install batch that refreshes a fixed set of list and form views, then
 * application localization keys, and finally saves the model. Views go through two helpers: the
 * Programmability EntityViewDefinitions imported by this file, and the fully qualified UI.Common
 * one used for the user-detail role views. CreateBatches returns that one batch.
 */
using DaldaVia.Data.Install;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Programmability.DataModel.EntityViews;
using DaldaVia.UI.Common.Version;

namespace DaldaVia.Programmability.DataModel.Version_1_54
{
    [Feature("A4044B3C-BD70-4325-A0DE-8887A1ECBF9A", "Features/Fixes for 1.54", false)]
    public class Feature
    {
        [Batch("C43545CC-114F-4D64-96BD-347B99152C9C", BatchMode.Immediate, false)]
        public static void ConsiderPropIsHiddenOfUserDetailInFormsAndLists(DaldaVia.Data.Install.BatchParameters parameters)
        {
            var model = parameters.Model;
            var dc = parameters.DataContext;


            // List views come first. Each call gets the shared model and one view name, so adding
            // a view means adding one more line here.
            EntityViewDefinitions.UpdateDefinition(model, "APP_DefaultTimesheetList");
            EntityViewDefinitions.UpdateDefinition(model, "APP_UnbilledTimesheetsList");
            EntityViewDefinitions.UpdateDefinition(model, "APP_DefaultUserDetailList");
            EntityViewDefinitions.UpdateDefinition(model, "APP_UserDetailStatusList");
            EntityViewDefinitions.UpdateDefinition(model, "APP_DefaultVacationList");
            EntityViewDefinitions.UpdateDefinition(model, "APP_DefaultVacationEntitlementList");
            EntityViewDefinitions.UpdateDefinition(model, "APP_DefaultSickLeaveList");
            EntityViewDefinitions.UpdateDefinition(model, "APP_DefaultCompensatoryTimeList");
            EntityViewDefinitions.UpdateDefinition(model, "APP_DefaultOvertimeCorrectionList");
            EntityViewDefinitions.UpdateDefinition(model, "APP_DefaultTimeReportList");
            EntityViewDefinitions.UpdateDefinition(model, "APP_DefaultWorkingTimeViolationList");
            // The role list goes through the UI.Common helper rather than the imported one, so its
            // name must stay on this fully qualified call.
            DaldaVia.UI.Common.DataModel.EntityViews.EntityViewDefinitions.UpdateDefinition(model, "APP_DefaultUserDetailRoleList");

            // Form views follow, again one call per view. The role form comes last and uses the
            // UI.Common helper.
            EntityViewDefinitions.UpdateDefinition(model, "APP_CompensatoryTimeForm");
            EntityViewDefinitions.UpdateDefinition(model, "APP_OvertimeCorrectionForm");
            EntityViewDefinitions.UpdateDefinition(model, "APP_SickLeaveForm");
            EntityViewDefinitions.UpdateDefinition(model, "APP_TimesheetAdminForm");
            EntityViewDefinitions.UpdateDefinition(model, "APP_VacationEntitlementForm");
            EntityViewDefinitions.UpdateDefinition(model, "APP_VacationForm");
            EntityViewDefinitions.UpdateDefinition(model, "APP_WeeklyHoursOfWorkForm");
            DaldaVia.UI.Common.DataModel.EntityViews.EntityViewDefinitions.UpdateDefinition(model, "APP_UserDetailRoleForm");


            // parameters.DataContext is the same object held in dc. Localizations are read,
            // updated by the UI.Common GenericKeys and saved back, in that order.
            var appLocalized = Data.Localization.Default.DefaultLocalizationManager.GetApplicationLocalizations(parameters.DataContext);
            DaldaVia.UI.Common.DataModel.Localization.GenericKeys.SetLocalizations(appLocalized);
            Data.Localization.Default.DefaultLocalizationManager.SaveDirtyApplicationLocalizations(parameters.DataContext, appLocalized);

            // Saving the model last writes all the view changes above in a single save.
            dc.SaveModel(model);
        }

        public static BatchDelegate[] CreateBatches()
        {
            return new BatchDelegate[]{
                ConsiderPropIsHiddenOfUserDetailInFormsAndLists
            };
        }
    } 
}
