/*
 * Fills in English display strings for the application's entity views inside a localizer supplied
 * by the caller. Each statement looks up a view by its APP_-prefixed key in target.EntityViews and
 * stores a string under the language key held in Lang. For two role lists it also reaches into
 * their APP_ReadPermission entry to set a permission name and a denial message. The code only
 * writes to the target's maps, reads nothing back and returns nothing, so a second call writes the
 * same strings again.
 */
using DaldaVia.Data.Localization.Default;

namespace DaldaVia.Programmability.DataModel.Localization
{
    public static class EntityViews_en
    {
        /// <summary>
        /// Every string below is stored under this one language key, so all entries from this class
        /// land in the same slot of each FriendlyName and ErrorMessage map.
        /// </summary>
        static readonly string Lang = "en";

        /// <summary>
        /// Runs as one straight sequence of indexer assignments with no checks or branches. If any
        /// lookup throws, the sequence stops there: the entries before it stay written and the ones
        /// after it are not set.
        /// </summary>
        public static void SetLocalizations(DefaultLocalizer target)
        {
            // Most entries follow one pattern, where the display name is the view key with its
            // APP_ prefix removed. For example, APP_BudgetaryControlOfProjectsList becomes
            // BudgetaryControlOfProjectsList.
            target.EntityViews["APP_BudgetaryControlOfProjectsList"].FriendlyName[Lang] = "BudgetaryControlOfProjectsList";

            target.EntityViews["APP_BudgetaryControlOfTasksList"].FriendlyName[Lang] = "BudgetaryControlOfTasksList";

            // Some forms get spaced words instead of the bare key. Here APP_CompensatoryTimeForm
            // shows as Compensatory Time Form, and the country and customer forms below are
            // handled the same way.
            target.EntityViews["APP_CompensatoryTimeForm"].FriendlyName[Lang] = "Compensatory Time Form";

            target.EntityViews["APP_CountryForm"].FriendlyName[Lang] = "Country Form";

            target.EntityViews["APP_CreateInvoiceParameterForm"].FriendlyName[Lang] = "CreateInvoiceParameterForm";

            target.EntityViews["APP_CustomerForm"].FriendlyName[Lang] = "Customer Form";

            target.EntityViews["APP_DefaultCompensatoryTimeList"].FriendlyName[Lang] = "DefaultCompensatoryTimeList";

            target.EntityViews["APP_DefaultCountryList"].FriendlyName[Lang] = "DefaultCountryList";

            target.EntityViews["APP_DefaultCustomerList"].FriendlyName[Lang] = "DefaultCustomerList";

            target.EntityViews["APP_DefaultCustomerRelationList"].FriendlyName[Lang] = "DefaultCustomerRelationList";

            target.EntityViews["APP_DefaultDepartmentList"].FriendlyName[Lang] = "DefaultDepartmentList";

            target.EntityViews["APP_DefaultEntityViewReportList"].FriendlyName[Lang] = "DefaultEntityViewReportList";

            target.EntityViews["APP_DefaultFormattingProfileList"].FriendlyName[Lang] = "DefaultFormattingProfileList";

            // Unlike its neighbours, this display name is the full key with the APP_ prefix kept.
            // APP_GlobalSettingsForm and APP_DefaultCultureInfoList are set the same way further
            // down.
            target.EntityViews["APP_DefaultGlobalSettingsList"].FriendlyName[Lang] = "APP_DefaultGlobalSettingsList";

            target.EntityViews["APP_DefaultImportDefinitionList"].FriendlyName[Lang] = "DefaultImportDefinitionList";

            target.EntityViews["APP_DefaultImportLogList"].FriendlyName[Lang] = "DefaultImportLogList";

            target.EntityViews["APP_DefaultInvoiceList"].FriendlyName[Lang] = "DefaultInvoiceList";

            target.EntityViews["APP_DefaultLegalHolidayCalendarList"].FriendlyName[Lang] = "DefaultLegalHolidayCalendarList";

            target.EntityViews["APP_DefaultLegalHolidayList"].FriendlyName[Lang] = "DefaultLegalHolidayList";

            target.EntityViews["APP_DefaultMeansOfTransportList"].FriendlyName[Lang] = "DefaultMeansOfTransportList";

            target.EntityViews["APP_DefaultOvertimeCorrectionList"].FriendlyName[Lang] = "DefaultOvertimeCorrectionList";

            target.EntityViews["APP_DefaultProjectList"].FriendlyName[Lang] = "DefaultProjectList";

            target.EntityViews["APP_DefaultProjectRelationList"].FriendlyName[Lang] = "DefaultProjectRelationList";

            target.EntityViews["APP_DefaultSickLeaveList"].FriendlyName[Lang] = "DefaultSickLeaveList";

            target.EntityViews["APP_DefaultTaskList"].FriendlyName[Lang] = "DefaultTaskList";

            target.EntityViews["APP_DefaultTaskRelationList"].FriendlyName[Lang] = "DefaultTaskRelationList";

            target.EntityViews["APP_DefaultTemplateQueryList"].FriendlyName[Lang] = "DefaultTemplateQueryList";

            target.EntityViews["APP_DefaultTimeReportList"].FriendlyName[Lang] = "DefaultTimeReportList";

            target.EntityViews["APP_DefaultTimesheetList"].FriendlyName[Lang] = "DefaultTimesheetList";

            target.EntityViews["APP_DefaultTimesheetTemplateList"].FriendlyName[Lang] = "DefaultTimesheetTemplateList";

            target.EntityViews["APP_DefaultUserDetailList"].FriendlyName[Lang] = "DefaultUserDetailList";

            target.EntityViews["APP_DefaultUserDetailRelationList"].FriendlyName[Lang] = "DefaultUserDetailRelationList";

            target.EntityViews["APP_DefaultUserDetailRoleList"].FriendlyName[Lang] = "DefaultUserDetailRoleList";

            // The permission is reached through this view, so the entry belongs to
            // APP_DefaultUserDetailRoleList alone. Its display name is the permission key itself.
            target.EntityViews["APP_DefaultUserDetailRoleList"].Permissions["APP_ReadPermission"].FriendlyName[Lang] = "APP_ReadPermission";

            // This is the English message tied to this list's read permission, stored under the
            // same language key as the name.
            target.EntityViews["APP_DefaultUserDetailRoleList"].Permissions["APP_ReadPermission"].ErrorMessage[Lang] = "You are not allowed to view this list.";

            target.EntityViews["APP_DefaultUserRoleList"].FriendlyName[Lang] = "DefaultUserRoleList";

            // Uses the same permission key and strings as APP_DefaultUserDetailRoleList but is set
            // separately on this view's own Permissions collection, so editing one list's text
            // leaves the other unchanged.
            target.EntityViews["APP_DefaultUserRoleList"].Permissions["APP_ReadPermission"].FriendlyName[Lang] = "APP_ReadPermission";

            target.EntityViews["APP_DefaultUserRoleList"].Permissions["APP_ReadPermission"].ErrorMessage[Lang] = "You are not allowed to view this list.";

            target.EntityViews["APP_DefaultVacationEntitlementList"].FriendlyName[Lang] = "DefaultVacationEntitlementList";

            target.EntityViews["APP_DefaultVacationList"].FriendlyName[Lang] = "DefaultVacationList";

            target.EntityViews["APP_DefaultWeeklyHoursOfWorkList"].FriendlyName[Lang] = "DefaultWeeklyHoursOfWorkList";

            target.EntityViews["APP_DefaultWorkingTimeWeightList"].FriendlyName[Lang] = "DefaultWorkingTimeWeightList";

            target.EntityViews["APP_DepartmentForm"].FriendlyName[Lang] = "DepartmentForm";

            target.EntityViews["APP_FormattingProfileForm"].FriendlyName[Lang] = "FormattingProfileForm";

            target.EntityViews["APP_GlobalSettingsForm"].FriendlyName[Lang] = "APP_GlobalSettingsForm";

            target.EntityViews["APP_ImportLogForm"].FriendlyName[Lang] = "ImportLogForm";

            target.EntityViews["APP_InvoiceForm"].FriendlyName[Lang] = "InvoiceForm";

            target.EntityViews["APP_LegalHolidayCalendarForm"].FriendlyName[Lang] = "LegalHolidayCalendarForm";

            target.EntityViews["APP_LegalHolidayForm"].FriendlyName[Lang] = "LegalHolidayForm";

            target.EntityViews["APP_MeansOfTransportForm"].FriendlyName[Lang] = "MeansOfTransportForm";

            target.EntityViews["APP_OvertimeCorrectionForm"].FriendlyName[Lang] = "OvertimeCorrectionForm";

            target.EntityViews["APP_OvertimePerEffectiveDateList"].FriendlyName[Lang] = "OvertimePerEffectiveDateList";

            target.EntityViews["APP_ProjectForm"].FriendlyName[Lang] = "ProjectForm";

            target.EntityViews["APP_SickLeaveForm"].FriendlyName[Lang] = "SickLeaveForm";

            target.EntityViews["APP_TargetActualHoursComparisonList"].FriendlyName[Lang] = "TargetActualHoursComparisonList";

            target.EntityViews["APP_TaskForm"].FriendlyName[Lang] = "TaskForm";

            target.EntityViews["APP_TemplateQueryForm"].FriendlyName[Lang] = "TemplateQueryForm";

            target.EntityViews["APP_TimesheetAdminForm"].FriendlyName[Lang] = "TimesheetAdminForm";

            target.EntityViews["APP_TimesheetForm"].FriendlyName[Lang] = "TimesheetForm";

            target.EntityViews["APP_TimesheetTemplateForm"].FriendlyName[Lang] = "TimesheetTemplateForm";

            target.EntityViews["APP_UnbilledTimesheetsList"].FriendlyName[Lang] = "UnbilledTimesheetsList";

            target.EntityViews["APP_UserDetailForm"].FriendlyName[Lang] = "UserDetailForm";

            target.EntityViews["APP_UserDetailRoleForm"].FriendlyName[Lang] = "UserDetailRoleForm";

            target.EntityViews["APP_UserDetailStatusList"].FriendlyName[Lang] = "UserDetailStatusList";

            target.EntityViews["APP_UserRoleForm"].FriendlyName[Lang] = "UserRoleForm";

            target.EntityViews["APP_VacationEntitlementForm"].FriendlyName[Lang] = "VacationEntitlementForm";

            target.EntityViews["APP_VacationForm"].FriendlyName[Lang] = "VacationForm";

            target.EntityViews["APP_VacationPerEffectiveDateList"].FriendlyName[Lang] = "VacationPerEffectiveDateList";

            target.EntityViews["APP_WeeklyHoursOfWorkForm"].FriendlyName[Lang] = "WeeklyHoursOfWorkForm";

            target.EntityViews["APP_WorkingTimeWeightForm"].FriendlyName[Lang] = "WorkingTimeWeightForm";

            // Breaks the usual form pattern by dropping the Form suffix and adding a space, so
            // APP_UserNoteForm shows as User Note.
            target.EntityViews["APP_UserNoteForm"].FriendlyName[Lang] = "User Note";

            // The display name keeps the full key, prefix included.
            target.EntityViews["APP_DefaultCultureInfoList"].FriendlyName[Lang] = "APP_DefaultCultureInfoList";

            target.EntityViews["APP_DefaultWorkingTimeLimitList"].FriendlyName[Lang] = "DefaultWorkingTimeLimitList";

            target.EntityViews["APP_DefaultWorkingTimeViolationList"].FriendlyName[Lang] = "DefaultWorkingTimeViolationList";

            // This is the last assignment. A new view gets a line in the same shape, with the key
            // written exactly as it appears in target.EntityViews, because the lookup matches on
            // that string.
            target.EntityViews["APP_WorkingTimeLimitForm"].FriendlyName[Lang] = "WorkingTimeLimitForm";

        }
    }
}
