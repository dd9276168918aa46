/*
 * Fills a DefaultLocalizer with the display texts of the application's user interface.
 * Localizations.SetLocalizations is the single entry point and hands the same localizer to six
 * registration steps in a fixed order. GenericKeys_en writes English strings into a
 * GenericKeysCollection under dotted keys. The first segment of a key names the area (General,
 * Form, List, Action, FormattingProfile, Report, Trigger, Navigation), and the later segments name
 * the screen and element. Every text is stored per language code, so one key can hold texts in
 * several languages. NamedSetDefinitions and NavigationModuleFriendlyNames dispatch to German and
 * English variants, always German first, and each language class keeps its own read-only language
 * code.
 */
using System;
using System.Linq;
using DaldaVia.Data;
using DaldaVia.Data.Localization.Default;

namespace DaldaVia.Programmability.DataModel.Localization
{
	/// <summary>
	/// This class is generated. Your manual changes in this file will be lost. Please use the Extensions-file for any modifications.
	/// </summary>
	public static class Localizations
	{
		/// <summary>
		/// This method is generated. Your manual changes in this method will be lost.
		/// </summary>
		public static void SetLocalizations(DefaultLocalizer localizer)
		{
			// Every step receives the same localizer instance, so all registrations collect in one
			// object. The steps run strictly in this sequence, and an exception thrown by one of
			// them stops the ones after it.
			Actions.SetLocalizations(localizer);
			Entities.SetLocalizations(localizer);
			EntityViews.SetLocalizations(localizer);
			GenericKeys.SetLocalizations(localizer);
			// Registers the friendly name of the saved user-role filter, German first and then
			// English, as shown in NamedSetDefinitions below.
			NamedSetDefinitions.SetLocalizations(localizer);
			// Runs last and is the only step called through a differently named method. It covers
			// commands, sections and modules for both languages.
			NavigationModuleFriendlyNames.SetNavigationModuleFriendlyNames(localizer);
		}
	}
/// <summary>
/// This class is generated. Your manual changes in this file will be lost. Please use the Extensions-file for any modifications.
/// </summary>
public static class GenericKeys_en
{
    /// <summary>
    /// Writes each English text into the collection with the key as first index and the language
    /// code as second, so one key holds one text per language side by side. Lang is a static
    /// readonly field that is initialized before the class's static members are used, so it is
    /// already "en" here even though it is declared after this method. Running the method twice
    /// writes the same values again and leaves the result unchanged.
    /// </summary>
    public static void SetLocalizations(DaldaVia.Data.Localization.Default.GenericKeysCollection target)
    {
		// General keys carry no form or list name, unlike every Form and List key that follows.
		target["General.Open"][Lang] = "Open";
		target["General.WorkingTimeViolations"][Lang] = "Working Time Violations";
		target["General.IsCreated"][Lang] = "is created ...";
		// Form keys follow Form.<form name>.<element>, so a caption such as Billing is registered
		// separately for each form that shows it, and changing one form's text leaves the others
		// as they are.
		target["Form.APP_CreateInvoiceParameterForm.CreateInvoice"][Lang] = "Create Invoice";
		target["Form.APP_CustomerForm.AddressSection"][Lang] = "Address";
		target["Form.APP_CustomerForm.ContactSection"][Lang] = "Contact";
		target["Form.APP_CustomerForm.BillingSection"][Lang] = "Billing";
		target["Form.APP_EntityViewReportForm.AdvancedSettingsTab"][Lang] = "Advanced Settings";
		target["Form.APP_FormattingProfileForm.KeyFigureSection"][Lang] = "Key Figure";
		target["Form.APP_GlobalSettingsForm.TimesheetSection"][Lang] = "Timesheet Settings";
		target["Form.APP_GlobalSettingsForm.ListItemsSection"][Lang] = "List Settings";
		target["Form.APP_GlobalSettingsForm.BillingSection"][Lang] = "Outgoing Invoice Settings";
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
		target["Form.APP_UserDetailForm.ConfigurationSection"][Lang] = "Configuration";
		// Listed apart from the other GlobalSettings keys; the position of a line has no effect
		// because each assignment addresses its key directly.
		target["Form.APP_GlobalSettingsForm.WorkingTimeViolationsTab"][Lang] = "Working Time Limit";
		target["Form.APP_FormattingProfileForm.VisibleForAllUsers"][Lang] = "All Users";
		target["Form.APP_InvoiceForm.SetIndividual"][Lang] = "Set individual";
		target["Form.APP_InvoiceForm.SetAutomatic"][Lang] = "Set next automatic";
		target["Form.APP_InvoiceForm.DiscountSection"][Lang] = "Discount";
		target["Form.APP_InvoiceForm.InvoiceReportSection"][Lang] = "Invoice Document";
		target["Form.APP_InvoiceForm.BillingAddressSection"][Lang] = "Billing Address";
		target["Form.APP_InvoiceForm.PaymentSection"][Lang] = "Payment";
		target["Form.APP_CompanyForm.BankDetails"][Lang] = "Bank Details";
		target["Form.APP_InvoiceDetailForm.SetArticleToInvoiceDetail"][Lang] = "Select Article";
		target["Form.APP_InvoiceDetailForm.Template"][Lang] = "Template";
		// Carries no list name, unlike the keys after it, which follow List.<list name>.<element>.
		target["List.General.ShowHidden"][Lang] = "Include Hidden";
		// One two-letter abbreviation per weekday, seven separate keys from Monday through Sunday.
		target["List.APP_WeeklyHoursOfWorkBackRefList.Monday"][Lang] = "Mo";
		target["List.APP_WeeklyHoursOfWorkBackRefList.Tuesday"][Lang] = "Tu";
		target["List.APP_WeeklyHoursOfWorkBackRefList.Wednesday"][Lang] = "We";
		target["List.APP_WeeklyHoursOfWorkBackRefList.Thursday"][Lang] = "Th";
		target["List.APP_WeeklyHoursOfWorkBackRefList.Friday"][Lang] = "Fr";
		target["List.APP_WeeklyHoursOfWorkBackRefList.Saturday"][Lang] = "Sa";
		target["List.APP_WeeklyHoursOfWorkBackRefList.Sunday"][Lang] = "Su";
		target["List.APP_BudgetaryControlOfProjectsList.Billable"][Lang] = "Billable";
		target["List.APP_BudgetaryControlOfProjectsList.Unbillable"][Lang] = "Unbillable";
		target["List.APP_BudgetaryControlOfProjectsList.IncludeClosed"][Lang] = "Include Closed Projects and Tasks";
		target["List.APP_BudgetaryControlOfProjectsList.IncludeUnbillable"][Lang] = "Include Unbillable Projects and Tasks";
		// Texts ending in [%] or [h] carry their unit in the label itself. ProjectProgress and
		// HoursWorked are distinct keys even though both texts begin with Hours Worked.
		target["List.APP_BudgetaryControlOfProjectsList.ProjectProgress"][Lang] = "Hours Worked [%]";
		target["List.APP_BudgetaryControlOfProjectsList.HoursWorked"][Lang] = "Hours Worked";
		target["List.APP_BudgetaryControlOfProjectsList.HoursWorkedBillable"][Lang] = "Thereof Billable";
		target["List.APP_BudgetaryControlOfProjectsList.PercentBillableHours"][Lang] = "Billable Hours [%]";
		target["List.APP_BudgetaryControlOfProjectsList.ActualHourlyRate"][Lang] = "Actual Hourly Rate acc. to Time Sheets";
		target["List.APP_BudgetaryControlOfProjectsList.Costs"][Lang] = "Costs";
		target["List.APP_BudgetaryControlOfProjectsList.Revenue"][Lang] = "Revenue by Time Sheets";
		target["List.APP_BudgetaryControlOfProjectsList.UnbilledHours"][Lang] = "Unbilled Hours";
		target["List.APP_BudgetaryControlOfProjectsList.UnbilledRevenue"][Lang] = "Unbilled Revenue acc. to Time Sheets";
		// Same key and text as the Costs entry a few lines above. This later write to the en slot
		// replaces the earlier one, so only this line decides the stored value and a text change
		// must be made here to take effect.
		target["List.APP_BudgetaryControlOfProjectsList.Costs"][Lang] = "Costs";
		target["List.APP_BudgetaryControlOfProjectsList.TimeSheetEntries"][Lang] = "Time Sheet Entries";
		target["List.APP_BudgetaryControlOfProjectsList.BilledRevenueFromInvoices"][Lang] = "Billed Revenue acc. to Invoices";
		target["List.APP_BudgetaryControlOfProjectsList.UnbilledHoursFromInvoices"][Lang] = "Open Budget [h] acc. to Invoices";
		target["List.APP_BudgetaryControlOfTasksList.FromDate"][Lang] = "Time Sheet Entries from";
		target["List.APP_BudgetaryControlOfTasksList.ToDate"][Lang] = "Time sheet entries until";
		target["List.APP_BudgetaryControlOfTasksList.OnlyWithUnbilledHours"][Lang] = "Only Tasks with Unbilled Time Sheet Entries";
		target["List.APP_BudgetaryControlOfTasksList.BillableHours"][Lang] = "Billable [h]";
		target["List.APP_BudgetaryControlOfTasksList.BillableOpenHoursInBudget"][Lang] = "Billable Open [h]";
		target["List.APP_BudgetaryControlOfTasksList.PercentBillableHours"][Lang] = "Billable Hours [%]";
		target["List.APP_BudgetaryControlOfTasksList.PerformedHours"][Lang] = "Hours Worked [h]";
		target["List.APP_BudgetaryControlOfTasksList.TotalOpenHoursInBudget"][Lang] = "Total Open [h]";
		target["List.APP_BudgetaryControlOfTasksList.PercentPerformedHours"][Lang] = "Worked [%]";
		target["List.APP_BudgetaryControlOfTasksList.UnbilledBillableHours"][Lang] = "Unbilled Hours acc. to Time Sheets";
		target["List.APP_BudgetaryControlOfTasksList.UnbilledBillableRevenue"][Lang] = "Unbilled Revenue";
		target["List.APP_BudgetaryControlOfTasksList.ActualHourlyRate"][Lang] = "Effective Hourly Rate";
		target["List.APP_BudgetaryControlOfTasksList.IncludeClosed"][Lang] = "Include Closed Tasks";
		target["List.APP_BudgetaryControlOfTasksList.IncludeClosedProjects"][Lang] = "Include Closed Projects";
		target["List.APP_BudgetaryControlOfTasksList.BilledHoursFromInvoices"][Lang] = "Billed Hours acc. to Invoices";
		target["List.APP_DefaultInvoiceList.Paid"][Lang] = "Paid";
		target["List.APP_DefaultInvoiceList.From"][Lang] = "From";
		target["List.APP_DefaultInvoiceList.To"][Lang] = "To";
		target["List.APP_DefaultProjectList.ClosedProjects"][Lang] = "Include Closed Projects";
		target["List.APP_DefaultProjectList.Tasks"][Lang] = "Tasks";
		// The texts ending in 'for Project ' and 'for Task ' keep a trailing space, so anything
		// appended directly after them stays separated from the last word.
		target["List.APP_DefaultProjectList.TasksForProject"][Lang] = "Tasks for Project ";
		target["List.APP_DefaultProjectList.Timesheets"][Lang] = "Time Sheet Entries";
		target["List.APP_DefaultProjectList.TimesheetsForProject"][Lang] = "Time Sheet Entries for Project ";
		target["List.APP_DefaultProjectList.Invoices"][Lang] = "Invoices";
		target["List.APP_DefaultProjectList.InvoicesForProject"][Lang] = "Invoices for Project ";
		target["List.APP_DefaultSickLeaveList.From"][Lang] = "From";
		target["List.APP_DefaultSickLeaveList.To"][Lang] = "To";
		target["List.APP_DefaultTaskList.TimeSheets"][Lang] = "Time Sheet Entries";
		target["List.APP_DefaultTaskList.TimeSheetsForTask"][Lang] = "Time Sheet Entries for Task ";
		target["List.APP_DefaultTaskList.IncludeClosedProjects"][Lang] = "Include Closed Projects";
		target["List.APP_DefaultTaskList.IncludeClosedTasks"][Lang] = "Include Closed Tasks";
		target["List.APP_DefaultTimesheetList.From"][Lang] = "From";
		target["List.APP_DefaultTimesheetList.To"][Lang] = "To";
		target["List.APP_DefaultVacationList.VacationEntitlement"][Lang] = "Vacation Entitlement";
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
		target["List.APP_DefaultTimeReportList.AttendanceTime"][Lang] = "Attendance [h]";
		target["List.APP_DefaultTimeReportList.BreakTime"][Lang] = "Break Time";
		target["List.APP_DefaultTimeReportList.Breaks"][Lang] = "Breaks";
		target["List.APP_DefaultTimeReportList.Code"][Lang] = "Code";
		target["List.APP_DefaultTimeReportList.Date"][Lang] = "Date";
		target["List.APP_DefaultTimeReportList.EndTime"][Lang] = "End";
		target["List.APP_DefaultTimeReportList.Fullname"][Lang] = "User";
		// Filter validation texts for the time report list. InvalidDateFilter covers a 'From' date
		// that is not before the 'To' date. UnequalYearsInFilter covers a range that spans two
		// calendar years, for example From in one December and To in the following January.
		target["List.APP_DefaultTimeReportList.InvalidDateFilter"][Lang] = "The 'From' date has to be before the 'To' date.";
		target["List.APP_DefaultTimeReportList.PlannedWorkingHours"][Lang] = "Target [h]";
		target["List.APP_DefaultTimeReportList.StartTime"][Lang] = "Start";
		target["List.APP_DefaultTimeReportList.Text"][Lang] = "Remark";
		target["List.APP_DefaultTimeReportList.UnsupportedVersion"][Lang] = "This report is supported in version 1.25 or higher.";
		target["List.APP_DefaultTimeReportList.WorkingTime"][Lang] = "Working Time [h]";
		target["List.APP_DefaultTimeReportList.UnequalYearsInFilter"][Lang] = "The 'From' and 'To' date must be in the same year.";
		target["List.APP_DefaultTimeReportList.Days"][Lang] = "Days";
		// The violation messages are composite format strings. OnBreakViolation has only {0},
		// while the others put the day or week start in {0} and the hours figure in {1}, just
		// before the 'h' suffix. For example, a date and 10.5 give 'Exceeded daily working time on
		// <date>: 10.5h'. Formatting a text that contains {1} with string.Format and only one
		// argument throws a FormatException.
		target["List.APP_DefaultWorkingTimeViolationList.OnBreakViolation"][Lang] = "No sufficent break time on {0}.";
		target["List.APP_DefaultWorkingTimeViolationList.OnHoursPerDayViolation"][Lang] = "Exceeded daily working time on {0}: {1}h";
		// The weekly variants put the start of the week into {0}, the daily ones a single day.
		// Each travel-time variant is its own key.
		target["List.APP_DefaultWorkingTimeViolationList.OnHoursPerWeekViolation"][Lang] = "Exceeded weekly working time including active travel time in the week beginning with {0}: {1}h";
		target["List.APP_DefaultWorkingTimeViolationList.OnHoursPerWeekIncludingActiveAndPassiveTravelTimeViolation"][Lang] = "Exceeded weekly working time including active and passive travel time in the week beginning with {0}: {1}h";
		target["List.APP_DefaultWorkingTimeViolationList.OnHoursPerDayIncludingActiveTravelTimeViolation"][Lang] = "Exceeded daily working time including active travel time on {0}: {1}h";
		target["List.APP_DefaultWorkingTimeViolationList.OnHoursPerDayIncludingActiveAndPassiveTravelTimeViolation"][Lang] = "Exceeded daily working time including active and passive travel time on {0}: {1}h";
		target["List.APP_DefaultWorkingTimeViolationList.InstallRecent"][Lang] = "Please upgrade to the newest version of daldavia to use that feature";
		target["List.APP_DefaultWorkingTimeViolationList.SelectWorkingTimeLimit"][Lang] = "Please select a working time limit in the global settings.";
		target["List.APP_DefaultWorkingTimeViolationList.WorkingtimeViolation"][Lang] = "Working Time Violation";
		// Action keys follow Action.<action name>.<condition>. Each of these texts describes one
		// condition on the selected time sheet entries or on the configuration.
		target["Action.APP_CreateInvoiceAction.HourlyRateIsMissing"][Lang] = "All selected time sheet entries require an hourly rate.";
		target["Action.APP_CreateInvoiceAction.NoProjectAssigned"][Lang] = "Not all selected time sheet entries are assigned to a project.";
		target["Action.APP_CreateInvoiceAction.AlreadyBilled"][Lang] = "Billed time sheet entries cannot be billed again.";
		target["Action.APP_CreateInvoiceAction.ProjectsNotEqual"][Lang] = "All selected time sheet entries have to be assigned to the same project.";
		// The text speaks of an hourly rate that cannot be determined, whatever the key name says,
		// and takes the entry's description as {0} inside quotes.
		target["Action.APP_CreateInvoiceAction.NoProjectOrTaskAssigned"][Lang] = "No hourly rate can be determined for the time sheet entry with description '{0}'.";
		// The article codes 'travelCosts' and 'serviceTime' are written into these texts
		// literally, so the messages must be edited if those codes are renamed.
		target["Action.APP_CreateInvoiceAction.TravelCostsArticleNotFound"][Lang] = "The article with the code 'travelCosts' could not be found.";
		target["Action.APP_CreateInvoiceAction.ServiceArticleNotFound"][Lang] = "The article with the code 'serviceTime' could not be found.";
		target["Action.APP_CreateInvoiceAction.DeviatingServicePeriod"][Lang] = "Deviating Service Period from Timesheets";
		target["Action.APP_CreateInvoiceAction.ProjectNotFound"][Lang] = "The selected project could not be loaded.";
		target["Action.APP_CreateInvoiceAction.CountryOfCompanyIsMissing"][Lang] = "The configuration of your company is not complete. The country of your company is missing.";
		// This key has only two segments, unlike the other Action keys, and its text reads as a
		// command label.
		target["Action.APP_CreateInvoiceReportAction"][Lang] = "Download Invoice Document as PDF";
		target["Action.APP_AssignTimesheetToInvoiceAction.WrongOrNoProjectAssigned"][Lang] = "Not all selected time sheet entries are assigned to the correct project.";
		target["Action.APP_AssignTimesheetToInvoiceAction.NoChangeOfInvoiceDetails"][Lang] = "This action does not result in an automatic update of the invoice items of the outgoing invoice.";
		target["Action.APP_SetArticleToInvoiceDetailAction.OnlyOneEntryPossible"][Lang] = "The execution of this action is only possible for one entry.";
		target["Action.APP_SetArticleToInvoiceDetailAction.NoArticleLoaded"][Lang] = "The selected article could not be laoded.";
		// These texts quote the field names 'Structure Invoice Number Prefix' and 'Number of
		// Digits in Invoice Sequence' literally, as does the GlobalSettings trigger message
		// further down. Renaming those fields means editing the strings as well.
		target["Action.APP_SetInvoiceNumberAutomaticAction.InvoiceNumberStructureMissing"][Lang] = "The configuration in Global Settings is not complete. The field 'Structure Invoice Number Prefix' is empty.";
		target["Action.APP_SetInvoiceNumberAutomaticAction.NumberOfInvoiceSequenceDigitsMissing"][Lang] = "The configuration in Global Settings is not complete. The field 'Number of Digits in Invoice Sequence' is empty.";
		target["Action.APP_SortInvoiceDetailUpAction.MoveUp"][Lang] = "Move Up";
		target["Action.APP_SortInvoiceDetailDownAction.MoveDown"][Lang] = "Move Down";
		// FormattingProfile keys have two or three segments. FormattingProfile.Billable and
		// FormattingProfile.Billable.Billable are separate keys that both read 'Billable'.
		target["FormattingProfile.Standard"][Lang] = "Standard";
		target["FormattingProfile.Customer"][Lang] = "Customer";
		target["FormattingProfile.Billable"][Lang] = "Billable";
		target["FormattingProfile.Billable.Billable"][Lang] = "Billable";
		target["FormattingProfile.Billable.NotBillable"][Lang] = "Not billable";
		// Report keys follow Report.<report>.<element>. Report.General carries no report name.
		target["Report.General.FullTextSearch"][Lang] = "Full-Text Search";
		target["Report.APP_RevenuePerCustomer.Name"][Lang] = "Revenue per Customer";
		target["Report.APP_RevenuePerCustomer.SalesTrend"][Lang] = "Sales Trend";
		target["Report.APP_SalesTrend.Name"][Lang] = "Sales Trend";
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
		target["Report.APP_TimeReport.OvertimeBeginOfPeriod"][Lang] = "Overtime";
		target["Report.APP_TimeReport.OvertimeInPeriod"][Lang] = "Overtime";
		target["Report.APP_TimeReport.OvertimeLumpSum"][Lang] = "Included Overtime Hours per Month";
		target["Report.APP_TimeReport.RemainingVacation"][Lang] = "Remaining Vacation Entitlement";
		target["Report.APP_TimeReport.TakenVacation"][Lang] = "Taken Vacation";
		target["Report.APP_TimeReport.TargetHours"][Lang] = "Target Hours";
		// The invoice document texts range from single words such as 'of' and 'with' to full
		// sentences. Each one is stored as written, with no formatting placeholders.
		target["Report.APP_InvoiceReport.Name"][Lang] = "Invoice Document";
		target["Report.APP_InvoiceReport.Timesheets"][Lang] = "Time sheets";
		target["Report.APP_InvoiceReport.FAO"][Lang] = "FAO";
		target["Report.APP_InvoiceReport.Invoice"][Lang] = "Invoice";
		target["Report.APP_InvoiceReport.InvoiceNumber"][Lang] = "Invoice Number";
		target["Report.APP_InvoiceReport.ServicePeriod"][Lang] = "Service Period";
		target["Report.APP_InvoiceReport.PaymentTarget"][Lang] = "Term of Payment";
		target["Report.APP_InvoiceReport.OnReceiptOfInvoice"][Lang] = "On receipt of invoice";
		target["Report.APP_InvoiceReport.Of"][Lang] = "of";
		target["Report.APP_InvoiceReport.InvoiceAmountNet"][Lang] = "Net Subtotal";
		target["Report.APP_InvoiceReport.InvoiceAmount"][Lang] = "Total Amount";
		target["Report.APP_InvoiceReport.Days"][Lang] = "Days";
		// The Eu variant names the reverse charge system, while the NotEu variant only states that
		// sales tax is excluded. This method only stores both texts.
		target["Report.APP_InvoiceReport.ReverseChargeTextEu"][Lang] = "According to the reverse charge system, the amounts listed above are exclusive of sales tax. The sales tax must be calculated and paid by the recipient of the service.";
		target["Report.APP_InvoiceReport.ReverseChargeTextNotEu"][Lang] = "The above amounts do not include sales tax. The sales tax must be calculated and paid by the recipient of the service.";
		// OnPaymentUntil, Reducing and DiscountedPaymentAmount are short fragments rather than
		// full sentences.
		target["Report.APP_InvoiceReport.OnPaymentUntil"][Lang] = "On payment until";
		target["Report.APP_InvoiceReport.Reducing"][Lang] = "with";
		target["Report.APP_InvoiceReport.DiscountedPaymentAmount"][Lang] = "discounted payment amount";
		target["Report.APP_InvoiceReport.OurBankAccount"][Lang] = "Our bank account";
		target["Report.APP_InvoiceReport.UsePaymentReference"][Lang] = "When making a bank transfer, please use the following payment reference";
		// Trigger keys have three or four segments that name the entity and the trigger before the
		// message, and all of them hold validation messages.
		target["Trigger.APP_TemplateQuery.APP_ValidateQueryAndPythonScript.ErrorMessage"][Lang] = "Please specifiy either a TCQL Query or a Python script.";
		target["Trigger.APP_WeeklyHoursOfWork.APP_PreventOverlapping"][Lang] = "A weekly hours of work entry already exists for that period.";
		target["Trigger.APP_Article.APP_PreventChangeDeleteDefault.DeleteNotAllowed"][Lang] = "This article must not be deleted.";
		target["Trigger.APP_Article.APP_PreventChangeDeleteDefault.ChangeOfCodeNotAllowed"][Lang] = "The code of this article must not be changed.";
		target["Trigger.APP_GlobalSettingsBeforeSave.InvoiceNumberPrefixStructureIsIncorrect"][Lang] = "'Structure Invoice Number Prefix': The expression is syntactically incorrect.";
		target["Trigger.APP_Invoice.APP_InsertUpdateBeforeSaveTrigger.InvoiceNumberNotUnique"][Lang] = "There is already an invoice with this invoice number.";
		target["Trigger.APP_Invoice.APP_InsertUpdateBeforeSaveTrigger.OnlyServerAllowed"][Lang] = "Creating invoices or changing invoice numbers is only possible on the server.";
		target["Trigger.APP_Invoice.APP_InsertUpdateBeforeSaveTrigger.NoCombinationOfDeviatingRevenueAndGrossRevenueAllowed"][Lang] = "The combined usage of 'Deviating Net Revenue' and 'Invoice Details' is not allowed. Arbitrary revenues can be created using 'Invoice Details'";
		target["Trigger.APP_CompanyOnInsertBeforeSaveTrigger.OnlyOneEntryPossible"][Lang] = "Only one company can be created.";
		// Navigation keys follow the menu path Navigation.<area>.<group>.<item>, with plural item
		// texts.
		target["Navigation.BaseData.Accounting.Article"][Lang] = "Articles";
		target["Navigation.BaseData.Accounting.Unit"][Lang] = "Units";
		target["Navigation.BaseData.Accounting.Company"][Lang] = "Companies";
    }
    /// <summary>
    /// The language code every assignment above uses as the second index, so changing it moves all
    /// of these texts into another language slot. Being static readonly, it is set once when the
    /// type is initialized and cannot be reassigned afterwards.
    /// </summary>
    private static readonly string Lang = "en";
}
/// <summary>
/// This class is generated. Your manual changes in this file will be lost. Please use the Extensions-file for any modifications.
/// </summary>
public static class NamedSetDefinitions
{
    /// <summary>
    /// Sets the friendly name of the APP_CurrentUserRoles named set in German and then in English.
    /// The two calls write different language slots, so their order does not change the outcome.
    /// </summary>
    public static void SetLocalizations(DaldaVia.Data.Localization.Default.DefaultLocalizer localizer)
    {
        NamedSetDefinitions_de.SetLocalizations(localizer);
        NamedSetDefinitions_en.SetLocalizations(localizer);
    }
}
/// <summary>
/// This class is generated. Your manual changes in this file will be lost. Please use the Extensions-file for any modifications.
/// </summary>
public static class NamedSetDefinitions_de
{
    /// <summary>
    /// The entry looked up by name is cast explicitly to ModelElementLocalizer. If it is of another
    /// type, the cast throws InvalidCastException and no German name is set; otherwise the name
    /// goes into the "de" slot of FriendlyName.
    /// </summary>
    public static void SetLocalizations(DaldaVia.Data.Localization.Default.DefaultLocalizer target)
    {
		((DaldaVia.Data.Localization.Default.ModelElementLocalizer)target.NamedSetDefinitions["APP_CurrentUserRoles"]).FriendlyName[Lang] = "Meine Rollen";
    }
    /// <summary>
    /// German code used only by this class; NamedSetDefinitions_en keeps its own separate "en"
    /// field.
    /// </summary>
    private static readonly string Lang = "de";
}
/// <summary>
/// This class is generated. Your manual changes in this file will be lost. Please use the Extensions-file for any modifications.
/// </summary>
public static class NamedSetDefinitions_en
{
    /// <summary>
    /// Same lookup and cast as the German variant, but writing the "en" slot of the same
    /// FriendlyName. After both calls the entry holds one name per language.
    /// </summary>
    public static void SetLocalizations(DaldaVia.Data.Localization.Default.DefaultLocalizer target)
    {
		((DaldaVia.Data.Localization.Default.ModelElementLocalizer)target.NamedSetDefinitions["APP_CurrentUserRoles"]).FriendlyName[Lang] = "My User Roles";
    }
    /// <summary>
    /// English code used only by this class, in the same way as the German one above.
    /// </summary>
    private static readonly string Lang = "en";
}
/// <summary>
/// This class is generated. Your manual changes in this file will be lost. Please use the Extensions-file for any modifications.
/// </summary>
public static class NavigationModuleFriendlyNames
{
    /// <summary>
    /// Calls the German methods first and the English ones second. Within each language, commands
    /// come first, then sections, then modules, and all six calls receive the same localizer
    /// through the parameter app.
    /// </summary>
    public static void SetNavigationModuleFriendlyNames(DaldaVia.Data.Localization.Default.DefaultLocalizer app)
    {
        NavigationModuleFriendlyNames_de.CreateDefaultInvariantFriendlyNamesForCommands(app);
        NavigationModuleFriendlyNames_de.CreateDefaultInvariantFriendlyNamesForSections(app);
        NavigationModuleFriendlyNames_de.CreateDefaultInvariantFriendlyNamesForModules(app);
        NavigationModuleFriendlyNames_en.CreateDefaultInvariantFriendlyNamesForCommands(app);
        NavigationModuleFriendlyNames_en.CreateDefaultInvariantFriendlyNamesForSections(app);
        NavigationModuleFriendlyNames_en.CreateDefaultInvariantFriendlyNamesForModules(app);
	}
}
}
