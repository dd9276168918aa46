/*
 * Fills English display texts into the data model's localization objects. SetLocalizations is the
 * entry point. It looks up one EntityLocalizer per entity key in a DefaultLocalizer and hands it
 * to a setter. That setter is either in this class or is the setter of the same name in
 * DaldaVia.UI.Common.DataModel.Localization.Entities_en. Each setter writes strings under the Lang
 * key into the entity's own name and into its Properties, Relations, ValidationRules and
 * Permissions entries, which are addressed by member key. The global-settings and user-detail
 * setters first run the UI.Common setter and then add the members of this model.
 */
using System.Linq;
using DaldaVia.Data.Localization.Default;

namespace DaldaVia.Programmability.DataModel.Localization
{
	/// <summary>
	/// A static holder of English setters. Each method writes only into the localizer passed to it.
	/// No state is kept between calls apart from the language key.
	/// </summary>
	public static class Entities_en
	{
		/// <summary>
		/// Language key used as the index for every string this class writes. The UI.Common setters
		/// called here are not passed this value, so it does not steer what they write.
		/// </summary>
		static readonly string Lang = "en";
		
		/// <summary>
		/// Labels the compensatory-time entity. BeginTime and EndTime are shown as first and last
		/// day. The two rule texts state the bounds: with 'All-Day' off, begin and end fall on one
		/// calendar day, and end is never before begin.
		/// </summary>
		public static void SetCompensatoryTimeLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Compensatory Time";
			target.Properties["APP_BeginTime"].FriendlyName[Lang] = "First day of compensatory time";
			target.Properties["APP_Description"].FriendlyName[Lang] = "Description";
			target.Properties["APP_DurationInHours"].FriendlyName[Lang] = "Duration [h]";
			target.Properties["APP_EndTime"].FriendlyName[Lang] = "Last day of compensatory time";
			target.Properties["APP_IsWholeDay"].FriendlyName[Lang] = "All-Day";
			target.Relations["APP_UserDetail"].FriendlyName[Lang] = "User";
			// The relation gets two texts. FriendlyName names the related entity ("User"), and
			// BackReferenceFriendlyName names this entity on the reverse side. Here that back text
			// is singular, while most setters below use plurals such as "Sick Leaves".
			target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Compensatory Time";
			target.ValidationRules["APP_ValidateBeginTimeEndTimeSameDay"].ErrorMessage[Lang] = "Begin and end have to be within the same calendar day if 'All-Day' is not selected.";
			target.ValidationRules["APP_ValidateCompensatoryTimeBeginEndTime"].ErrorMessage[Lang] = "The end time has to be after or equals begin time.";
		}
		
		/// <summary>
		/// Only the entity name and two properties get English text here. The Country relation
		/// labels are set by the setters of the entities that hold that relation, Customer and
		/// WorkingTimeLimit.
		/// </summary>
		public static void SetCountryLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Country";
			target.Properties["APP_CountryName"].FriendlyName[Lang] = "Country Name";
			target.Properties["APP_IsoCode"].FriendlyName[Lang] = "ISO-Code (two-digit)";
		}
		
		/// <summary>
		/// Several keys here match Invoice members: InvoiceDate, InvoiceNumber and
		/// DeviatingRevenue. Of these, only the date label differs: "Invoice Date" here and "Date"
		/// on Invoice.
		/// </summary>
		public static void SetCreateInvoiceParameterLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Create Invoice";
			target.Properties["APP_InvoiceDate"].FriendlyName[Lang] = "Invoice Date";
			target.Properties["APP_InvoiceDescription"].FriendlyName[Lang] = "Description";
			target.Properties["APP_InvoiceNumber"].FriendlyName[Lang] = "Invoice Number";
			target.Properties["APP_DeviatingRevenue"].FriendlyName[Lang] = "Deviating Revenue";
		}
		
		/// <summary>
		/// Customer's HourlyRate is labelled plainly "Hourly Rate". Project, Task and Timesheet
		/// label their own HourlyRate "Different Hourly Rate" and add HourlyRateCustomer,
		/// HourlyRateProject or HourlyRateProjectOrTask labels, so the text names the level each
		/// rate belongs to.
		/// </summary>
		public static void SetCustomerLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Customer";
			target.Properties["APP_Code"].FriendlyName[Lang] = "Customer Code";
			target.Properties["APP_CommercialRegNumber"].FriendlyName[Lang] = "Commercial Register Number";
			target.Properties["APP_CompanyName"].FriendlyName[Lang] = "Company Name";
			target.Properties["APP_ContactInfo"].FriendlyName[Lang] = "Contact Information";
			target.Properties["APP_Email"].FriendlyName[Lang] = "Email";
			target.Properties["APP_Fax"].FriendlyName[Lang] = "Fax";
			target.Properties["APP_HourlyRate"].FriendlyName[Lang] = "Hourly Rate";
			target.Properties["APP_InvoiceFAO"].FriendlyName[Lang] = "Invoice FAO";
			target.Properties["APP_InvoicingRules"].FriendlyName[Lang] = "Invoicing Rules";
			target.Properties["APP_Phone"].FriendlyName[Lang] = "Phone";
			target.Properties["APP_Street"].FriendlyName[Lang] = "Street";
			target.Properties["APP_Town"].FriendlyName[Lang] = "Town";
			target.Properties["APP_VatID"].FriendlyName[Lang] = "VAT ID";
			target.Properties["APP_ZipCode"].FriendlyName[Lang] = "ZIP Code";
			target.Relations["APP_Country"].FriendlyName[Lang] = "Country";
			target.Relations["APP_Country"].BackReferenceFriendlyName[Lang] = "Customers";
		}
		
		/// <summary>
		/// Department gets only a code and a description label. Its link to users is labelled from
		/// the UserDetail side, where the back label is "Users".
		/// </summary>
		public static void SetDepartmentLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Department";
			target.Properties["APP_Code"].FriendlyName[Lang] = "Code";
			target.Properties["APP_Description"].FriendlyName[Lang] = "Description";
		}
		
		/// <summary>
		/// Besides properties and the user relation, this setter fills Permissions error texts,
		/// which state the access rule in words: public profiles and one's own. It also fills three
		/// validation rule texts, each tying a key-figure option to a key figure being entered.
		/// </summary>
		public static void SetFormattingProfileLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Formatting Profile";
			target.Properties["APP_Name"].FriendlyName[Lang] = "Name";
			target.Properties["APP_CaptionExpression"].FriendlyName[Lang] = "Caption Expression";
			target.Properties["APP_FooterExpression"].FriendlyName[Lang] = "Footer Expression";
			target.Properties["APP_BackgroundExpression"].FriendlyName[Lang] = "Background Expression";
			target.Properties["APP_SortOrder"].FriendlyName[Lang] = "Sort Order";
			target.Properties["APP_KeyFigureExpression"].FriendlyName[Lang] = "Key Figure Expression";
			target.Properties["APP_KeyFigureFormatPattern"].FriendlyName[Lang] = "Number Format for Key Figure";
			target.Properties["APP_ShowKeyFigureInPercent"].FriendlyName[Lang] = "Show Key Figure in Percent";
			target.Properties["APP_UsePlannedHoursOfWorkAsBaseForKeyFigure"].FriendlyName[Lang] = "Use Planned Hours of Work as Base for Percentage";
			// These permission entries receive only an ErrorMessage. The TemplateQuery and
			// TimesheetTemplate setters also set a FriendlyName on theirs.
			target.Permissions["APP_ReadFormattingProfile"].ErrorMessage[Lang] = "You can only read public and your own formatting profiles.";
			target.Permissions["APP_WriteFormattingProfile"].ErrorMessage[Lang] = "You are only allowed to change public and your own formatting profiles.";
			target.Relations["APP_UserDetail"].FriendlyName[Lang] = "User";
			target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Formatting Profiles";
			target.ValidationRules["APP_ShowKeyFigureInPercentNotValid"].FriendlyName[Lang] = "";
			// The three messages all refer to the value labelled by KeyFigureExpression above.
			// They say "key figure" in their own wording rather than quoting that label.
			target.ValidationRules["APP_ShowKeyFigureInPercentNotValid"].ErrorMessage[Lang] = "You can only show the key figure in percent, if you have entered a key figure.";
			target.ValidationRules["APP_KeyFigureFormatPatternNotValid"].FriendlyName[Lang] = "";
			target.ValidationRules["APP_KeyFigureFormatPatternNotValid"].ErrorMessage[Lang] = "You can only enter a format pattern for the key figure, if you have entered a key figure.";
			target.ValidationRules["APP_UsePlannedHoursOfWorkAsBaseForKeyFigureNotValid"].FriendlyName[Lang] = "";
			target.ValidationRules["APP_UsePlannedHoursOfWorkAsBaseForKeyFigureNotValid"].ErrorMessage[Lang] = "You can only use the planned hours of work as base for the key figure, if you have entered a key figure.";
		}
		
		/// <summary>
		/// The FormattingProfile relation links each color entry to a profile. Its back label
		/// "Formatting Profile Colors" is the plural of this entity's name.
		/// </summary>
		public static void SetFormattingProfileColorLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Formatting Profile Color";
			target.Properties["APP_Caption"].FriendlyName[Lang] = "Caption";
			target.Properties["APP_Color"].FriendlyName[Lang] = "Color";
			target.Relations["APP_FormattingProfile"].FriendlyName[Lang] = "Formatting Profile";
			target.Relations["APP_FormattingProfile"].BackReferenceFriendlyName[Lang] = "Formatting Profile Colors";
		}
		
		/// <summary>
		/// Builds on the shared settings labels. The UI.Common setter runs first on the same
		/// target, and the lines after it add labels for the members of this model. If both touch
		/// the same key, this method's assignment comes later in time.
		/// </summary>
		public static void SetGlobalSettingsLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
		{
			// Must stay first. Moved below the assignments, the shared setter would run after them
			// for any key both touch.
			DaldaVia.UI.Common.DataModel.Localization.Entities_en.SetGlobalSettingsLocalization(target);
			target.Properties["APP_AllowDurationTimesheets"].FriendlyName[Lang] = "Allow Duration Timesheets";
			target.Properties["APP_IncludeDurationTimesheetsInHoursOfWork"].FriendlyName[Lang] = "Include Duration Timesheets in Hours of Work";
			target.Properties["APP_ShowAbsoluteWorkingTimeInCalendar"].FriendlyName[Lang] = "Show Absolute Working Time in Calendar";
			target.Properties["APP_NumberOfItemsInLists"].FriendlyName[Lang] = "Number of Items in Lists";
			target.Properties["APP_NumberOfItemsInRelationCells"].FriendlyName[Lang] = "Number of Items in Relation Cells";
			// CalendarWeekRule is a relation here. The entity of the same key gets its labels from
			// the UI.Common setter called in SetLocalizations.
			target.Relations["APP_CalendarWeekRule"].FriendlyName[Lang] = "Calendar Week Rule";
			target.Permissions["APP_GlobalSettingsWrite"].ErrorMessage[Lang] = "Only administrators are allowed to modify settings.";
			// The Reporting* keys share a prefix, but the labels leave it out ("Show Filter",
			// "Page Orientation"), so the prefix never appears in the text.
			target.Properties["APP_ReportingShowFilter"].FriendlyName[Lang] = "Show Filter";
			target.Properties["APP_ReportingPageOrientation"].FriendlyName[Lang] = "Page Orientation";
			target.Properties["APP_ReportingPageWidth"].FriendlyName[Lang] = "Paper Width";
			target.Properties["APP_ReportingPageHeight"].FriendlyName[Lang] = "Paper Height";
			target.Properties["APP_ReportingFontFamily"].FriendlyName[Lang] = "Font Family";
			// Units go in square brackets inside the label: [pt] here, and [h] or [m] in other
			// setters of this class.
			target.Properties["APP_ReportingFontSize"].FriendlyName[Lang] = "Font Size [pt]";
			target.Properties["APP_ReportingWrapMode"].FriendlyName[Lang] = "Wrap Mode";
			target.Properties["APP_ReportingMainColor"].FriendlyName[Lang] = "Main Color";
			// The daily, weekly and break switches are labelled here. The figures those checks
			// refer to are labelled by the WorkingTimeLimit relation below and by
			// SetWorkingTimeLimitLocalization.
			target.Properties["APP_DailyWorkingTimeCheckIsActive"].FriendlyName[Lang] = "Validate Daily Working Time";
			target.Properties["APP_WeeklyWorkingTimeCheckIsActive"].FriendlyName[Lang] = "Validate Weekly Working Time";
			target.Properties["APP_BreakCheckIsActive"].FriendlyName[Lang] = "Validate Breaks";
			target.Properties["APP_TravelTimeIsWorkingTime"].FriendlyName[Lang] = "Travel Time is Working Time (obsolete)";
			target.Relations["APP_WorkingTimeLimit"].FriendlyName[Lang] = "Working Time Limit";
			target.Relations["APP_WorkingTimeLimit"].BackReferenceFriendlyName[Lang] = "Global Settings";
			// Both calendar display switches also exist on UserDetail with the same labels. Edit
			// both places together if one text changes.
			target.Properties["APP_ShowOvertimeInTimesheetCalendar"].FriendlyName[Lang] = "Show Overtime in Timesheet Calendar";
			target.Properties["APP_ShowRemainingVacationsInTimesheetCalendar"].FriendlyName[Lang] = "Show Remaining Vacation Time in Timesheet Calendar";
			target.Properties["APP_NumberOfItemsPerPageEditableLists"].FriendlyName[Lang] = "Number of Items in Editable Lists per Page";
		}
		
		/// <summary>
		/// Costs and ReadOnlyCosts are both shown as "Costs". Revenue is "Calculated Revenue" and
		/// ReadOnlyRevenue is "Revenue". DeviatingRevenue uses the same label as on the
		/// create-invoice parameter.
		/// </summary>
		public static void SetInvoiceLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Outgoing Invoice";
			target.Properties["APP_Costs"].FriendlyName[Lang] = "Costs";
			target.Properties["APP_Description"].FriendlyName[Lang] = "Description";
			target.Properties["APP_InvoiceDate"].FriendlyName[Lang] = "Date";
			target.Properties["APP_InvoiceNumber"].FriendlyName[Lang] = "Invoice Number";
			target.Properties["APP_PaymentReceivedOn"].FriendlyName[Lang] = "Payment Received on";
			target.Properties["APP_Revenue"].FriendlyName[Lang] = "Calculated Revenue";
			target.Properties["APP_DeviatingRevenue"].FriendlyName[Lang] = "Deviating Revenue";
			target.Properties["APP_Period"].FriendlyName[Lang] = "Period";
			target.Properties["APP_ReadOnlyCosts"].FriendlyName[Lang] = "Costs";
			target.Properties["APP_ReadOnlyRevenue"].FriendlyName[Lang] = "Revenue";
			target.Relations["APP_Project"].FriendlyName[Lang] = "Project";
			// Invoices link to a project here. The Timesheet setter labels the link from time
			// sheet entries to invoices, with "Time Sheet Entries" as its back label.
			target.Relations["APP_Project"].BackReferenceFriendlyName[Lang] = "Invoices";
		}
		
		/// <summary>
		/// Each holiday refers to a calendar through LegalHolidayCalendar. The calendar entity and
		/// the user's link to it are labelled in SetLegalHolidayCalendarLocalization and
		/// SetUserDetailLocalization.
		/// </summary>
		public static void SetLegalHolidayLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Holiday";
			target.Properties["APP_LegalHolidayDate"].FriendlyName[Lang] = "Date";
			target.Properties["APP_LegalHolidayName"].FriendlyName[Lang] = "Name";
			target.Relations["APP_LegalHolidayCalendar"].FriendlyName[Lang] = "Legal Holiday Calendar";
			target.Relations["APP_LegalHolidayCalendar"].BackReferenceFriendlyName[Lang] = "Legal Holidays";
		}
		
		/// <summary>
		/// Only the name property is labelled. The relations pointing at calendars are labelled in
		/// the holiday and user-detail setters.
		/// </summary>
		public static void SetLegalHolidayCalendarLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Legal Holiday Calendar";
			target.Properties["APP_LegalHolidayCalendarName"].FriendlyName[Lang] = "Name";
		}
		
		/// <summary>
		/// IsActiveTravelTime is labelled "Active Travel Time". The WorkingTimeLimit labels
		/// separate limits including active travel time from those including active and passive
		/// travel time, the same split this label names.
		/// </summary>
		public static void SetMeansOfTransportLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Means of Transport";
			target.Properties["APP_Code"].FriendlyName[Lang] = "Code";
			target.Properties["APP_Description"].FriendlyName[Lang] = "Description";
			target.Properties["APP_IsActiveTravelTime"].FriendlyName[Lang] = "Active Travel Time";
		}
		
		/// <summary>
		/// Unlike most rules in this class, this rule gets a display name of its own, as the
		/// WorkingTimeLimit rules do.
		/// </summary>
		public static void SetOvertimeCorrectionLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Overtime Correction";
			target.Properties["APP_Description"].FriendlyName[Lang] = "Description";
			target.Properties["APP_EffectiveDate"].FriendlyName[Lang] = "Effective Date";
			// OvertimeInHours carries no [h] suffix in its label. The rule message below mentions
			// hours in words.
			target.Properties["APP_OvertimeInHours"].FriendlyName[Lang] = "Overtime";
			target.Relations["APP_UserDetail"].FriendlyName[Lang] = "User";
			target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Overtime Corrections";
			target.ValidationRules["APP_NoEmptyOvertimeCorrection"].FriendlyName[Lang] = "No Empty Overtime Correction";
			target.ValidationRules["APP_NoEmptyOvertimeCorrection"].ErrorMessage[Lang] = "A value for overtime in hours at the given date has to be provided.";
		}
		
		/// <summary>
		/// Labels projects and two rule texts: the end date comes after the start date, and a
		/// fixed-price project is billable. HourlyRate, HourlyRateCustomer and HourlyRateActual sit
		/// side by side, labelled as the project's different rate, the customer's rate and the
		/// actual rate.
		/// </summary>
		public static void SetProjectLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Project";
			target.Properties["APP_Billable"].FriendlyName[Lang] = "Billable";
			// The budget exists as money and as hours. The two are told apart only by the
			// "(monetary)" and "[h]" parts of the labels. Task uses the same pair of keys.
			target.Properties["APP_Budget"].FriendlyName[Lang] = "Project Budget (monetary)";
			target.Properties["APP_BudgetInHours"].FriendlyName[Lang] = "Project Budget [h]";
			target.Properties["APP_Closed"].FriendlyName[Lang] = "Closed";
			target.Properties["APP_Code"].FriendlyName[Lang] = "Project Code";
			target.Properties["APP_Description"].FriendlyName[Lang] = "Description";
			target.Properties["APP_EndDate"].FriendlyName[Lang] = "End Date";
			target.Properties["APP_ExternalProjectCode"].FriendlyName[Lang] = "External Project Code";
			target.Properties["APP_FixedPrice"].FriendlyName[Lang] = "Fixed Price";
			target.Properties["APP_HourlyRate"].FriendlyName[Lang] = "Different Hourly Rate";
			target.Properties["APP_InvoicingRules"].FriendlyName[Lang] = "Invoicing Rules";
			target.Properties["APP_ProjectName"].FriendlyName[Lang] = "Project Name";
			target.Properties["APP_StartDate"].FriendlyName[Lang] = "Start Date";
			target.Properties["APP_Fullname"].FriendlyName[Lang] = "Full Name";
			target.Properties["APP_HourlyRateActual"].FriendlyName[Lang] = "Actual Hourly Rate";
			target.Properties["APP_HourlyRateCustomer"].FriendlyName[Lang] = "Hourly Rate of Customer";
			target.Relations["APP_Customer"].FriendlyName[Lang] = "Customer";
			target.Relations["APP_Customer"].BackReferenceFriendlyName[Lang] = "Projects";
			target.ValidationRules["APP_ValidateStartDateLowerEqEndDate"].FriendlyName[Lang] = "";
			target.ValidationRules["APP_ValidateStartDateLowerEqEndDate"].ErrorMessage[Lang] = "The end date has to be after the start date.";
			target.ValidationRules["APP_ValidateBillableIfFixedPrice"].FriendlyName[Lang] = "";
			target.ValidationRules["APP_ValidateBillableIfFixedPrice"].ErrorMessage[Lang] = "A fixed price project has to be billable.";
		}
		
		/// <summary>
		/// Has the same shape as the Vacation setter: first and last day, all-day flag, duration,
		/// and two rules under the same keys. Rule keys are looked up in this entity's own
		/// ValidationRules. So "APP_ValidateVacationBeginEndTime" gets sick-leave wording here and
		/// leaves the Vacation text as it is.
		/// </summary>
		public static void SetSickLeaveLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Sick Leave";
			target.Properties["APP_BeginTime"].FriendlyName[Lang] = "First Day of Sick Leave";
			target.Properties["APP_Description"].FriendlyName[Lang] = "Description";
			target.Properties["APP_EndTime"].FriendlyName[Lang] = "Last Day of Sick Leave";
			target.Properties["APP_IsWholeDay"].FriendlyName[Lang] = "All-Day";
			target.Properties["APP_DurationInHours"].FriendlyName[Lang] = "Duration [h]";
			target.Relations["APP_UserDetail"].FriendlyName[Lang] = "User";
			target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Sick Leaves";
			target.ValidationRules["APP_ValidateVacationBeginEndTime"].FriendlyName[Lang] = "";
			target.ValidationRules["APP_ValidateVacationBeginEndTime"].ErrorMessage[Lang] = "First day of sick leave must be equal or before the last day of sick leave.";
			target.ValidationRules["APP_ValidateBeginTimeEndTimeSameDay"].FriendlyName[Lang] = "";
			target.ValidationRules["APP_ValidateBeginTimeEndTimeSameDay"].ErrorMessage[Lang] = "First and last day of a sick leave must be the same if it is not an all-day sick leave.";
		}
		
		/// <summary>
		/// Tasks sit under a project through the Project relation, and the ProjectRequired text
		/// states that this relation has to be set. The NoBilling rule text limits that flag to
		/// tasks of billable projects, the condition ProjectIsBillable is labelled for.
		/// </summary>
		public static void SetTaskLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Task";
			target.Properties["APP_Budget"].FriendlyName[Lang] = "Budget (monetary)";
			target.Properties["APP_BudgetInHours"].FriendlyName[Lang] = "Budget [h]";
			target.Properties["APP_Code"].FriendlyName[Lang] = "Task Code";
			target.Properties["APP_Description"].FriendlyName[Lang] = "Description";
			target.Properties["APP_HourlyRate"].FriendlyName[Lang] = "Different Hourly Rate";
			target.Properties["APP_NoBilling"].FriendlyName[Lang] = "No Billing";
			target.Properties["APP_Billable"].FriendlyName[Lang] = "Billable";
			target.Properties["APP_Fullname"].FriendlyName[Lang] = "Full Name";
			target.Properties["APP_HourlyRateActual"].FriendlyName[Lang] = "Actual Hourly Rate";
			target.Properties["APP_HourlyRateProject"].FriendlyName[Lang] = "Hourly Rate of Project";
			target.Properties["APP_ProjectIsBillable"].FriendlyName[Lang] = "Project is Billable";
			target.Properties["APP_Closed"].FriendlyName[Lang] = "Closed";
			target.Relations["APP_Project"].FriendlyName[Lang] = "Project";
			target.Relations["APP_Project"].BackReferenceFriendlyName[Lang] = "Tasks";
			// The same rule key appears in SetTimesheetLocalization with different wording. Each
			// entity's ValidationRules holds its own entry.
			target.ValidationRules["APP_ValidateNoBillingSettable"].FriendlyName[Lang] = "";
			target.ValidationRules["APP_ValidateNoBillingSettable"].ErrorMessage[Lang] = "Only tasks assigned to a billable project can set 'No Billing'.";
			target.ValidationRules["APP_ProjectRequired"].FriendlyName[Lang] = "";
			target.ValidationRules["APP_ProjectRequired"].ErrorMessage[Lang] = "A task has to be assigned to a project.";
		}
		
		/// <summary>
		/// Labels template queries: query text, a Python script field, sort order, names, and the
		/// relation to a target entity. It also labels one write permission, whose message limits
		/// changes to administrators.
		/// </summary>
		public static void SetTemplateQueryLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Template Query";
			target.Properties["APP_Query"].FriendlyName[Lang] = "Query";
			target.Properties["APP_PythonScript"].FriendlyName[Lang] = "Python Script";
			target.Properties["APP_SortOrder"].FriendlyName[Lang] = "Sort Order";
			target.Properties["APP_TemplateQueryInvariantFriendlyName"].FriendlyName[Lang] = "Display Name";
			target.Properties["APP_TemplateQueryName"].FriendlyName[Lang] = "Name";
			target.Relations["APP_TargetEntity"].FriendlyName[Lang] = "Entity";
			target.Relations["APP_TargetEntity"].BackReferenceFriendlyName[Lang] = "Template Queries";
			// This permission's FriendlyName is set to its own key string, not to a prose label.
			// SetTimesheetTemplateLocalization does the same for both of its permissions.
			target.Permissions["APP_TemplateQueryPermissionWrite"].FriendlyName[Lang] = "APP_TemplateQueryPermissionWrite";
			target.Permissions["APP_TemplateQueryPermissionWrite"].ErrorMessage[Lang] = "Only administrators are allowed to modify template queries.";
		}
		
		/// <summary>
		/// Time sheet entries have the most relations in this class: invoice, means of transport,
		/// project, task, user and working-time weight. The *Actual keys reuse plain labels
		/// ("Date", "Company Name", "Project Code"), with "for From-To Bookings" added on begin and
		/// end.
		/// </summary>
		public static void SetTimesheetLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Time Sheet";
			target.Properties["APP_BeginTime"].FriendlyName[Lang] = "Start";
			target.Properties["APP_Description"].FriendlyName[Lang] = "Description";
			target.Properties["APP_EndTime"].FriendlyName[Lang] = "End";
			target.Properties["APP_HourlyRate"].FriendlyName[Lang] = "Different Hourly Rate";
			target.Properties["APP_HourlyRateBilled"].FriendlyName[Lang] = "Billed Hourly Rate";
			// "Specify Duration" is the flag that the break rule message below calls a duration
			// time sheet entry. GlobalSettings labels the switches that allow such entries and
			// include them in hours of work.
			target.Properties["APP_IsDurationTimesheet"].FriendlyName[Lang] = "Specify Duration";
			target.Properties["APP_JourneyDistance"].FriendlyName[Lang] = "Distance Relevant for Mileage Allowance";
			target.Properties["APP_JourneyFrom"].FriendlyName[Lang] = "Journey From";
			target.Properties["APP_JourneyTo"].FriendlyName[Lang] = "Journey To";
			target.Properties["APP_Location"].FriendlyName[Lang] = "Location";
			target.Properties["APP_NoBilling"].FriendlyName[Lang] = "No Billing";
			target.Properties["APP_BeginTimeActual"].FriendlyName[Lang] = "Start for From-To Bookings";
			target.Properties["APP_Billable"].FriendlyName[Lang] = "Billable";
			target.Properties["APP_Billed"].FriendlyName[Lang] = "Billed";
			target.Properties["APP_CompanyNameActual"].FriendlyName[Lang] = "Company Name";
			target.Properties["APP_DateActual"].FriendlyName[Lang] = "Date";
			// Duration is labelled in two units, [pd] and [h]. The bracket texts are kept as they
			// stand.
			target.Properties["APP_DurationInDays"].FriendlyName[Lang] = "Duration [pd]";
			target.Properties["APP_DurationInHours"].FriendlyName[Lang] = "Duration [h]";
			target.Properties["APP_EndTimeActual"].FriendlyName[Lang] = "End for From-To Bookings";
			target.Properties["APP_HourlyRateActual"].FriendlyName[Lang] = "Actual Hourly Rate";
			target.Properties["APP_HourlyRateProjectOrTask"].FriendlyName[Lang] = "Hourly Rate of Project or Task";
			target.Properties["APP_ProjectCodeActual"].FriendlyName[Lang] = "Project Code";
			target.Properties["APP_ProjectOrTaskIsBillable"].FriendlyName[Lang] = "Project or Task is Billable";
			target.Properties["APP_Revenue"].FriendlyName[Lang] = "Revenue";
			// Every relation below uses "Time Sheet Entries" as its back label, so each related
			// entity shows this link under the same words.
			target.Relations["APP_Invoice"].FriendlyName[Lang] = "Outgoing Invoice";
			target.Relations["APP_Invoice"].BackReferenceFriendlyName[Lang] = "Time Sheet Entries";
			target.Relations["APP_JourneyMeansOfTransport"].FriendlyName[Lang] = "Means Of Transport";
			target.Relations["APP_JourneyMeansOfTransport"].BackReferenceFriendlyName[Lang] = "Time Sheet Entries";
			target.Relations["APP_Project"].FriendlyName[Lang] = "Project";
			target.Relations["APP_Project"].BackReferenceFriendlyName[Lang] = "Time Sheet Entries";
			target.Relations["APP_Task"].FriendlyName[Lang] = "Task";
			target.Relations["APP_Task"].BackReferenceFriendlyName[Lang] = "Time Sheet Entries";
			target.Relations["APP_UserDetail"].FriendlyName[Lang] = "User";
			target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Time Sheet Entries";
			target.Relations["APP_WorkingTimeWeight"].FriendlyName[Lang] = "Weight";
			target.Relations["APP_WorkingTimeWeight"].BackReferenceFriendlyName[Lang] = "Time Sheet Entries";
			target.ValidationRules["APP_IfFixedPriceNoHourlyRate"].FriendlyName[Lang] = "";
			target.ValidationRules["APP_IfFixedPriceNoHourlyRate"].ErrorMessage[Lang] = "The hourly rate cannot be set for fixed price projects.";
			target.ValidationRules["APP_ValidateStartEndTime"].FriendlyName[Lang] = "";
			target.ValidationRules["APP_ValidateStartEndTime"].ErrorMessage[Lang] = "The end time has to be after the begin time.";
			target.ValidationRules["APP_ValidateNoBillingSettable"].FriendlyName[Lang] = "";
			target.ValidationRules["APP_ValidateNoBillingSettable"].ErrorMessage[Lang] = "Only time sheets related to a billable project or task can be marked not to be billed.";
			// By their texts, these two rules form a pair: a chosen task needs a chosen project,
			// and the task must belong to that project. Task's ProjectRequired text states the
			// same tie from the task side.
			target.ValidationRules["APP_ValidateTaskProjectSet"].FriendlyName[Lang] = "";
			target.ValidationRules["APP_ValidateTaskProjectSet"].ErrorMessage[Lang] = "If a task has been selected a project has to be selected as well.";
			target.ValidationRules["APP_ValidateTaskBelongsToProject"].FriendlyName[Lang] = "";
			target.ValidationRules["APP_ValidateTaskBelongsToProject"].ErrorMessage[Lang] = "The selected task has to belong to the selected project.";
			target.ValidationRules["APP_ValidateStartEndOnSameDay"].FriendlyName[Lang] = "";
			target.ValidationRules["APP_ValidateStartEndOnSameDay"].ErrorMessage[Lang] = "Begin- and end time must be on the same day.";
			// This rule key also appears in SetWorkingTimeWeightLocalization, where the text says
			// a break has weight 0. Here the text forbids break weights on duration entries.
			target.ValidationRules["APP_ValidateBreak"].FriendlyName[Lang] = "";
			target.ValidationRules["APP_ValidateBreak"].ErrorMessage[Lang] = "Duration time sheet entries must not use working time weights, that are marked as break.";
			target.ValidationRules["APP_ProjectMustNotBeClosed"].FriendlyName[Lang] = "";
			target.ValidationRules["APP_ProjectMustNotBeClosed"].ErrorMessage[Lang] = "You must not select a closed project.";
		}
		
		/// <summary>
		/// APP_Timesheet is a property on templates, labelled "Timesheet", not a relation. Both
		/// permissions use their keys as FriendlyName and carry messages that leave other users'
		/// templates to administrators.
		/// </summary>
		public static void SetTimesheetTemplateLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Timesheet Template";
			target.Properties["APP_TemplateSortOrder"].FriendlyName[Lang] = "Sort Order";
			target.Properties["APP_TemplateTitle"].FriendlyName[Lang] = "Title";
			target.Properties["APP_Timesheet"].FriendlyName[Lang] = "Timesheet";
			target.Relations["APP_UserDetail"].FriendlyName[Lang] = "User";
			target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Timesheet Templates";
			target.Permissions["APP_TimesheetTemplatePermissionRead"].FriendlyName[Lang] = "APP_TimesheetTemplatePermissionRead";
			target.Permissions["APP_TimesheetTemplatePermissionRead"].ErrorMessage[Lang] = "Only administrators are allowed to see templates from other users.";
			target.Permissions["APP_TimesheetTemplatePermissionWrite"].FriendlyName[Lang] = "APP_TimesheetTemplatePermissionWrite";
			target.Permissions["APP_TimesheetTemplatePermissionWrite"].ErrorMessage[Lang] = "Only administrators are allowed to modify templates from other users.";
		}
		
		/// <summary>
		/// Layers this model's user fields over the shared ones, in the same order as
		/// SetGlobalSettingsLocalization: the UI.Common setter runs first, then the local labels.
		/// </summary>
		public static void SetUserDetailLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
		{
			DaldaVia.UI.Common.DataModel.Localization.Entities_en.SetUserDetailLocalization(target);
			target.Properties["APP_DateOfJoining"].FriendlyName[Lang] = "Date of Joining";
			target.Properties["APP_DateOfSeparation"].FriendlyName[Lang] = "Date of Separation";
			// On users, HourlyRate is "Imputed Hourly Rate". The same key has other labels on
			// Customer, Project, Task and Timesheet, because each entity keeps its own Properties
			// entry.
			target.Properties["APP_HourlyRate"].FriendlyName[Lang] = "Imputed Hourly Rate";
			// This is a plain property with an [h] label. The separate WeeklyHoursOfWork entity,
			// with per-weekday hours, is labelled by its own setter further down.
			target.Properties["APP_WeeklyHoursOfWork"].FriendlyName[Lang] = "Weekly Hours of Work [h]";
			target.Relations["APP_Department"].FriendlyName[Lang] = "Department";
			target.Relations["APP_Department"].BackReferenceFriendlyName[Lang] = "Users";
			target.Relations["APP_LegalHolidayCalendar"].FriendlyName[Lang] = "Legal Holiday Calendar";
			target.Relations["APP_LegalHolidayCalendar"].BackReferenceFriendlyName[Lang] = "Users";
			target.Properties["APP_IgnoreWorkingTimeViolations"].FriendlyName[Lang] = "Ignore working time violations";
			target.Properties["APP_ShowOvertimeInTimesheetCalendar"].FriendlyName[Lang] = "Show Overtime in Timesheet Calendar";
			target.Properties["APP_ShowRemainingVacationsInTimesheetCalendar"].FriendlyName[Lang] = "Show Remaining Vacation Time in Timesheet Calendar";
		}
		
		/// <summary>
		/// Has the same fields as sick leave, plus SpecialLeave. Both rule messages match the
		/// compensatory-time messages word for word, although the range rule has its own key here.
		/// </summary>
		public static void SetVacationLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Vacation";
			target.Properties["APP_BeginTime"].FriendlyName[Lang] = "First day of vacation";
			target.Properties["APP_Description"].FriendlyName[Lang] = "Description";
			target.Properties["APP_EndTime"].FriendlyName[Lang] = "Last day of vacation";
			target.Properties["APP_IsWholeDay"].FriendlyName[Lang] = "All-Day";
			target.Properties["APP_SpecialLeave"].FriendlyName[Lang] = "Special Leave";
			target.Properties["APP_DurationInHours"].FriendlyName[Lang] = "Duration [h]";
			target.Relations["APP_UserDetail"].FriendlyName[Lang] = "User";
			target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Vacations";
			target.ValidationRules["APP_ValidateVacationBeginEndTime"].FriendlyName[Lang] = "";
			target.ValidationRules["APP_ValidateVacationBeginEndTime"].ErrorMessage[Lang] = "The end time has to be after or equals begin time.";
			target.ValidationRules["APP_ValidateBeginTimeEndTimeSameDay"].FriendlyName[Lang] = "";
			target.ValidationRules["APP_ValidateBeginTimeEndTimeSameDay"].ErrorMessage[Lang] = "Begin and end have to be within the same calendar day if 'All-Day' is not selected.";
		}
		
		/// <summary>
		/// By its labels, an entitlement is a number of weeks with a date. The user relation's back
		/// label is singular here, as on compensatory time.
		/// </summary>
		public static void SetVacationEntitlementLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Vacation Entitlement";
			target.Properties["APP_Description"].FriendlyName[Lang] = "Description";
			target.Properties["APP_NumberOfWeeks"].FriendlyName[Lang] = "Number of Weeks";
			target.Properties["APP_VacationEntitlementDate"].FriendlyName[Lang] = "Date of Entitlement";
			target.Relations["APP_UserDetail"].FriendlyName[Lang] = "User";
			target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Vacation Entitlement";
		}
		
		/// <summary>
		/// Labels per-weekday hours, the monthly included overtime, the validity range and the sum
		/// field. There is one rule per weekday and one for overtime, and each message states a
		/// bound of greater than or equal to zero. For example, a Monday value of 0 is within the
		/// bound the text describes, and -1 is not.
		/// </summary>
		public static void SetWeeklyHoursOfWorkLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Weekly Hours of Work";
			target.Properties["APP_HoursFriday"].FriendlyName[Lang] = "Friday";
			target.Properties["APP_HoursMonday"].FriendlyName[Lang] = "Monday";
			target.Properties["APP_HoursSaturday"].FriendlyName[Lang] = "Saturday";
			target.Properties["APP_HoursSunday"].FriendlyName[Lang] = "Sunday";
			target.Properties["APP_HoursThursday"].FriendlyName[Lang] = "Thursday";
			target.Properties["APP_HoursTuesday"].FriendlyName[Lang] = "Tuesday";
			target.Properties["APP_HoursWednesday"].FriendlyName[Lang] = "Wednesday";
			target.Properties["APP_LumpSumOvertimePerMonth"].FriendlyName[Lang] = "Included Overtime Hours per Month";
			target.Properties["APP_ValidFrom"].FriendlyName[Lang] = "Valid From";
			target.Properties["APP_ValidUntil"].FriendlyName[Lang] = "Valid To";
			// SumHours takes the entity's own name, "Weekly Hours of Work", as its label. The user
			// relation's back label uses the same text.
			target.Properties["APP_SumHours"].FriendlyName[Lang] = "Weekly Hours of Work";
			target.Properties["APP_HideLumpSumOvertimeInTimesheetCalendar"].FriendlyName[Lang] = "Hide Included Overtime Hours in Timesheet Calendar";
			target.Relations["APP_UserDetail"].FriendlyName[Lang] = "User";
			target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Weekly Hours of Work";
			// Eight rules follow one pattern: a FriendlyName assignment and then a message naming
			// the field and its zero bound. A new hours field of this kind would need both lines
			// in the same form.
			target.ValidationRules["APP_HoursMondayMustBePositive"].FriendlyName[Lang] = "";
			target.ValidationRules["APP_HoursMondayMustBePositive"].ErrorMessage[Lang] = "Working hours for Monday have to be greater than or equal to zero.";
			target.ValidationRules["APP_HoursTuesdayMustBePositive"].FriendlyName[Lang] = "";
			target.ValidationRules["APP_HoursTuesdayMustBePositive"].ErrorMessage[Lang] = "Working hours for Tuesday have to be greater than or equal to zero.";
			target.ValidationRules["APP_HoursWednesdayMustBePositive"].FriendlyName[Lang] = "";
			target.ValidationRules["APP_HoursWednesdayMustBePositive"].ErrorMessage[Lang] = "Working hours for Wednesday have to be greater than or equal to zero.";
			target.ValidationRules["APP_HoursThursdayMustBePositive"].FriendlyName[Lang] = "";
			target.ValidationRules["APP_HoursThursdayMustBePositive"].ErrorMessage[Lang] = "Working hours for Thursday have to be greater than or equal to zero.";
			target.ValidationRules["APP_HoursFridayMustBePositive"].FriendlyName[Lang] = "";
			target.ValidationRules["APP_HoursFridayMustBePositive"].ErrorMessage[Lang] = "Working hours for Friday have to be greater than or equal to zero.";
			target.ValidationRules["APP_HoursSaturdayMustBePositive"].FriendlyName[Lang] = "";
			target.ValidationRules["APP_HoursSaturdayMustBePositive"].ErrorMessage[Lang] = "Working hours for Saturday have to be greater than or equal to zero.";
			target.ValidationRules["APP_HoursSundayMustBePositive"].FriendlyName[Lang] = "";
			target.ValidationRules["APP_HoursSundayMustBePositive"].ErrorMessage[Lang] = "Working hours for Sunday have to be greater than or equal to zero.";
			target.ValidationRules["APP_LumpSumOvertimeMustBePositive"].FriendlyName[Lang] = "";
			target.ValidationRules["APP_LumpSumOvertimeMustBePositive"].ErrorMessage[Lang] = "The included overtime hours per month have to be greater than or equal to zero.";
		}
		
		/// <summary>
		/// Time sheet entries point at these weights through their WorkingTimeWeight relation. The
		/// two rule texts give the range: a weight of 0 or more, and exactly 0 when the break flag
		/// is set. By that wording, a break with weight 0.5 would get the second message.
		/// </summary>
		public static void SetWorkingTimeWeightLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Working Time Weight";
			target.Properties["APP_Description"].FriendlyName[Lang] = "Description";
			target.Properties["APP_Weight"].FriendlyName[Lang] = "Weight";
			target.Properties["APP_WorkingTimeWeightName"].FriendlyName[Lang] = "Name";
			target.Properties["APP_IsBreak"].FriendlyName[Lang] = "Break";
			target.ValidationRules["APP_WeightEqualOrGreaterThanZero"].FriendlyName[Lang] = "";
			target.ValidationRules["APP_WeightEqualOrGreaterThanZero"].ErrorMessage[Lang] = "Weight must be larger or equal 0.";
			target.ValidationRules["APP_ValidateBreak"].FriendlyName[Lang] = "";
			target.ValidationRules["APP_ValidateBreak"].ErrorMessage[Lang] = "The weight must be 0 for breaks.";
		}
		
		/// <summary>
		/// Global settings point at these limits through their WorkingTimeLimit relation. The
		/// labels separate daily limits excluding travel, including active travel, and including
		/// active and passive travel, plus two weekly limits and the break rule. By the rule
		/// messages, if the limit excluding travel is 8 h, the daily limit including active travel
		/// must be 8 h or more.
		/// </summary>
		public static void SetWorkingTimeLimitLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Working Time Limit";
			target.Properties["APP_Code"].FriendlyName[Lang] = "Code";
			target.Properties["APP_WorkingTimeLimitName"].FriendlyName[Lang] = "Name";
			target.Properties["APP_Description"].FriendlyName[Lang] = "Description";
			target.Properties["APP_InfoUrl1"].FriendlyName[Lang] = "Info URL 1";
			target.Properties["APP_InfoUrl2"].FriendlyName[Lang] = "Info URL 2";
			target.Properties["APP_IsPreConfigured"].FriendlyName[Lang] = "Is Preconfigured";
			// Several rule messages below quote these labels inside single quotes. Editing a label
			// here leaves those quoted copies unchanged unless they are edited too.
			target.Properties["APP_MaxDailyWorkingHours"].FriendlyName[Lang] = "Max working time per day excl. travel time [h]";
			target.Properties["APP_MaxDailyWorkingHoursIncludingActiveTravelTime"].FriendlyName[Lang] = "Max working time per day incl. active travel time [h]";
			target.Properties["APP_MaxDailyWorkingHoursIncludingActiveAndPassiveTravelTime"].FriendlyName[Lang] = "Max working time per day incl. active & passive travel time [h]";
			target.Properties["APP_MaxWeeklyWorkingHours"].FriendlyName[Lang] = "Max working time per week incl. active travel time [h]";
			target.Properties["APP_MaxWeeklyWorkingHoursIncludingActiveAndPassiveTravelTime"].FriendlyName[Lang] = "Max working time per week incl. active and passive travel time [h]";
			target.Properties["APP_MinBreakLengthInMinutes"].FriendlyName[Lang] = "Min break length [m]";
			target.Properties["APP_BreakAfterHours"].FriendlyName[Lang] = "Break after [h]";
			target.Relations["APP_Country"].FriendlyName[Lang] = "Country";
			target.Relations["APP_Country"].BackReferenceFriendlyName[Lang] = "Working Time Limits";
			// These rules get display names of their own, not only error messages.
			target.ValidationRules["APP_ValidateValidation"].FriendlyName[Lang] = "Validate Working Time Limit";
			target.ValidationRules["APP_ValidateValidation"].ErrorMessage[Lang] = "If the working time limit is not preconfigured you need to specify all mandatory configuration parameters.";
			target.ValidationRules["APP_ValidateMaxDailyWorkHoursInclActiveTravelTime"].FriendlyName[Lang] = "Validate Daily Active Travel Time Limit";
			target.ValidationRules["APP_ValidateMaxDailyWorkHoursInclActiveTravelTime"].ErrorMessage[Lang] = "'Max working time per day incl. active travel time [h]' must be greater or equal than 'Max working time per day excl. travel time [h]'";
			target.ValidationRules["APP_ValidateMaxDailyWorkHoursInclActiveAndPassiveTravelTime"].FriendlyName[Lang] = "Validate Daily Active And Passive Travel Time Limit";
			target.ValidationRules["APP_ValidateMaxDailyWorkHoursInclActiveAndPassiveTravelTime"].ErrorMessage[Lang] = "'Max working time per day incl. active & passive travel time [h]' must be greater or equal than 'Max working time per day excl. travel time [h]' and 'Max working time per day incl. active travel time [h]'";
			target.ValidationRules["APP_ValidateMaxWeeklyWorkHoursInclActiveAndPassiveTravelTime"].FriendlyName[Lang] = "Validate Weekly Active And Passive Travel Time Limit";
			target.ValidationRules["APP_ValidateMaxWeeklyWorkHoursInclActiveAndPassiveTravelTime"].ErrorMessage[Lang] = "'Max working time per week incl. active & passive travel time [h]' must be greater or equal than 'Max working time per week incl. active travel time [h]'";
			// The ban on deleting preconfigured limits is stored as a permission entry, not as a
			// validation rule, so its text goes into Permissions.
			target.Permissions["APP_PreventDeletionOfPreConfigured"].ErrorMessage[Lang] = "Preconfigured working time limits cannot be deleted.";
		}
		
		/// <summary>
		/// The entity and its single Note property share the label "Note".
		/// </summary>
		public static void SetUserNoteSignalLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Note";
			target.Properties["APP_Note"].FriendlyName[Lang] = "Note";
		}
		
		
		/// <summary>
		/// Entry point for the English texts. Each line fetches one entity's EntityLocalizer from
		/// targetLocalizer.Entities by key and passes it to a setter. Every setter declared in this
		/// class is called from here exactly once, so a new entity setter also needs a line here.
		/// </summary>
		public static void SetLocalizations(DaldaVia.Data.Localization.Default.DefaultLocalizer targetLocalizer) {
			// Entities with no setter in this class, such as this one, get their English text only
			// from the UI.Common setter called here.
			DaldaVia.UI.Common.DataModel.Localization.Entities_en.SetCalendarWeekRuleLocalization(targetLocalizer.Entities["APP_CalendarWeekRule"]);
			SetCompensatoryTimeLocalization(targetLocalizer.Entities["APP_CompensatoryTime"]);
			SetCountryLocalization(targetLocalizer.Entities["APP_Country"]);
			SetCreateInvoiceParameterLocalization(targetLocalizer.Entities["APP_CreateInvoiceParameter"]);
			DaldaVia.UI.Common.DataModel.Localization.Entities_en.SetCultureInfoLocalization(targetLocalizer.Entities["APP_CultureInfo"]);
			SetCustomerLocalization(targetLocalizer.Entities["APP_Customer"]);
			SetDepartmentLocalization(targetLocalizer.Entities["APP_Department"]);
			SetFormattingProfileLocalization(targetLocalizer.Entities["APP_FormattingProfile"]);
			SetFormattingProfileColorLocalization(targetLocalizer.Entities["APP_FormattingProfileColor"]);
			// GlobalSettings and UserDetail go through the local setters, which wrap the UI.Common
			// ones. Calling the UI.Common setters directly here would leave out the local labels.
			SetGlobalSettingsLocalization(targetLocalizer.Entities["APP_GlobalSettings"]);
			// The three import entities are labelled entirely by UI.Common setters.
			DaldaVia.UI.Common.DataModel.Localization.Entities_en.SetImportDefinitionLocalization(targetLocalizer.Entities["APP_ImportDefinition"]);
			DaldaVia.UI.Common.DataModel.Localization.Entities_en.SetImportLogLocalization(targetLocalizer.Entities["APP_ImportLog"]);
			DaldaVia.UI.Common.DataModel.Localization.Entities_en.SetImportTaskStateLocalization(targetLocalizer.Entities["APP_ImportTaskState"]);
			SetInvoiceLocalization(targetLocalizer.Entities["APP_Invoice"]);
			SetLegalHolidayLocalization(targetLocalizer.Entities["APP_LegalHoliday"]);
			SetLegalHolidayCalendarLocalization(targetLocalizer.Entities["APP_LegalHolidayCalendar"]);
			SetMeansOfTransportLocalization(targetLocalizer.Entities["APP_MeansOfTransport"]);
			SetOvertimeCorrectionLocalization(targetLocalizer.Entities["APP_OvertimeCorrection"]);
			SetProjectLocalization(targetLocalizer.Entities["APP_Project"]);
			SetSickLeaveLocalization(targetLocalizer.Entities["APP_SickLeave"]);
			SetTaskLocalization(targetLocalizer.Entities["APP_Task"]);
			SetTemplateQueryLocalization(targetLocalizer.Entities["APP_TemplateQuery"]);
			SetTimesheetLocalization(targetLocalizer.Entities["APP_Timesheet"]);
			SetTimesheetTemplateLocalization(targetLocalizer.Entities["APP_TimesheetTemplate"]);
			SetUserDetailLocalization(targetLocalizer.Entities["APP_UserDetail"]);
			// The two role entities are likewise labelled by the UI.Common setters alone.
			DaldaVia.UI.Common.DataModel.Localization.Entities_en.SetUserDetailRoleLocalization(targetLocalizer.Entities["APP_UserDetailRole"]);
			DaldaVia.UI.Common.DataModel.Localization.Entities_en.SetUserRoleLocalization(targetLocalizer.Entities["APP_UserRole"]);
			SetVacationLocalization(targetLocalizer.Entities["APP_Vacation"]);
			SetVacationEntitlementLocalization(targetLocalizer.Entities["APP_VacationEntitlement"]);
			SetWeeklyHoursOfWorkLocalization(targetLocalizer.Entities["APP_WeeklyHoursOfWork"]);
			SetWorkingTimeWeightLocalization(targetLocalizer.Entities["APP_WorkingTimeWeight"]);
			SetWorkingTimeLimitLocalization(targetLocalizer.Entities["APP_WorkingTimeLimit"]);
			// An entity key that has no line in this list gets no English labels from this method.
			SetUserNoteSignalLocalization(targetLocalizer.Entities["APP_UserNoteSignal"]);
		}
	}
}
