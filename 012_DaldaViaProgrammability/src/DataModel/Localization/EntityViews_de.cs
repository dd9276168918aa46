/*
 * Registers German ("de") display texts on a DefaultLocalizer supplied by the caller, one entity
 * view at a time. Each statement looks up a view by its APP_-prefixed key in the localizer's
 * EntityViews collection and writes a text into that view's FriendlyName under the language key.
 * Two list views also get a display name and a message for their read permission. The class keeps
 * no state besides the language key, so calling the method again rewrites the same slots with the
 * same values.
 */
using DaldaVia.Data.Localization.Default;

//Generated - do not change manually!
// ReSharper disable once CheckNamespace
namespace DaldaVia.Programmability.DataModel.Localization
{
    /// <summary>
    /// Static holder for the German entity view texts; SetLocalizations is its only public member.
    /// </summary>
    public static class EntityViews_de
    {
        /// <summary>
        /// Language key used as the index for every FriendlyName and ErrorMessage written below, so
        /// every entry lands in the German slot and no other language's text for these views is
        /// assigned here; being static readonly, it cannot be changed after the type is
        /// initialized.
        /// </summary>
        private static readonly string Lang = "de";

        /// <summary>
        /// Expects a localizer whose EntityViews collection can be indexed by each key used below;
        /// the method does no checks of its own, so if a lookup throws for a key, the assignments
        /// after it do not run.
        /// </summary>
        public static void SetLocalizations(DefaultLocalizer target)
        {
            // No key and property pair is written twice in this method: the two views with
            // permissions appear three times each, but each time with a different target. So the
            // statements can be reordered without changing the result.
            target.EntityViews["APP_BudgetaryControlOfProjectsList"].FriendlyName[Lang] =
                "BudgetaryControlOfProjectsList";
            target.EntityViews["APP_BudgetaryControlOfTasksList"].FriendlyName[Lang] =
                "BudgetaryControlOfTasksList";
            // The value is stored verbatim as the German name; entries vary between German words
            // like this one and the view's own name, as in the lists that follow.
            target.EntityViews["APP_CompensatoryTimeForm"].FriendlyName[Lang] =
                "Zeitausgleichsmaske";
            target.EntityViews["APP_CountryForm"].FriendlyName[Lang] =
                "Ländermaske";
            target.EntityViews["APP_CreateInvoiceParameterForm"].FriendlyName[Lang] =
                "CreateInvoiceParameterForm";
            target.EntityViews["APP_CustomerForm"].FriendlyName[Lang] =
                "Kundenmaske";
            // Keys of the form APP_Default…List name list views and APP_…Form name form views; the
            // lookup key and the text are separate strings, so editing the text never changes
            // which view is addressed.
            target.EntityViews["APP_DefaultCompensatoryTimeList"].FriendlyName[Lang] =
                "DefaultCompensatoryTimeList";
            target.EntityViews["APP_DefaultCountryList"].FriendlyName[Lang] =
                "DefaultCountryList";
            target.EntityViews["APP_DefaultCustomerList"].FriendlyName[Lang] =
                "DefaultCustomerList";
            target.EntityViews["APP_DefaultCustomerRelationList"].FriendlyName[Lang] =
                "DefaultCustomerRelationList";
            target.EntityViews["APP_DefaultDepartmentList"].FriendlyName[Lang] =
                "DefaultDepartmentList";
            target.EntityViews["APP_DefaultEntityViewReportList"].FriendlyName[Lang] =
                "DefaultEntityViewReportList";
            target.EntityViews["APP_DefaultFormattingProfileList"].FriendlyName[Lang] =
                "DefaultFormattingProfileList";
            target.EntityViews["APP_DefaultGlobalSettingsList"].FriendlyName[Lang] =
                "APP_DefaultGlobalSettingsList";
            target.EntityViews["APP_DefaultImportDefinitionList"].FriendlyName[Lang] =
                "DefaultImportDefinitionList";
            target.EntityViews["APP_DefaultImportLogList"].FriendlyName[Lang] =
                "DefaultImportLogList";
            target.EntityViews["APP_DefaultInvoiceList"].FriendlyName[Lang] =
                "DefaultInvoiceList";
            target.EntityViews["APP_DefaultLegalHolidayCalendarList"].FriendlyName[Lang] =
                "DefaultLegalHolidayCalendarList";
            target.EntityViews["APP_DefaultLegalHolidayList"].FriendlyName[Lang] =
                "DefaultLegalHolidayList";
            target.EntityViews["APP_DefaultMeansOfTransportList"].FriendlyName[Lang] =
                "DefaultMeansOfTransportList";
            target.EntityViews["APP_DefaultOvertimeCorrectionList"].FriendlyName[Lang] =
                "DefaultOvertimeCorrectionList";
            target.EntityViews["APP_DefaultProjectList"].FriendlyName[Lang] =
                "DefaultProjectList";
            target.EntityViews["APP_DefaultProjectRelationList"].FriendlyName[Lang] =
                "DefaultProjectRelationList";
            target.EntityViews["APP_DefaultSickLeaveList"].FriendlyName[Lang] =
                "DefaultSickLeaveList";
            target.EntityViews["APP_DefaultTaskList"].FriendlyName[Lang] =
                "DefaultTaskList";
            target.EntityViews["APP_DefaultTaskRelationList"].FriendlyName[Lang] =
                "DefaultTaskRelationList";
            target.EntityViews["APP_DefaultTemplateQueryList"].FriendlyName[Lang] =
                "DefaultTemplateQueryList";
            target.EntityViews["APP_DefaultTimeReportList"].FriendlyName[Lang] =
                "DefaultTimeReportList";
            target.EntityViews["APP_DefaultTimesheetList"].FriendlyName[Lang] =
                "DefaultTimesheetList";
            target.EntityViews["APP_DefaultTimesheetTemplateList"].FriendlyName[Lang] =
                "DefaultTimesheetTemplateList";
            target.EntityViews["APP_DefaultUserDetailList"].FriendlyName[Lang] =
                "DefaultUserDetailList";
            target.EntityViews["APP_DefaultUserDetailRelationList"].FriendlyName[Lang] =
                "DefaultUserDetailRelationList";
            target.EntityViews["APP_DefaultUserDetailRoleList"].FriendlyName[Lang] =
                "DefaultUserDetailRoleList";
            // A view can carry named permissions; this indexes the view's Permissions collection
            // by permission key and sets the permission's own display name, separate from the
            // view's FriendlyName set just above.
            target.EntityViews["APP_DefaultUserDetailRoleList"].Permissions["APP_ReadPermission"].FriendlyName[Lang] =
                "APP_ReadPermission";
            // The ErrorMessage text is stored per permission under the same language key; the
            // identical sentence is written again for APP_DefaultUserRoleList below, so changing
            // the wording means editing both places.
            target.EntityViews["APP_DefaultUserDetailRoleList"].Permissions["APP_ReadPermission"].ErrorMessage[Lang] =
                "Sie haben keine Leseberechtigung für diese Liste.";
            target.EntityViews["APP_DefaultUserRoleList"].FriendlyName[Lang] =
                "DefaultUserRoleList";
            target.EntityViews["APP_DefaultUserRoleList"].Permissions["APP_ReadPermission"].FriendlyName[Lang] =
                "APP_ReadPermission";
            target.EntityViews["APP_DefaultUserRoleList"].Permissions["APP_ReadPermission"].ErrorMessage[Lang] =
                "Sie haben keine Leseberechtigung für diese Liste.";
            target.EntityViews["APP_DefaultVacationEntitlementList"].FriendlyName[Lang] =
                "DefaultVacationEntitlementList";
            target.EntityViews["APP_DefaultVacationList"].FriendlyName[Lang] =
                "DefaultVacationList";
            target.EntityViews["APP_DefaultWeeklyHoursOfWorkList"].FriendlyName[Lang] =
                "DefaultWeeklyHoursOfWorkList";
            target.EntityViews["APP_DefaultWorkingTimeWeightList"].FriendlyName[Lang] =
                "DefaultWorkingTimeWeightList";
            // From here the keys are mostly form views, mixed with a few lists that are not
            // Default lists; each gets only a FriendlyName, and none has permissions set.
            target.EntityViews["APP_DepartmentForm"].FriendlyName[Lang] =
                "DepartmentForm";
            target.EntityViews["APP_FormattingProfileForm"].FriendlyName[Lang] =
                "FormattingProfileForm";
            target.EntityViews["APP_GlobalSettingsForm"].FriendlyName[Lang] =
                "APP_GlobalSettingsForm";
            target.EntityViews["APP_ImportLogForm"].FriendlyName[Lang] =
                "ImportLogForm";
            target.EntityViews["APP_InvoiceForm"].FriendlyName[Lang] =
                "InvoiceForm";
            target.EntityViews["APP_LegalHolidayCalendarForm"].FriendlyName[Lang] =
                "LegalHolidayCalendarForm";
            target.EntityViews["APP_LegalHolidayForm"].FriendlyName[Lang] =
                "LegalHolidayForm";
            target.EntityViews["APP_MeansOfTransportForm"].FriendlyName[Lang] =
                "MeansOfTransportForm";
            target.EntityViews["APP_OvertimeCorrectionForm"].FriendlyName[Lang] =
                "OvertimeCorrectionForm";
            target.EntityViews["APP_OvertimePerEffectiveDateList"].FriendlyName[Lang] =
                "OvertimePerEffectiveDateList";
            target.EntityViews["APP_ProjectForm"].FriendlyName[Lang] =
                "ProjectForm";
            target.EntityViews["APP_SickLeaveForm"].FriendlyName[Lang] =
                "SickLeaveForm";
            target.EntityViews["APP_TargetActualHoursComparisonList"].FriendlyName[Lang] =
                "TargetActualHoursComparisonList";
            target.EntityViews["APP_TaskForm"].FriendlyName[Lang] =
                "TaskForm";
            target.EntityViews["APP_TemplateQueryForm"].FriendlyName[Lang] =
                "TemplateQueryForm";
            target.EntityViews["APP_TimesheetAdminForm"].FriendlyName[Lang] =
                "TimesheetAdminForm";
            target.EntityViews["APP_TimesheetForm"].FriendlyName[Lang] =
                "TimesheetForm";
            target.EntityViews["APP_TimesheetTemplateForm"].FriendlyName[Lang] =
                "TimesheetTemplateForm";
            target.EntityViews["APP_UnbilledTimesheetsList"].FriendlyName[Lang] =
                "UnbilledTimesheetsList";
            target.EntityViews["APP_UserDetailForm"].FriendlyName[Lang] =
                "UserDetailForm";
            target.EntityViews["APP_UserDetailRoleForm"].FriendlyName[Lang] =
                "UserDetailRoleForm";
            target.EntityViews["APP_UserDetailStatusList"].FriendlyName[Lang] =
                "UserDetailStatusList";
            target.EntityViews["APP_UserRoleForm"].FriendlyName[Lang] =
                "UserRoleForm";
            target.EntityViews["APP_VacationEntitlementForm"].FriendlyName[Lang] =
                "VacationEntitlementForm";
            target.EntityViews["APP_VacationForm"].FriendlyName[Lang] =
                "VacationForm";
            target.EntityViews["APP_VacationPerEffectiveDateList"].FriendlyName[Lang] =
                "VacationPerEffectiveDateList";
            target.EntityViews["APP_WeeklyHoursOfWorkForm"].FriendlyName[Lang] =
                "WeeklyHoursOfWorkForm";
            target.EntityViews["APP_WorkingTimeWeightForm"].FriendlyName[Lang] =
                "WorkingTimeWeightForm";
            // The entries up to here are sorted by key, and the ones from here on are not. Because
            // each of them targets a distinct key, where they sit has no effect on the result.
            target.EntityViews["APP_UserNoteForm"].FriendlyName[Lang] =
                "Benutzernotiz";
            target.EntityViews["APP_DefaultCultureInfoList"].FriendlyName[Lang] =
                "APP_DefaultCultureInfoList";
            target.EntityViews["APP_DefaultWorkingTimeLimitList"].FriendlyName[Lang] =
                "DefaultWorkingTimeLimitList";
            target.EntityViews["APP_DefaultWorkingTimeViolationList"].FriendlyName[Lang] =
                "DefaultWorkingTimeViolationList";
            // Last assignment; once the method returns, the German names exist only as entries on
            // the localizer that was passed in, because this class keeps no copy of them.
            target.EntityViews["APP_WorkingTimeLimitForm"].FriendlyName[Lang] =
                "WorkingTimeLimitForm";
        }
    }
}
