/*
 * Fills a generic-key collection with English display texts for forms, lists, actions, formatting
 * profiles, reports, one trigger message and a few general labels. The single method writes each
 * text through a two-level indexer. The first index is a dotted key such as
 * "Form.APP_ProjectForm.BudgetSection", and the second is the language code held in the private
 * field, so every entry in the class lands under the same language. Keys start with a category
 * prefix, then the owning form, list, action or report name, then the element. Nothing is read
 * back or returned; the caller supplies the collection and keeps it.
 */
namespace DaldaVia.Programmability.DataModel.Localization {
    using DaldaVia.Data.Localization.Default;
    using System.Collections.Generic;

    public static class GenericKeys_en {

        /// <summary>
        /// Second index of every assignment in this class. Changing it moves all of these English
        /// texts to a different language slot at once, because no statement names a language of its
        /// own.
        /// </summary>
        private static readonly string Lang = "en";

        /// <summary>
        /// Has no return value and keeps no state of its own. Each statement looks up the key in
        /// target, then the language entry, and assigns the text. target is dereferenced by the
        /// first statement, so a null argument throws NullReferenceException before anything is
        /// written. A key with a fresh name can be added anywhere in the list.
        /// </summary>
        public static void SetLocalizations(GenericKeysCollection target) {
            // Form keys are "Form.", then the form name, then a section, tab or field caption on
            // that form. The same element name, such as BillingSection, appears on several forms;
            // the form name keeps those keys distinct, so each can be reworded on its own.
            target["Form.APP_CreateInvoiceParameterForm.CreateInvoice"][Lang] = "Create Invoice";
            target["Form.APP_CustomerForm.AddressSection"][Lang] = "Address";
            target["Form.APP_CustomerForm.ContactSection"][Lang] = "Contact";
            target["Form.APP_CustomerForm.BillingSection"][Lang] = "Billing";
            target["Form.APP_EntityViewReportForm.AdvancedSettingsTab"][Lang] = "Advanced Settings";
            target["Form.APP_FormattingProfileForm.KeyFigureSection"][Lang] = "Key Figure";
            target["Form.APP_GlobalSettingsForm.TimesheetSection"][Lang] = "Time Sheet Settings";
            target["Form.APP_GlobalSettingsForm.ListItemsSection"][Lang] = "List Settings";
            target["Form.APP_ProjectForm.BudgetSection"][Lang] = "Budget";
            target["Form.APP_ProjectForm.BillingSection"][Lang] = "Billing";
            target["Form.APP_TaskForm.BudgetSection"][Lang] = "Budget";
            target["Form.APP_TaskForm.BillingSection"][Lang] = "Billing";
            target["Form.APP_TimesheetForm.Period"][Lang] = "Period";
            target["Form.APP_TimesheetForm.Duration"][Lang] = "Duration";
            target["Form.APP_TimesheetForm.ProjectSection"][Lang] = "Project";
            target["Form.APP_TimesheetForm.BillingSection"][Lang] = "Billing";
            target["Form.APP_TimesheetForm.JourneyTab"][Lang] = "Journey";
            target["Form.APP_TimesheetForm.WorkingTimeTab"][Lang] = "Working Time";
            target["Form.APP_TimesheetForm.WorkingTimeSection"][Lang] = "Working Time";
            target["Form.APP_UserDetailForm.EmploymentSection"][Lang] = "Employment";
            target["Form.APP_GlobalSettingsForm.WorkingTimeViolationsTab"][Lang] = "Working Time Limit";

            // List keys are "List.", then the list name, then a column, filter or message. Column
            // captions in this group carry their unit in brackets, such as "[%]" or "[h]", as part
            // of the text itself, not as separate formatting.
            target["List.APP_BudgetaryControlOfProjectsList.Billable"][Lang] = "Billable";
            target["List.APP_BudgetaryControlOfProjectsList.Unbillable"][Lang] = "Unbillable";
            target["List.APP_BudgetaryControlOfProjectsList.IncludeClosed"][Lang] = "Include Closed Projects and Tasks";
            target["List.APP_BudgetaryControlOfProjectsList.IncludeUnbillable"][Lang] = "Include Unbillable Projects and Tasks";
            // Key name and caption differ here: ProjectProgress is captioned as a percentage of
            // hours worked. Anything looking this entry up must use the key, not the caption.
            target["List.APP_BudgetaryControlOfProjectsList.ProjectProgress"][Lang] = "Hours Worked [%]";
            target["List.APP_BudgetaryControlOfProjectsList.HoursWorked"][Lang] = "Hours Worked";
            target["List.APP_BudgetaryControlOfProjectsList.HoursWorkedBillable"][Lang] = "Thereof Billable";
            target["List.APP_BudgetaryControlOfProjectsList.PercentBillableHours"][Lang] = "Billable Hours [%]";
            target["List.APP_BudgetaryControlOfProjectsList.ActualHourlyRate"][Lang] = "Actual Hourly Rate";
            target["List.APP_BudgetaryControlOfProjectsList.Costs"][Lang] = "Costs";
            target["List.APP_BudgetaryControlOfProjectsList.Revenue"][Lang] = "Revenue by Time Sheets";
            target["List.APP_BudgetaryControlOfProjectsList.UnbilledHours"][Lang] = "Unbilled Hours";
            target["List.APP_BudgetaryControlOfProjectsList.UnbilledRevenue"][Lang] = "Unbilled Revenue";
            target["List.APP_BudgetaryControlOfProjectsList.Costs"][Lang] = "Costs";
            target["List.APP_BudgetaryControlOfProjectsList.TimeSheetEntries"][Lang] = "Time Sheet Entries";

            // The task budget list has its own keys even where its caption matches the project
            // list, for example PercentBillableHours. Rewording one list's entry leaves the other
            // list untouched.
            target["List.APP_BudgetaryControlOfTasksList.FromDate"][Lang] = "Time Sheet Entries from";
            target["List.APP_BudgetaryControlOfTasksList.ToDate"][Lang] = "Time sheet entries until";            
            target["List.APP_BudgetaryControlOfTasksList.OnlyWithUnbilledHours"][Lang] = "Only Tasks with Unbilled Time Sheet Entries";
            target["List.APP_BudgetaryControlOfTasksList.BillableHours"][Lang] = "Billable [h]";
            target["List.APP_BudgetaryControlOfTasksList.BillableOpenHoursInBudget"][Lang] = "Billable Open [h]";
            target["List.APP_BudgetaryControlOfTasksList.PercentBillableHours"][Lang] = "Billable Hours [%]";
            target["List.APP_BudgetaryControlOfTasksList.PerformedHours"][Lang] = "Hours Worked [h]";
            target["List.APP_BudgetaryControlOfTasksList.TotalOpenHoursInBudget"][Lang] = "Total Open [h]";
            target["List.APP_BudgetaryControlOfTasksList.PercentPerformedHours"][Lang] = "Worked [%]";
            target["List.APP_BudgetaryControlOfTasksList.UnbilledBillableHours"][Lang] = "Unbilled [h]";
            target["List.APP_BudgetaryControlOfTasksList.UnbilledBillableRevenue"][Lang] = "Unbilled Revenue";
            target["List.APP_BudgetaryControlOfTasksList.ActualHourlyRate"][Lang] = "Effective Hourly Rate";
            target["List.APP_BudgetaryControlOfTasksList.IncludeClosed"][Lang] = "Include Closed Tasks";
            target["List.APP_BudgetaryControlOfTasksList.IncludeClosedProjects"][Lang] = "Include Closed Projects";

            target["List.APP_DefaultInvoiceList.Paid"][Lang] = "Paid";
            target["List.APP_DefaultInvoiceList.From"][Lang] = "From";
            target["List.APP_DefaultInvoiceList.To"][Lang] = "To";

            target["List.APP_DefaultProjectList.ClosedProjects"][Lang] = "Include Closed Projects";
            target["List.APP_DefaultProjectList.Tasks"][Lang] = "Tasks";
            // Captions for the "...ForProject" keys end with a trailing space, so a name appended
            // directly after them stays separated. For example, "Tasks for Project " plus "Alpha"
            // gives "Tasks for Project Alpha". Trimming the value would run the two words
            // together.
            target["List.APP_DefaultProjectList.TasksForProject"][Lang] = "Tasks for Project ";
            target["List.APP_DefaultProjectList.Timesheets"][Lang] = "Time Sheet Entries";
            target["List.APP_DefaultProjectList.TimesheetsForProject"][Lang] = "Time Sheet Entries for Project ";
            target["List.APP_DefaultProjectList.Invoices"][Lang] = "Invoices";
            target["List.APP_DefaultProjectList.InvoicesForProject"][Lang] = "Invoices for Project ";

            target["List.APP_DefaultSickLeaveList.From"][Lang] = "From";
            target["List.APP_DefaultSickLeaveList.To"][Lang] = "To";

            target["List.APP_DefaultTaskList.TimeSheets"][Lang] = "Time Sheet Entries";
            // Same trailing-space rule as the project list: "Time Sheet Entries for Task " keeps
            // one blank before an appended task name.
            target["List.APP_DefaultTaskList.TimeSheetsForTask"][Lang] = "Time Sheet Entries for Task ";
            target["List.APP_DefaultTaskList.IncludeClosedProjects"][Lang] = "Include Closed Projects";
            target["List.APP_DefaultTaskList.IncludeClosedTasks"][Lang] = "Include Closed Tasks";

            target["List.APP_DefaultTimesheetList.From"][Lang] = "From";
            target["List.APP_DefaultTimesheetList.To"][Lang] = "To";

            target["List.APP_DefaultVacationList.VacationEntitlement"][Lang] = "Vacation Entitlement";
            // NoEntries is a full message rather than a column or filter caption, although it sits
            // under the same list prefix as the date filters.
            target["List.APP_DefaultVacationList.NoEntries"][Lang] = "No entries available";
            target["List.APP_DefaultVacationList.From"][Lang] = "From";
            target["List.APP_DefaultVacationList.To"][Lang] = "To";
            target["List.APP_DefaultVacationList.NumberOfWeeks"][Lang] = "Number of Weeks";
            target["List.APP_DefaultVacationList.RemainingWeeks"][Lang] = "Remaining Weeks";

            target["List.APP_OvertimePerEffectiveDateList.EffectiveDate"][Lang] = "Effectiv Date";
            target["List.APP_OvertimePerEffectiveDateList.ShowHiddenUsers"][Lang] = "Include Hidden Users";
            target["List.APP_OvertimePerEffectiveDateList.Overtime"][Lang] = "Overtime [h]";

            target["List.APP_UnbilledTimesheetsList.HourlyRate"][Lang] = "Hourly Rate";

            target["List.APP_TargetActualHoursComparisonList.StartDate"][Lang] = "Start Date";
            target["List.APP_TargetActualHoursComparisonList.EndDate"][Lang] = "End Date";
            target["List.APP_TargetActualHoursComparisonList.ConsiderWorkingTimeWeight"][Lang] = "Consider Working Time Weight";
            target["List.APP_TargetActualHoursComparisonList.ShowHiddenUsers"][Lang] = "Include Hidden Users";
            target["List.APP_TargetActualHoursComparisonList.TargetHours"][Lang] = "Target Hours";
            target["List.APP_TargetActualHoursComparisonList.TargetHoursIncludingOvertime"][Lang] = "Target Hours including Overtime";
            target["List.APP_TargetActualHoursComparisonList.ActualHours"][Lang] = "Actual Hours";
            target["List.APP_TargetActualHoursComparisonList.Deviation"][Lang] = "Deviation";
            target["List.APP_TargetActualHoursComparisonList.DeviationInPercent"][Lang] = "Deviation [%]";

            target["List.APP_UserDetailStatusList.EffectiveDate"][Lang] = "Effective Date";
            target["List.APP_UserDetailStatusList.LastTimeSheet"][Lang] = "Last Time Sheet Entry";

            target["List.APP_VacationPerEffectiveDateList.EffectiveDate"][Lang] = "Effective Date";
            target["List.APP_VacationPerEffectiveDateList.ShowHiddenUsers"][Lang] = "Include Hidden Users";
            target["List.APP_VacationPerEffectiveDateList.RemainingLeaveInWeeks"][Lang] = "Remaining Leave in Weeks";

            // Time report list entries mix column captions with two whole-sentence messages,
            // InvalidDateFilter and UnsupportedVersion. Their keys follow the same pattern, so
            // only the text tells them apart.
            target["List.APP_DefaultTimeReportList.AttendanceTime"][Lang] = "Attendance [h]";
            target["List.APP_DefaultTimeReportList.BreakTime"][Lang] = "Break Time";
            target["List.APP_DefaultTimeReportList.Breaks"][Lang] = "Breaks";
            target["List.APP_DefaultTimeReportList.Code"][Lang] = "Code";
            target["List.APP_DefaultTimeReportList.Date"][Lang] = "Date";
            target["List.APP_DefaultTimeReportList.EndTime"][Lang] = "End";
            target["List.APP_DefaultTimeReportList.Fullname"][Lang] = "User";
            target["List.APP_DefaultTimeReportList.InvalidDateFilter"][Lang] = "The 'From' date has to be before the 'To' date.";
            target["List.APP_DefaultTimeReportList.PlannedWorkingHours"][Lang] = "Target [h]";
            target["List.APP_DefaultTimeReportList.StartTime"][Lang] = "Start";
            target["List.APP_DefaultTimeReportList.Text"][Lang] = "Remark";
            target["List.APP_DefaultTimeReportList.UnsupportedVersion"][Lang] = "This report is supported in version 1.25 or higher.";
            target["List.APP_DefaultTimeReportList.WorkingTime"][Lang] = "Working Time [h]";

            // Violation messages are composite format strings: {0} and {1} are indexes into the
            // arguments given when the text is formatted. For example, string.Format of
            // OnHoursPerDayViolation with a day text d and 10.5 yields "Exceeded daily working
            // time on d: 10.5h". OnBreakViolation uses only {0}. With string.Format, passing fewer
            // arguments than the highest index needs throws FormatException, so rewording must
            // keep the placeholders.
            target["List.APP_DefaultWorkingTimeViolationList.OnBreakViolation"][Lang] = "No sufficent break time on {0}.";
            target["List.APP_DefaultWorkingTimeViolationList.OnHoursPerDayViolation"][Lang] = "Exceeded daily working time on {0}: {1}h";
            target["List.APP_DefaultWorkingTimeViolationList.OnHoursPerWeekViolation"][Lang] = "Exceeded weekly working time including active travel time in the week beginning with {0}: {1}h";
            target["List.APP_DefaultWorkingTimeViolationList.OnHoursPerWeekIncludingActiveAndPassiveTravelTimeViolation"][Lang] = "Exceeded weekly working time including active and passive travel time in the week beginning with {0}: {1}h";
            target["List.APP_DefaultWorkingTimeViolationList.OnHoursPerDayIncludingActiveTravelTimeViolation"][Lang] = "Exceeded daily working time including active travel time on {0}: {1}h";
            target["List.APP_DefaultWorkingTimeViolationList.OnHoursPerDayIncludingActiveAndPassiveTravelTimeViolation"][Lang] = "Exceeded daily working time including active and passive travel time on {0}: {1}h";
            // Unlike the entries above, these three messages contain no placeholders, so they are
            // complete as stored.
            target["List.APP_DefaultWorkingTimeViolationList.InstallRecent"][Lang] = "Please upgrade to the newest version of daldavia to use that feature";
            target["List.APP_DefaultWorkingTimeViolationList.SelectWorkingTimeLimit"][Lang] = "Please select a working time limit in the global settings.";
            target["List.APP_DefaultWorkingTimeViolationList.WorkingtimeViolation"][Lang] = "Working Time Violation";

            // Messages for the invoice creation action, each a complete sentence. Only
            // NoProjectOrTaskAssigned carries a placeholder, {0}, which its wording fills with an
            // entry's description.
            target["Action.APP_CreateInvoiceAction.HourlyRateIsMissing"][Lang] = "All selected time sheet entries require an hourly rate.";
            target["Action.APP_CreateInvoiceAction.NoProjectAssigned"][Lang] = "Not all selected time sheet entries are assigned to a project.";
            target["Action.APP_CreateInvoiceAction.AlreadyBilled"][Lang] = "Billed time sheet entries cannot be billed again.";
            target["Action.APP_CreateInvoiceAction.ProjectsNotEqual"][Lang] = "All selected time sheet entries have to be assigned to the same project.";
            target["Action.APP_CreateInvoiceAction.NoProjectOrTaskAssigned"][Lang] = "No hourly rate can be determined for the time sheet entry with description '{0}'.";

            // Profile names use two segments after the prefix, while the Billable profile's values
            // add a third segment under "FormattingProfile.Billable". As a result, "Billable" is
            // both a profile name and one of its values, under different keys.
            target["FormattingProfile.Standard"][Lang] = "Standard";
            target["FormattingProfile.Customer"][Lang] = "Customer";
            target["FormattingProfile.Billable"][Lang] = "Billable";

            target["FormattingProfile.Billable.Billable"][Lang] = "Billable";
            target["FormattingProfile.Billable.NotBillable"][Lang] = "Not billable";

            // "Report.General" holds a label not scoped to any single report; the keys after it
            // are scoped by report name.
            target["Report.General.FullTextSearch"][Lang] = "Full-Text Search";

            target["Report.APP_RevenuePerCustomer.Name"][Lang] = "Revenue per Customer";
            target["Report.APP_RevenuePerCustomer.SalesTrend"][Lang] = "Sales Trend";

            target["Report.APP_SalesTrend.Name"][Lang] = "Sales Trend";
            // The digits "2" and "1" belong to the stored caption text, not to the key. Changing
            // them changes the entry's content.
            target["Report.APP_SalesTrend.Paid"][Lang] = "2 Paid";
            target["Report.APP_SalesTrend.Outstanding"][Lang] = "1 Outstanding";

            target["Report.APP_TimeReport.Name"][Lang] = "Time Report";
            target["Report.APP_TimeReport.Signature"][Lang] = "Signature";
            target["Report.APP_TimeReport.WorkingTime"][Lang] = "Working Time";
            target["Report.APP_TimeReport.PlannedWorkingHours"][Lang] = "Target";
            target["Report.APP_TimeReport.AttendanceTime"][Lang] = "Attendance";
            target["Report.APP_TimeReport.ActualHours"][Lang] = "Actual Hours";
            target["Report.APP_TimeReport.ActualOvertime"][Lang] = "Actual Overtime";
            target["Report.APP_TimeReport.LastOvertimeCorrectionText"][Lang] = "Manual overtime correction on";
            target["Report.APP_TimeReport.NewVacationEntitlement"][Lang] = "New Vacation Entitlement";
            // OvertimeBeginOfPeriod and OvertimeInPeriod share the caption "Overtime" but remain
            // separate keys, so either can be reworded without affecting the other.
            target["Report.APP_TimeReport.OvertimeBeginOfPeriod"][Lang] = "Overtime";
            target["Report.APP_TimeReport.OvertimeInPeriod"][Lang] = "Overtime";
            target["Report.APP_TimeReport.OvertimeLumpSum"][Lang] = "Included Overtime Hours per Month";
            target["Report.APP_TimeReport.RemainingVacation"][Lang] = "Remaining Vacation Entitlement";
            target["Report.APP_TimeReport.TakenVacation"][Lang] = "Taken Vacation";
            target["Report.APP_TimeReport.TargetHours"][Lang] = "Target Hours";

            // The trigger key has three segments after "Trigger.": the query type, the validation
            // rule, then ErrorMessage.
            target["Trigger.APP_TemplateQuery.APP_ValidateQueryAndPythonScript.ErrorMessage"][Lang] = "Please specifiy either a TCQL Query or a Python script.";

            // General keys sit directly under "General." with no owner name, so they are not tied
            // to any one form, list or report.
            target["General.Open"][Lang] = "Open";
            target["General.WorkingTimeViolations"][Lang] = "Working Time Violations";
        }
    }
}
