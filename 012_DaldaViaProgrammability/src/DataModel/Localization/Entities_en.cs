/*
 * Writes English labels into the data model's entity localizers: entity names, property and
 * relation names, back-reference names, and the error messages of validation rules and
 * permissions. SetLocalizations is the entry point. It takes a DefaultLocalizer, looks up each
 * entity's EntityLocalizer by its "APP_" key and passes it to one Set…Localization method. Most of
 * those methods are in this class. Entities shared with the common UI layer go to that layer's
 * Entities_en class instead. The global-settings and user-detail methods here call the common
 * version first and then add their own entries. No method keeps state beyond the target it
 * receives, so each can also be called on its own for a single entity.
 */
using System;
using DaldaVia.Common;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Localization;
using DaldaVia.Data.Localization.Default;
using DaldaVia.UI.Common.DataModel.Localization;

namespace DaldaVia.Programmability.DataModel.Localization
{  
	/// <summary>
	/// Holds one static method per entity. None returns a value; each only writes strings into the
	/// EntityLocalizer it is given, always under the key in Lang. The common UI layer has a class
	/// with the same name, so calls to that class are written with its full namespace.
	/// </summary>
	public static class Entities_en{
		
		/// <summary>
		/// Language key used as the index for every FriendlyName, BackReferenceFriendlyName and
		/// ErrorMessage written in this class. Changing it moves every string below to another
		/// language slot at once, leaving "en" unset by this class.
		/// </summary>
		private static readonly string Lang = "en";
		
		/// <summary>
		/// Property, relation and rule keys are plain strings. They must match the names the
		/// localizer holds for this entity, and the compiler does not check a misspelled key.
		/// </summary>
		public static void SetCompensatoryTimeLocalization(EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Compensatory Time";
			target.Properties["APP_BeginTime"].FriendlyName[Lang] = "First day of compensatory time";
			target.Properties["APP_Description"].FriendlyName[Lang] = "Description";
			target.Properties["APP_DurationInHours"].FriendlyName[Lang] = "Duration [h]";
			target.Properties["APP_EndTime"].FriendlyName[Lang] = "Last day of compensatory time";
			target.Properties["APP_IsWholeDay"].FriendlyName[Lang] = "All-Day";
			// The relation gets two labels. FriendlyName names the referenced entity ("User").
			// BackReferenceFriendlyName names this entity as seen from the referenced side. Every
			// relation in the class follows this pattern.
			target.Relations["APP_UserDetail"].FriendlyName[Lang] = "User";
			target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Compensatory Time";
			// SetSickLeaveLocalization and SetVacationLocalization use this same wording for their
			// same-day rule. Keep the three texts in step if one changes.
			target.ValidationRules["APP_ValidateBeginTimeEndTimeSameDay"].ErrorMessage[Lang] = "Begin and end have to be within the same calendar day if 'All-Day' is not selected.";
			target.ValidationRules["APP_ValidateCompensatoryTimeBeginEndTime"].ErrorMessage[Lang] = "The end time has to be after the begin time.";
		}

		/// <summary>
		/// Three property labels and the entity name. The label for APP_IsoCode states the expected
		/// two-character length, so users see the format before validation does.
		/// </summary>
		public static void SetCountryLocalization(EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Country";
			target.Properties["APP_CountryName"].FriendlyName[Lang] = "Country Name";
			target.Properties["APP_IsoCode"].FriendlyName[Lang] = "ISO-Code (two-digit)";
			target.Properties["APP_IsEuMember"].FriendlyName[Lang] = "EU Member";
		}

		/// <summary>
		/// Labels for the parameters of creating an invoice. Date, number, description, deviating
		/// revenue and service period repeat the wording in SetInvoiceLocalization, so the
		/// parameter form and the resulting invoice read alike.
		/// </summary>
		public static void SetCreateInvoiceParameterLocalization(EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Create Invoice";
			target.Properties["APP_InvoiceDate"].FriendlyName[Lang] = "Invoice Date";
			target.Properties["APP_InvoiceDescription"].FriendlyName[Lang] = "Description";
			target.Properties["APP_InvoiceNumber"].FriendlyName[Lang] = "Invoice Number";
			target.Properties["APP_DeviatingRevenue"].FriendlyName[Lang] = "Deviating Revenue";
			target.Properties["APP_ServiceStartDate"].FriendlyName[Lang] = "Service Period Start";
			target.Properties["APP_ServiceEndDate"].FriendlyName[Lang] = "Service Period End";
			// The label here is the property name without its prefix. SetInvoiceLocalization
			// writes the same text for its own APP_InvoiceNumberIsSet, and the two should stay
			// identical.
			target.Properties["APP_InvoiceNumberIsSet"].FriendlyName[Lang] = "InvoiceNumberIsSet";
		}

		/// <summary>
		/// Customer master data: address, contact, billing and tax fields. APP_HourlyRate here is
		/// the base that the project labels call "Hourly Rate of Customer".
		/// </summary>
		public static void SetCustomerLocalization(EntityLocalizer target)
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
			// The unit in brackets tells users the payment term is counted in days.
			// SetProjectLocalization and SetInvoiceLocalization use the same label for their
			// APP_PaymentTarget.
			target.Properties["APP_PaymentTarget"].FriendlyName[Lang] = "Term of Payment [Days]";
			target.Properties["APP_Phone"].FriendlyName[Lang] = "Phone";
			target.Properties["APP_Street"].FriendlyName[Lang] = "Street";
			target.Properties["APP_Town"].FriendlyName[Lang] = "Town";
			target.Properties["APP_VatID"].FriendlyName[Lang] = "VAT ID";
			target.Properties["APP_ZipCode"].FriendlyName[Lang] = "ZIP Code";
			target.Properties["APP_EmailBilling"].FriendlyName[Lang] = "Email Billing";
			// The back-reference label "Customers" is the list shown from a country.
			// SetInvoiceLocalization, SetCompanyLocalization and SetWorkingTimeLimitLocalization
			// each give the same relation key their own back-reference label.
			target.Relations["APP_Country"].FriendlyName[Lang] = "Country";
			target.Relations["APP_Country"].BackReferenceFriendlyName[Lang] = "Customers";
		}

		/// <summary>
		/// Department has only a code and a description. SetUserDetailLocalization labels the
		/// users' link to it, with the back-reference list named "Users".
		/// </summary>
		public static void SetDepartmentLocalization(EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Department";
			target.Properties["APP_Code"].FriendlyName[Lang] = "Code";
			target.Properties["APP_Description"].FriendlyName[Lang] = "Description";
		}

		/// <summary>
		/// Formatting profile labels, plus messages for its read and write permissions and three
		/// validation rules. The profile is linked to a user through APP_UserDetail.
		/// </summary>
		public static void SetFormattingProfileLocalization(EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Formatting Profile";
			target.Properties["APP_Name"].FriendlyName[Lang] = "Name";
			target.Properties["APP_CaptionExpression"].FriendlyName[Lang] = "Expression for Description";
			target.Properties["APP_FooterExpression"].FriendlyName[Lang] = "Expression for Footer";
			target.Properties["APP_BackgroundExpression"].FriendlyName[Lang] = "Expression for Grouping Time Sheet Entries";
			target.Properties["APP_SortOrder"].FriendlyName[Lang] = "Sort Order";
			target.Properties["APP_KeyFigureExpression"].FriendlyName[Lang] = "Expression for Key Figure";
			target.Properties["APP_KeyFigureFormatPattern"].FriendlyName[Lang] = "Format Pattern for Key Figure";
			target.Properties["APP_ShowKeyFigureInPercent"].FriendlyName[Lang] = "Show Key Figure in Percent";
			target.Properties["APP_UsePlannedHoursOfWorkAsBaseForKeyFigure"].FriendlyName[Lang] = "Use Planned Hours of Work as Base for Percentage";
			// Permissions get only an ErrorMessage here, shown when a user reads or writes a
			// profile the permission does not allow.
			target.Permissions["APP_ReadFormattingProfile"].ErrorMessage[Lang] = "You can only read public and your own formatting profiles.";
			target.Permissions["APP_WriteFormattingProfile"].ErrorMessage[Lang] = "You are only allowed to change public and your own formatting profiles.";
			target.Relations["APP_UserDetail"].FriendlyName[Lang] = "Display Formatting Profile for";
			target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Formatting Profiles";
			// The three rules share one condition: showing the key figure in percent, giving it a
			// format pattern, and using planned hours as its base are each rejected unless a key
			// figure expression has been entered. Each rule gets both a FriendlyName and an
			// ErrorMessage.
			target.ValidationRules["APP_ShowKeyFigureInPercentNotValid"].FriendlyName[Lang] = String.Empty;
			target.ValidationRules["APP_ShowKeyFigureInPercentNotValid"].ErrorMessage[Lang] = "You can only show the key figure in percent, if you have entered a key figure.";
			target.ValidationRules["APP_KeyFigureFormatPatternNotValid"].FriendlyName[Lang] = String.Empty;
			target.ValidationRules["APP_KeyFigureFormatPatternNotValid"].ErrorMessage[Lang] = "You can only enter a format pattern for the key figure, if you have entered a key figure.";
			target.ValidationRules["APP_UsePlannedHoursOfWorkAsBaseForKeyFigureNotValid"].FriendlyName[Lang] = String.Empty;
			target.ValidationRules["APP_UsePlannedHoursOfWorkAsBaseForKeyFigureNotValid"].ErrorMessage[Lang] = "You can only use the planned hours of work as base for the key figure, if you have entered a key figure.";
		}

		/// <summary>
		/// The labels pair a value of the profile's expression (APP_Caption) with a color. The back
		/// reference lists these pairs under "Colors" on the profile.
		/// </summary>
		public static void SetFormattingProfileColorLocalization(EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Formatting Profile Color";
			target.Properties["APP_Caption"].FriendlyName[Lang] = "Value of Expression";
			target.Properties["APP_Color"].FriendlyName[Lang] = "Color";
			target.Relations["APP_FormattingProfile"].FriendlyName[Lang] = "Formatting Profile";
			target.Relations["APP_FormattingProfile"].BackReferenceFriendlyName[Lang] = "Colors";
		}

		/// <summary>
		/// Global settings start from the common UI layer's entries and then add the entries
		/// specific to time tracking and invoicing.
		/// </summary>
		public static void SetGlobalSettingsLocalization(EntityLocalizer target)
		{
			// Runs before the assignments below, so for any key both write, the text set here is
			// the last one written.
			DaldaVia.UI.Common.DataModel.Localization.Entities_en.SetGlobalSettingsLocalization(target);
			target.Properties["APP_AllowDurationTimesheets"].FriendlyName[Lang] = "Allow Duration Timesheets";
			target.Properties["APP_IncludeDurationTimesheetsInHoursOfWork"].FriendlyName[Lang] = "Include Duration Timesheets in Hours of Work";
			target.Properties["APP_ShowAbsoluteWorkingTimeInCalendar"].FriendlyName[Lang] = "Show Absolute Working Time in Calendar";
			target.Properties["APP_NumberOfItemsInLists"].FriendlyName[Lang] = "Number of Items in Lists";
			target.Properties["APP_NumberOfItemsInRelationCells"].FriendlyName[Lang] = "Number of Items in Relation Cells";
			target.Relations["APP_CalendarWeekRule"].FriendlyName[Lang] = "Calendar Week Rule";
			// Message for the write permission; the label text says only administrators may change
			// settings.
			target.Permissions["APP_GlobalSettingsWrite"].ErrorMessage[Lang] = "Only administrators are allowed to modify settings.";
			target.Properties["APP_ReportingShowFilter"].FriendlyName[Lang] = "Show Filter";
			target.Properties["APP_ReportingPageOrientation"].FriendlyName[Lang] = "Page Orientation";
			target.Properties["APP_ReportingPageWidth"].FriendlyName[Lang] = "Paper Width";
			target.Properties["APP_ReportingPageHeight"].FriendlyName[Lang] = "Paper Height";
			target.Properties["APP_ReportingFontFamily"].FriendlyName[Lang] = "Font Family";
			target.Properties["APP_ReportingFontSize"].FriendlyName[Lang] = "Font Size [pt]";
			target.Properties["APP_ReportingWrapMode"].FriendlyName[Lang] = "Wrap Mode";
			target.Properties["APP_ReportingMainColor"].FriendlyName[Lang] = "Main Color";
			// These three switches decide which checks apply. The limits they check against are
			// labelled in SetWorkingTimeLimitLocalization, linked through APP_WorkingTimeLimit
			// below.
			target.Properties["APP_DailyWorkingTimeCheckIsActive"].FriendlyName[Lang] = "Validate Daily Working Time";
			target.Properties["APP_WeeklyWorkingTimeCheckIsActive"].FriendlyName[Lang] = "Validate Weekly Working Time";
			target.Properties["APP_BreakCheckIsActive"].FriendlyName[Lang] = "Validate Breaks";
			// The label itself marks this setting as obsolete for users, while the property key
			// keeps its name.
			target.Properties["APP_TravelTimeIsWorkingTime"].FriendlyName[Lang] = "Travel Time is Working Time (obsolete)";
			target.Properties["APP_BreakCheckAllWorkDurationsForBreaksIsActive"].FriendlyName[Lang] = "Check All Time Block for Breaks";
			target.Relations["APP_WorkingTimeLimit"].FriendlyName[Lang] = "Working Time Limit";
			target.Relations["APP_WorkingTimeLimit"].BackReferenceFriendlyName[Lang] = "Global Settings";
			// The same two labels are written for APP_UserDetail in SetUserDetailLocalization, so
			// the global switch and the per-user switch read the same.
			target.Properties["APP_ShowOvertimeInTimesheetCalendar"].FriendlyName[Lang] = "Show Overtime in Timesheet Calendar";
			target.Properties["APP_ShowRemainingVacationsInTimesheetCalendar"].FriendlyName[Lang] = "Show Remaining Vacation Time in Timesheet Calendar";
			target.Properties["APP_NumberOfItemsPerPageEditableLists"].FriendlyName[Lang] = "Number of Items in Editable Lists per Page";
			target.Properties["APP_ShowHomeOfficeInfo"].FriendlyName[Lang] = "Show Home Office Info";
			target.Properties["APP_DisplayDeviatingRevenueAtInvoices"].FriendlyName[Lang] = "Display Deviating Net Revenue";
			target.Properties["APP_DeviatingUserManagementListName"].FriendlyName[Lang] = "Deviating List for User Management in Account Information";
			// These three settings describe how invoice numbers are built: a prefix structure, a
			// fixed count of sequence digits, and whether the sequence restarts when the prefix
			// changes. SetInvoiceNumberLocalization labels the stored prefix and latest sequence
			// number.
			target.Properties["APP_InvoiceNumberPrefixStructure"].FriendlyName[Lang] = "Structure Invoice Number Prefix";
			target.Properties["APP_NumberOfInvoiceSequenceDigits"].FriendlyName[Lang] = "Number of Digits in Invoice Sequence";
			target.Properties["APP_RestartInvoiceSequenceOnChange"].FriendlyName[Lang] = "Restart Invoice Sequence on Change of Prefix";
		}

		/// <summary>
		/// Invoice labels. The entity is shown as "Outgoing Invoice", the name also used for
		/// APP_Invoice relations in the timesheet, invoice item and assign-to-invoice entities.
		/// </summary>
		public static void SetInvoiceLocalization(EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Outgoing Invoice";
			target.Properties["APP_Costs"].FriendlyName[Lang] = "Costs";
			target.Properties["APP_Description"].FriendlyName[Lang] = "Description";
			target.Properties["APP_InvoiceDate"].FriendlyName[Lang] = "Invoice Date";
			target.Properties["APP_InvoiceNumber"].FriendlyName[Lang] = "Invoice Number";
			target.Properties["APP_PaymentReceivedOn"].FriendlyName[Lang] = "Payment Received on";
			target.Properties["APP_Revenue"].FriendlyName[Lang] = "Net Revenue";
			target.Properties["APP_DeviatingRevenue"].FriendlyName[Lang] = "Deviating Net Revenue";
			target.Properties["APP_Period"].FriendlyName[Lang] = "Period";
			// The read-only properties reuse the labels of their editable counterparts ("Costs",
			// "Net Revenue"). Users see one name whichever of the pair a view shows.
			target.Properties["APP_ReadOnlyCosts"].FriendlyName[Lang] = "Costs";
			target.Properties["APP_ReadOnlyRevenue"].FriendlyName[Lang] = "Net Revenue";
			target.Properties["APP_ServiceStartDate"].FriendlyName[Lang] = "Service Period Start";
			target.Properties["APP_ServiceEndDate"].FriendlyName[Lang] = "Service Period End";
			target.Properties["APP_PaymentTarget"].FriendlyName[Lang] = "Term of Payment [Days]";
			target.Properties["APP_Street"].FriendlyName[Lang] = "Street";
			target.Properties["APP_ZipCode"].FriendlyName[Lang] = "ZIP Code";
			target.Properties["APP_Town"].FriendlyName[Lang] = "Town";
			target.Properties["APP_InvoiceFAO"].FriendlyName[Lang] = "Invoice FAO";
			// Discount percentage, discount window in days and discount due date belong together.
			// APP_ValidateDiscountData's message below reports an incomplete set.
			target.Properties["APP_DiscountPercentage"].FriendlyName[Lang] = "Discount [%]";
			target.Properties["APP_DiscountDays"].FriendlyName[Lang] = "On Payment Within [Days]";
			target.Properties["APP_DiscountDueDate"].FriendlyName[Lang] = "Discount Due Date";
			target.Properties["APP_GrossRevenue"].FriendlyName[Lang] = "Gross Revenue";
			target.Properties["APP_InvoiceDetailCount"].FriendlyName[Lang] = "Invoice Detail Count";
			target.Properties["APP_IncludeTimesheetsOnReport"].FriendlyName[Lang] = "Incl. Timesheets on Invoice Document";
			target.Properties["APP_InvoiceIsSent"].FriendlyName[Lang] = "Invoice Sent";
			target.Properties["APP_PaymentAmount"].FriendlyName[Lang] = "Payment Amount";
			target.Properties["APP_InvoiceNumberIsSet"].FriendlyName[Lang] = "InvoiceNumberIsSet";
			target.Properties["APP_ReadOnlyVat"].FriendlyName[Lang] = "VAT";
			target.Properties["APP_ReadOnlyGrossRevenueWithDiscount"].FriendlyName[Lang] = "Gross Revenue Discounted";
			target.Relations["APP_Project"].FriendlyName[Lang] = "Project";
			target.Relations["APP_Project"].BackReferenceFriendlyName[Lang] = "Invoices";
			target.Relations["APP_Country"].FriendlyName[Lang] = "Country";
			target.Relations["APP_Country"].BackReferenceFriendlyName[Lang] = "Invoices";
			// Messages for the discount and service-period rules. Each message names the fields by
			// their labels above, so a label change should be reflected in the message text.
			target.ValidationRules["APP_ValidateDiscountData"].ErrorMessage[Lang] = "Input for discount is not complete.";
			// The message states the expected order. With a payment term of 30 days, a discount
			// window of 14 days meets it, while a window of 40 days does not.
			target.ValidationRules["APP_ValidateDiscountDays"].ErrorMessage[Lang] = "'Payment Term [Days]' must be >= 'On Payment Within [Days]'";
			target.ValidationRules["APP_ValidateServiceStartDate"].ErrorMessage[Lang] = "'Service Period Start' is a required field.";
			target.ValidationRules["APP_ValidateServiceEndDate"].ErrorMessage[Lang] = "'Service Period End' is a required field.";
			// Equal dates meet this rule, since the message only forbids an end before the start.
			// A start and end on the same day describe a one-day period.
			target.ValidationRules["APP_ValidateServicePeriod"].ErrorMessage[Lang] = "'Service Period End' must not be before 'Service Period Start'.";
		}

		/// <summary>
		/// Holiday entries carry a date and a name and belong to a legal holiday calendar.
		/// SetUserDetailLocalization links users to such a calendar as well.
		/// </summary>
		public static void SetLegalHolidayLocalization(EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Holiday";
			target.Properties["APP_LegalHolidayDate"].FriendlyName[Lang] = "Date";
			target.Properties["APP_LegalHolidayName"].FriendlyName[Lang] = "Name";
			target.Relations["APP_LegalHolidayCalendar"].FriendlyName[Lang] = "Legal Holiday Calendar";
			target.Relations["APP_LegalHolidayCalendar"].BackReferenceFriendlyName[Lang] = "Legal Holidays";
		}

		/// <summary>
		/// The calendar itself has only a name. The back-reference labels elsewhere list its
		/// holidays and its users.
		/// </summary>
		public static void SetLegalHolidayCalendarLocalization(EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Legal Holiday Calendar";
			target.Properties["APP_LegalHolidayCalendarName"].FriendlyName[Lang] = "Name";
		}

		/// <summary>
		/// APP_IsActiveTravelTime uses the same "active travel time" wording as the daily and
		/// weekly limits in SetWorkingTimeLimitLocalization.
		/// </summary>
		public static void SetMeansOfTransportLocalization(EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Means of Transport";
			target.Properties["APP_Code"].FriendlyName[Lang] = "Code";
			target.Properties["APP_Description"].FriendlyName[Lang] = "Description";
			target.Properties["APP_IsActiveTravelTime"].FriendlyName[Lang] = "Active Travel Time";
		}

		/// <summary>
		/// Overtime correction: a signed amount of overtime hours with an effective date and a
		/// description, linked to one user.
		/// </summary>
		public static void SetOvertimeCorrectionLocalization(EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Overtime Correction";
			target.Properties["APP_Description"].FriendlyName[Lang] = "Description";
			target.Properties["APP_EffectiveDate"].FriendlyName[Lang] = "Effective Date";
			target.Properties["APP_OvertimeInHours"].FriendlyName[Lang] = "Overtime";
			target.Relations["APP_UserDetail"].FriendlyName[Lang] = "User";
			target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Overtime Corrections";
			// Unlike most rules in this class, this one gets a readable FriendlyName as well as
			// its message.
			target.ValidationRules["APP_NoEmptyOvertimeCorrection"].FriendlyName[Lang] = "No Empty Overtime Correction";
			target.ValidationRules["APP_NoEmptyOvertimeCorrection"].ErrorMessage[Lang] = "A value for overtime in hours at the given date has to be provided.";
		}

		/// <summary>
		/// Project labels. Three hourly-rate labels show the project's own different rate, the
		/// actual rate, and the customer's rate. Task and Timesheet follow the same pattern one
		/// level down.
		/// </summary>
		public static void SetProjectLocalization(EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Project";
			target.Properties["APP_Billable"].FriendlyName[Lang] = "Billable";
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
			target.Properties["APP_PaymentTarget"].FriendlyName[Lang] = "Term of Payment [Days]";
			target.Properties["APP_ProjectName"].FriendlyName[Lang] = "Project Name";
			target.Properties["APP_StartDate"].FriendlyName[Lang] = "Start Date";
			target.Properties["APP_Fullname"].FriendlyName[Lang] = "Full Name";
			target.Properties["APP_HourlyRateActual"].FriendlyName[Lang] = "Actual Hourly Rate";
			target.Properties["APP_HourlyRateCustomer"].FriendlyName[Lang] = "Hourly Rate of Customer";
			target.Properties["APP_InvoiceFAO"].FriendlyName[Lang] = "Invoice FAO";
			target.Properties["APP_EmailBilling"].FriendlyName[Lang] = "Email Billing";
			// Both "Actual" properties reuse the plain property's label. Users see "Email Billing"
			// and "Invoice FAO" whichever of the pair is displayed.
			target.Properties["APP_EmailBillingActual"].FriendlyName[Lang] = "Email Billing";
			target.Properties["APP_InvoiceFAOActual"].FriendlyName[Lang] = "Invoice FAO";
			target.Relations["APP_Customer"].FriendlyName[Lang] = "Customer";
			target.Relations["APP_Customer"].BackReferenceFriendlyName[Lang] = "Projects";
			target.ValidationRules["APP_ValidateStartDateLowerEqEndDate"].FriendlyName[Lang] = String.Empty;
			target.ValidationRules["APP_ValidateStartDateLowerEqEndDate"].ErrorMessage[Lang] = "The end date has to be after the start date.";
			// A fixed-price project must be billable. The timesheet rule
			// APP_IfFixedPriceNoHourlyRate carries the related message about hourly rates on such
			// projects.
			target.ValidationRules["APP_ValidateBillableIfFixedPrice"].FriendlyName[Lang] = String.Empty;
			target.ValidationRules["APP_ValidateBillableIfFixedPrice"].ErrorMessage[Lang] = "A fixed price project has to be billable.";
		}

		/// <summary>
		/// Sick leave uses the same first-day/last-day, all-day and duration labels as vacation and
		/// compensatory time.
		/// </summary>
		public static void SetSickLeaveLocalization(EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Sick Leave";
			target.Properties["APP_BeginTime"].FriendlyName[Lang] = "First Day of Sick Leave";
			target.Properties["APP_Description"].FriendlyName[Lang] = "Description";
			target.Properties["APP_EndTime"].FriendlyName[Lang] = "Last Day of Sick Leave";
			target.Properties["APP_IsWholeDay"].FriendlyName[Lang] = "All-Day";
			target.Properties["APP_DurationInHours"].FriendlyName[Lang] = "Duration [h]";
			target.Relations["APP_UserDetail"].FriendlyName[Lang] = "User";
			target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Sick Leaves";
			// The rule key is the same as in SetVacationLocalization. Each call writes only into
			// the target localizer it receives, so the two entities keep separate texts.
			target.ValidationRules["APP_ValidateVacationBeginEndTime"].FriendlyName[Lang] = String.Empty;
			target.ValidationRules["APP_ValidateVacationBeginEndTime"].ErrorMessage[Lang] = "The end time has to be after the begin time.";
			target.ValidationRules["APP_ValidateBeginTimeEndTimeSameDay"].FriendlyName[Lang] = String.Empty;
			target.ValidationRules["APP_ValidateBeginTimeEndTimeSameDay"].ErrorMessage[Lang] = "Begin and end have to be within the same calendar day if 'All-Day' is not selected.";
		}

		/// <summary>
		/// Task labels. The rate trio here is the task's different rate, the actual rate and the
		/// project's rate.
		/// </summary>
		public static void SetTaskLocalization(EntityLocalizer target)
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
			// APP_CodeAndDescription is labelled with the entity's own name "Task", so a column
			// showing it reads as the task itself.
			target.Properties["APP_CodeAndDescription"].FriendlyName[Lang] = "Task";
			target.Relations["APP_Project"].FriendlyName[Lang] = "Project";
			target.Relations["APP_Project"].BackReferenceFriendlyName[Lang] = "Tasks";
			// 'No Billing' is accepted only on tasks of a billable project. The timesheet entity
			// has a rule with the same key and its own wording.
			target.ValidationRules["APP_ValidateNoBillingSettable"].FriendlyName[Lang] = String.Empty;
			target.ValidationRules["APP_ValidateNoBillingSettable"].ErrorMessage[Lang] = "Only tasks assigned to a billable project can set 'No Billing'.";
			target.ValidationRules["APP_ProjectRequired"].FriendlyName[Lang] = String.Empty;
			target.ValidationRules["APP_ProjectRequired"].ErrorMessage[Lang] = "A task has to be assigned to a project.";
		}

		/// <summary>
		/// Template queries hold a query, a Python script, a sort order, two names and a target
		/// entity whose back reference lists them as "Template Queries".
		/// </summary>
		public static void SetTemplateQueryLocalization(EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Template Query";
			target.Properties["APP_Query"].FriendlyName[Lang] = "Query";
			target.Properties["APP_PythonScript"].FriendlyName[Lang] = "Python Script";
			target.Properties["APP_SortOrder"].FriendlyName[Lang] = "Sort Order";
			target.Properties["APP_TemplateQueryInvariantFriendlyName"].FriendlyName[Lang] = "Display Name";
			target.Properties["APP_TemplateQueryName"].FriendlyName[Lang] = "Name";
			target.Relations["APP_TargetEntity"].FriendlyName[Lang] = "Entity";
			target.Relations["APP_TargetEntity"].BackReferenceFriendlyName[Lang] = "Template Queries";
			// The permission's FriendlyName is written as its own key text. Only the error message
			// below is worded for users.
			target.Permissions["APP_TemplateQueryPermissionWrite"].FriendlyName[Lang] = "APP_TemplateQueryPermissionWrite";
			target.Permissions["APP_TemplateQueryPermissionWrite"].ErrorMessage[Lang] = "Only administrators are allowed to modify template queries.";
		}

		/// <summary>
		/// Timesheet labels. The entity is shown as "Time Sheet", the name the back references of
		/// invoice, project, task, user, weight and transport relations use for their lists.
		/// </summary>
		public static void SetTimesheetLocalization(EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Time Sheet";
			target.Properties["APP_BeginTime"].FriendlyName[Lang] = "Start";
			target.Properties["APP_Description"].FriendlyName[Lang] = "Description";
			target.Properties["APP_EndTime"].FriendlyName[Lang] = "End";
			target.Properties["APP_HourlyRate"].FriendlyName[Lang] = "Different Hourly Rate";
			target.Properties["APP_HourlyRateBilled"].FriendlyName[Lang] = "Billed Hourly Rate";
			// This flag distinguishes duration entries from from-to entries. APP_BeginTimeActual
			// and APP_EndTimeActual below are labelled for the from-to case.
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
			// The bracketed units tell users which scale each duration uses: [pd] for days and [h]
			// for hours.
			target.Properties["APP_DurationInDays"].FriendlyName[Lang] = "Duration [pd]";
			target.Properties["APP_DurationInHours"].FriendlyName[Lang] = "Duration [h]";
			target.Properties["APP_EndTimeActual"].FriendlyName[Lang] = "End for From-To Bookings";
			target.Properties["APP_HourlyRateActual"].FriendlyName[Lang] = "Actual Hourly Rate";
			// The rate trio on a timesheet is the entry's different rate, the actual rate, and the
			// rate of its project or task. Together with the billed rate it gives four rate
			// labels.
			target.Properties["APP_HourlyRateProjectOrTask"].FriendlyName[Lang] = "Hourly Rate of Project or Task";
			target.Properties["APP_ProjectCodeActual"].FriendlyName[Lang] = "Project Code";
			target.Properties["APP_ProjectOrTaskIsBillable"].FriendlyName[Lang] = "Project or Task is Billable";
			target.Properties["APP_Revenue"].FriendlyName[Lang] = "Revenue";
			target.Properties["APP_IsHomeOffice"].FriendlyName[Lang] = "Home Office";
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
			// Messages for the timesheet rules. Each one is shown when its condition fails, so its
			// text states what a valid entry looks like.
			target.ValidationRules["APP_IfFixedPriceNoHourlyRate"].FriendlyName[Lang] = String.Empty;
			target.ValidationRules["APP_IfFixedPriceNoHourlyRate"].ErrorMessage[Lang] = "The hourly rate cannot be set for fixed price projects.";
			target.ValidationRules["APP_ValidateStartEndTime"].FriendlyName[Lang] = String.Empty;
			target.ValidationRules["APP_ValidateStartEndTime"].ErrorMessage[Lang] = "The end time has to be after the begin time.";
			target.ValidationRules["APP_ValidateNoBillingSettable"].FriendlyName[Lang] = String.Empty;
			target.ValidationRules["APP_ValidateNoBillingSettable"].ErrorMessage[Lang] = "Only time sheets related to a billable project or task can be marked not to be billed.";
			// Two rules cover the task-project pair: a task needs a project, and it must be one of
			// that project's tasks.
			target.ValidationRules["APP_ValidateTaskProjectSet"].FriendlyName[Lang] = String.Empty;
			target.ValidationRules["APP_ValidateTaskProjectSet"].ErrorMessage[Lang] = "If a task has been selected a project has to be selected as well.";
			target.ValidationRules["APP_ValidateTaskBelongsToProject"].FriendlyName[Lang] = String.Empty;
			target.ValidationRules["APP_ValidateTaskBelongsToProject"].ErrorMessage[Lang] = "The selected task has to belong to the selected project.";
			target.ValidationRules["APP_ValidateStartEndOnSameDay"].FriendlyName[Lang] = String.Empty;
			target.ValidationRules["APP_ValidateStartEndOnSameDay"].ErrorMessage[Lang] = "Begin- and end time must be on the same day.";
			// The same rule key exists in SetWorkingTimeWeightLocalization with a different
			// message. There it checks the weight of a break; here it checks duration entries that
			// use a break weight.
			target.ValidationRules["APP_ValidateBreak"].FriendlyName[Lang] = String.Empty;
			target.ValidationRules["APP_ValidateBreak"].ErrorMessage[Lang] = "Duration time sheet entries must not use working time weights, that are marked as break.";
			target.ValidationRules["APP_ProjectMustNotBeClosed"].FriendlyName[Lang] = String.Empty;
			target.ValidationRules["APP_ProjectMustNotBeClosed"].ErrorMessage[Lang] = "You must not select a closed project.";
		}

		/// <summary>
		/// Timesheet templates store a timesheet with a title and sort order per user. Two
		/// permissions limit reading and writing other users' templates.
		/// </summary>
		public static void SetTimesheetTemplateLocalization(EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Timesheet Template";
			target.Properties["APP_TemplateSortOrder"].FriendlyName[Lang] = "Sort Order";
			target.Properties["APP_TemplateTitle"].FriendlyName[Lang] = "Title";
			target.Properties["APP_Timesheet"].FriendlyName[Lang] = "Timesheet";
			target.Relations["APP_UserDetail"].FriendlyName[Lang] = "User";
			target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Timesheet Templates";
			// As in SetTemplateQueryLocalization, each permission's FriendlyName is its own key
			// text. Only the error messages are worded for users.
			target.Permissions["APP_TimesheetTemplatePermissionRead"].FriendlyName[Lang] = "APP_TimesheetTemplatePermissionRead";
			target.Permissions["APP_TimesheetTemplatePermissionRead"].ErrorMessage[Lang] = "Only administrators are allowed to see templates from other users.";
			target.Permissions["APP_TimesheetTemplatePermissionWrite"].FriendlyName[Lang] = "APP_TimesheetTemplatePermissionWrite";
			target.Permissions["APP_TimesheetTemplatePermissionWrite"].ErrorMessage[Lang] = "Only administrators are allowed to modify templates from other users.";
		}

		/// <summary>
		/// User details start from the common UI layer's entries and then add employment, rate,
		/// working-time and calendar labels.
		/// </summary>
		public static void SetUserDetailLocalization(EntityLocalizer target)
		{
			// Runs before the assignments below, so the texts written here are the last ones for
			// any key both set.
			DaldaVia.UI.Common.DataModel.Localization.Entities_en.SetUserDetailLocalization(target);
			target.Properties["APP_DateOfJoining"].FriendlyName[Lang] = "Date of Joining";
			target.Properties["APP_DateOfSeparation"].FriendlyName[Lang] = "Date of Separation";
			// Labelled as an imputed rate, which sets it apart from the customer, project, task
			// and timesheet rates elsewhere in the class.
			target.Properties["APP_HourlyRate"].FriendlyName[Lang] = "Imputed Hourly Rate";
			target.Properties["APP_WeeklyHoursOfWork"].FriendlyName[Lang] = "Weekly Hours of Work [h]";
			target.Relations["APP_Department"].FriendlyName[Lang] = "Department";
			target.Relations["APP_Department"].BackReferenceFriendlyName[Lang] = "Users";
			target.Relations["APP_LegalHolidayCalendar"].FriendlyName[Lang] = "Legal Holiday Calendar";
			target.Relations["APP_LegalHolidayCalendar"].BackReferenceFriendlyName[Lang] = "Users";
			target.Properties["APP_IgnoreWorkingTimeViolations"].FriendlyName[Lang] = "Ignore working time violations";
			// Same labels as the matching GlobalSettings properties, so the per-user and global
			// switches read identically.
			target.Properties["APP_ShowOvertimeInTimesheetCalendar"].FriendlyName[Lang] = "Show Overtime in Timesheet Calendar";
			target.Properties["APP_ShowRemainingVacationsInTimesheetCalendar"].FriendlyName[Lang] = "Show Remaining Vacation Time in Timesheet Calendar";
		}

		/// <summary>
		/// Vacation labels. Only vacation has APP_SpecialLeave; the shared labels match sick leave
		/// and compensatory time.
		/// </summary>
		public static void SetVacationLocalization(EntityLocalizer target)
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
			// The end-after-begin and same-day messages repeat those of sick leave word for word.
			// Keep them in step when editing.
			target.ValidationRules["APP_ValidateVacationBeginEndTime"].FriendlyName[Lang] = String.Empty;
			target.ValidationRules["APP_ValidateVacationBeginEndTime"].ErrorMessage[Lang] = "The end time has to be after the begin time.";
			target.ValidationRules["APP_ValidateBeginTimeEndTimeSameDay"].FriendlyName[Lang] = String.Empty;
			target.ValidationRules["APP_ValidateBeginTimeEndTimeSameDay"].ErrorMessage[Lang] = "Begin and end have to be within the same calendar day if 'All-Day' is not selected.";
		}

		/// <summary>
		/// A vacation entitlement grants a number of weeks at a date, with a description, for one
		/// user.
		/// </summary>
		public static void SetVacationEntitlementLocalization(EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Vacation Entitlement";
			target.Properties["APP_Description"].FriendlyName[Lang] = "Description";
			target.Properties["APP_NumberOfWeeks"].FriendlyName[Lang] = "Number of Weeks";
			target.Properties["APP_VacationEntitlementDate"].FriendlyName[Lang] = "Date of Entitlement";
			target.Relations["APP_UserDetail"].FriendlyName[Lang] = "User";
			target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Vacation Entitlement";
		}

		/// <summary>
		/// Per-day working hours, the included overtime per month, and a validity period. The
		/// entity name "Weekly Hours of Work" is reused for APP_SumHours and for the back-reference
		/// list on the user.
		/// </summary>
		public static void SetWeeklyHoursOfWorkLocalization(EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Weekly Hours of Work";
			target.Properties["APP_HoursFriday"].FriendlyName[Lang] = "Friday";
			target.Properties["APP_HoursMonday"].FriendlyName[Lang] = "Monday";
			target.Properties["APP_HoursSaturday"].FriendlyName[Lang] = "Saturday";
			target.Properties["APP_HoursSunday"].FriendlyName[Lang] = "Sunday";
			target.Properties["APP_HoursThursday"].FriendlyName[Lang] = "Thursday";
			target.Properties["APP_HoursTuesday"].FriendlyName[Lang] = "Tuesday";
			target.Properties["APP_HoursWednesday"].FriendlyName[Lang] = "Wednesday";
			// Both "Included Overtime Hours" labels refer to this monthly amount. The second one
			// controls whether the calendar hides it.
			target.Properties["APP_LumpSumOvertimePerMonth"].FriendlyName[Lang] = "Included Overtime Hours per Month";
			target.Properties["APP_ValidFrom"].FriendlyName[Lang] = "Valid From";
			target.Properties["APP_ValidUntil"].FriendlyName[Lang] = "Valid To";
			target.Properties["APP_SumHours"].FriendlyName[Lang] = "Weekly Hours of Work";
			target.Properties["APP_HideLumpSumOvertimeInTimesheetCalendar"].FriendlyName[Lang] = "Hide Included Overtime Hours in Timesheet Calendar";
			target.Relations["APP_UserDetail"].FriendlyName[Lang] = "User";
			target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Weekly Hours of Work";
			// Eight rules, one per weekday plus the monthly overtime, each with the same lower
			// bound. The messages accept zero, so a week with Saturday and Sunday at 0 hours meets
			// them, while -1 on any day does not.
			target.ValidationRules["APP_HoursMondayMustBePositive"].FriendlyName[Lang] = String.Empty;
			target.ValidationRules["APP_HoursMondayMustBePositive"].ErrorMessage[Lang] = "Working hours for Monday have to be greater than or equal to zero.";
			target.ValidationRules["APP_HoursTuesdayMustBePositive"].FriendlyName[Lang] = String.Empty;
			target.ValidationRules["APP_HoursTuesdayMustBePositive"].ErrorMessage[Lang] = "Working hours for Tuesday have to be greater than or equal to zero.";
			target.ValidationRules["APP_HoursWednesdayMustBePositive"].FriendlyName[Lang] = String.Empty;
			target.ValidationRules["APP_HoursWednesdayMustBePositive"].ErrorMessage[Lang] = "Working hours for Wednesday have to be greater than or equal to zero.";
			target.ValidationRules["APP_HoursThursdayMustBePositive"].FriendlyName[Lang] = String.Empty;
			target.ValidationRules["APP_HoursThursdayMustBePositive"].ErrorMessage[Lang] = "Working hours for Thursday have to be greater than or equal to zero.";
			target.ValidationRules["APP_HoursFridayMustBePositive"].FriendlyName[Lang] = String.Empty;
			target.ValidationRules["APP_HoursFridayMustBePositive"].ErrorMessage[Lang] = "Working hours for Friday have to be greater than or equal to zero.";
			target.ValidationRules["APP_HoursSaturdayMustBePositive"].FriendlyName[Lang] = String.Empty;
			target.ValidationRules["APP_HoursSaturdayMustBePositive"].ErrorMessage[Lang] = "Working hours for Saturday have to be greater than or equal to zero.";
			target.ValidationRules["APP_HoursSundayMustBePositive"].FriendlyName[Lang] = String.Empty;
			target.ValidationRules["APP_HoursSundayMustBePositive"].ErrorMessage[Lang] = "Working hours for Sunday have to be greater than or equal to zero.";
			target.ValidationRules["APP_LumpSumOvertimeMustBePositive"].FriendlyName[Lang] = String.Empty;
			target.ValidationRules["APP_LumpSumOvertimeMustBePositive"].ErrorMessage[Lang] = "The included overtime hours per month have to be greater than or equal to zero.";
		}

		/// <summary>
		/// Working time weights have a name, a description, a weight and a break flag. The
		/// timesheet's APP_WorkingTimeWeight relation labels them "Weight".
		/// </summary>
		public static void SetWorkingTimeWeightLocalization(EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Working Time Weight";
			target.Properties["APP_Description"].FriendlyName[Lang] = "Description";
			target.Properties["APP_Weight"].FriendlyName[Lang] = "Weight";
			target.Properties["APP_WorkingTimeWeightName"].FriendlyName[Lang] = "Name";
			target.Properties["APP_IsBreak"].FriendlyName[Lang] = "Break";
			// The two rules work together. Any weight must be at least 0, and a weight marked as
			// break must be exactly 0, so 0.5 is accepted for a normal weight but rejected for a
			// break.
			target.ValidationRules["APP_WeightEqualOrGreaterThanZero"].FriendlyName[Lang] = String.Empty;
			target.ValidationRules["APP_WeightEqualOrGreaterThanZero"].ErrorMessage[Lang] = "Weight must be larger or equal 0.";
			target.ValidationRules["APP_ValidateBreak"].FriendlyName[Lang] = String.Empty;
			target.ValidationRules["APP_ValidateBreak"].ErrorMessage[Lang] = "The weight must be 0 for breaks.";
		}

		/// <summary>
		/// Working time limits hold daily and weekly maxima in hours, a minimum break in minutes,
		/// the hours after which a break is due, two info links and a country.
		/// </summary>
		public static void SetWorkingTimeLimitLocalization(EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Working Time Limit";
			target.Properties["APP_Code"].FriendlyName[Lang] = "Code";
			target.Properties["APP_WorkingTimeLimitName"].FriendlyName[Lang] = "Name";
			target.Properties["APP_Description"].FriendlyName[Lang] = "Description";
			target.Properties["APP_InfoUrl1"].FriendlyName[Lang] = "Info URL 1";
			target.Properties["APP_InfoUrl2"].FriendlyName[Lang] = "Info URL 2";
			target.Properties["APP_IsPreConfigured"].FriendlyName[Lang] = "Is Preconfigured";
			// The labels separate three daily scopes: excluding travel, including active travel,
			// and including active and passive travel. The weekly limits have two scopes. The
			// rules below order these values.
			target.Properties["APP_MaxDailyWorkingHours"].FriendlyName[Lang] = "Max working time per day excl. travel time [h]";
			target.Properties["APP_MaxDailyWorkingHoursIncludingActiveTravelTime"].FriendlyName[Lang] = "Max working time per day incl. active travel time [h]";
			target.Properties["APP_MaxDailyWorkingHoursIncludingActiveAndPassiveTravelTime"].FriendlyName[Lang] = "Max working time per day incl. active & passive travel time [h]";
			target.Properties["APP_MaxWeeklyWorkingHours"].FriendlyName[Lang] = "Max working time per week incl. active travel time [h]";
			target.Properties["APP_MaxWeeklyWorkingHoursIncludingActiveAndPassiveTravelTime"].FriendlyName[Lang] = "Max working time per week incl. active and passive travel time [h]";
			target.Properties["APP_MinBreakLengthInMinutes"].FriendlyName[Lang] = "Min break length [m]";
			target.Properties["APP_BreakAfterHours"].FriendlyName[Lang] = "Break after [h]";
			target.Relations["APP_Country"].FriendlyName[Lang] = "Country";
			target.Relations["APP_Country"].BackReferenceFriendlyName[Lang] = "Working Time Limits";
			// Only limits that are not preconfigured need all mandatory parameters. The permission
			// at the end of this method also treats preconfigured limits differently.
			target.ValidationRules["APP_ValidateValidation"].FriendlyName[Lang] = "Validate Working Time Limit";
			target.ValidationRules["APP_ValidateValidation"].ErrorMessage[Lang] = "If the working time limit is not preconfigured you need to specify all mandatory configuration parameters.";
			// The messages require each wider scope to be at least the narrower one. For example,
			// daily limits of 10, 11 and 12 hours meet the rules, as do weekly limits of 48 and
			// 55, while a daily value of 9 including active travel against 10 excluding travel
			// does not.
			target.ValidationRules["APP_ValidateMaxDailyWorkHoursInclActiveTravelTime"].FriendlyName[Lang] = "Validate Daily Active Travel Time Limit";
			target.ValidationRules["APP_ValidateMaxDailyWorkHoursInclActiveTravelTime"].ErrorMessage[Lang] = "'Max working time per day incl. active travel time [h]' must be greater or equal than 'Max working time per day excl. travel time [h]'";
			target.ValidationRules["APP_ValidateMaxDailyWorkHoursInclActiveAndPassiveTravelTime"].FriendlyName[Lang] = "Validate Daily Active And Passive Travel Time Limit";
			target.ValidationRules["APP_ValidateMaxDailyWorkHoursInclActiveAndPassiveTravelTime"].ErrorMessage[Lang] = "'Max working time per day incl. active & passive travel time [h]' must be greater or equal than 'Max working time per day excl. travel time [h]' and 'Max working time per day incl. active travel time [h]'";
			target.ValidationRules["APP_ValidateMaxWeeklyWorkHoursInclActiveAndPassiveTravelTime"].FriendlyName[Lang] = "Validate Weekly Active And Passive Travel Time Limit";
			target.ValidationRules["APP_ValidateMaxWeeklyWorkHoursInclActiveAndPassiveTravelTime"].ErrorMessage[Lang] = "'Max working time per week incl. active & passive travel time [h]' must be greater or equal than 'Max working time per week incl. active travel time [h]'";
			// Deletion of preconfigured limits is refused by this permission. The message is what
			// users see when they try.
			target.Permissions["APP_PreventDeletionOfPreConfigured"].ErrorMessage[Lang] = "Preconfigured working time limits cannot be deleted.";		
		}

		/// <summary>
		/// One entity with one property, both labelled "Note".
		/// </summary>
		public static void SetUserNoteSignalLocalization(EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Note";
			target.Properties["APP_Note"].FriendlyName[Lang] = "Note";	
		}

		/// <summary>
		/// Parameter entity for assigning timesheets to an existing invoice. Its back-reference
		/// label is the raw entity name, not a worded title.
		/// </summary>
		public static void SetAssignTimesheetToInvoiceActionParamLocalization(EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Assign to Existing Outgoing Invoice";
			target.Relations["APP_Invoice"].FriendlyName[Lang] = "Outgoing Invoice";
			target.Relations["APP_Invoice"].BackReferenceFriendlyName[Lang] = "AssignTimesheetToInvoiceActionParams";			
		}

		/// <summary>
		/// Stored invoice-number state: a prefix and the latest sequence number used for it. Read
		/// it together with the invoice-number settings in SetGlobalSettingsLocalization.
		/// </summary>
		public static void SetInvoiceNumberLocalization(EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Invoice Number";
			target.Properties["APP_InvoiceNumberPrefix"].FriendlyName[Lang] = "Prefix";
			target.Properties["APP_LatestSequenceNumber"].FriendlyName[Lang] = "Latest Sequence Number";
		}

		/// <summary>
		/// The doubled "Set" comes from the entity name APP_SetInvoiceNumberParameter. The
		/// parameter pairs a prefix with an invoice sequence, using the same "Prefix" label as the
		/// stored invoice number.
		/// </summary>
		public static void SetSetInvoiceNumberParameterLocalization(EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Set Invoice Number";
			target.Properties["APP_InvoiceNumberPrefix"].FriendlyName[Lang] = "Prefix";
			target.Properties["APP_InvoiceSequence"].FriendlyName[Lang] = "Invoice Sequence";
		}

		/// <summary>
		/// Company data: address, contact, banking (institution, BIC, IBAN), VAT ID and commercial
		/// register details, plus a country whose back reference lists "Companies".
		/// </summary>
		public static void SetCompanyLocalization(EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Company";
			target.Properties["APP_CompanyName"].FriendlyName[Lang] = "Company Name";
			target.Properties["APP_Street"].FriendlyName[Lang] = "Street";
			target.Properties["APP_ZipCode"].FriendlyName[Lang] = "ZIP Code";
			target.Properties["APP_Town"].FriendlyName[Lang] = "Town";
			target.Properties["APP_Phone"].FriendlyName[Lang] = "Phone";
			target.Properties["APP_Website"].FriendlyName[Lang] = "Website";
			target.Properties["APP_Email"].FriendlyName[Lang] = "Email";
			target.Properties["APP_BankingInstitution"].FriendlyName[Lang] = "Banking Institution";
			target.Properties["APP_BIC"].FriendlyName[Lang] = "BIC";
			target.Properties["APP_IBAN"].FriendlyName[Lang] = "IBAN";		
			target.Properties["APP_VatID"].FriendlyName[Lang] = "VAT ID";
			target.Properties["APP_CommercialRegNumber"].FriendlyName[Lang] = "Commercial Register Number";
			target.Properties["APP_CommercialRegCourt"].FriendlyName[Lang] = "Commercial Register Court";
			target.Relations["APP_Country"].FriendlyName[Lang] = "Country";
			target.Relations["APP_Country"].BackReferenceFriendlyName[Lang] = "Companies";	
		}

		/// <summary>
		/// Units are shown with a code and a name. APP_Description is labelled "Name", which is why
		/// the rule message below calls the required field "Name".
		/// </summary>
		public static void SetUnitLocalization(EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Unit";
			target.Properties["APP_Code"].FriendlyName[Lang] = "Code";
			target.Properties["APP_Description"].FriendlyName[Lang] = "Name";
			target.Properties["APP_IsHidden"].FriendlyName[Lang] = "Hidden";		
			target.ValidationRules["APP_ValidateDescription"].ErrorMessage[Lang] = "Name is a required field.";
		}	
		
		/// <summary>
		/// Articles carry a price with a VAT rate in percent and a price including VAT. An
		/// article's unit links to SetUnitLocalization.
		/// </summary>
		public static void SetArticleLocalization(EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Article";
			target.Properties["APP_Code"].FriendlyName[Lang] = "Code";
			target.Properties["APP_ArticleName"].FriendlyName[Lang] = "Name";
			target.Properties["APP_ArticleDescription"].FriendlyName[Lang] = "Description";
			target.Properties["APP_SortOrder"].FriendlyName[Lang] = "Sort Order";
			target.Properties["APP_Price"].FriendlyName[Lang] = "Price";
			target.Properties["APP_VatRate"].FriendlyName[Lang] = "VAT [%]";
			target.Properties["APP_IsHidden"].FriendlyName[Lang] = "Hidden";
			target.Properties["APP_PriceVat"].FriendlyName[Lang] = "Price (incl. VAT)";
			target.Relations["APP_Unit"].FriendlyName[Lang] = "Unit";
			target.Relations["APP_Unit"].BackReferenceFriendlyName[Lang] = "Articles";			
			// Both fields are required. The second message also tells users that the description
			// is added to the invoice item when an article is used.
			target.ValidationRules["APP_ValidateArticleName"].ErrorMessage[Lang] = "Name is a required field.";		
			target.ValidationRules["APP_ValidateArticleDescription"].ErrorMessage[Lang] = "Description is a required field and will be added to the invoice item.";			
		}

		/// <summary>
		/// Invoice items: position, description, quantity, price, VAT, and totals with and without
		/// VAT. Each item links to an outgoing invoice, a task and a unit.
		/// </summary>
		public static void SetInvoiceDetailLocalization(EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Invoice Item";
			target.Properties["APP_InvoiceDetailPosition"].FriendlyName[Lang] = "Pos.";
			target.Properties["APP_Description"].FriendlyName[Lang] = "Description";
			target.Properties["APP_Quantity"].FriendlyName[Lang] = "Quantity";
			target.Properties["APP_Price"].FriendlyName[Lang] = "Price";
			target.Properties["APP_VatRate"].FriendlyName[Lang] = "VAT";
			target.Properties["APP_PriceSum"].FriendlyName[Lang] = "Total";
			target.Properties["APP_PriceSumVat"].FriendlyName[Lang] = "Total (incl. VAT)";
			target.Relations["APP_Invoice"].FriendlyName[Lang] = "Outgoing Invoice";
			target.Relations["APP_Invoice"].BackReferenceFriendlyName[Lang] = "Invoice Details";
			target.Relations["APP_Task"].FriendlyName[Lang] = "Task";
			target.Relations["APP_Task"].BackReferenceFriendlyName[Lang] = "Invoice Details";	
			target.Relations["APP_Unit"].FriendlyName[Lang] = "Unit";
			target.Relations["APP_Unit"].BackReferenceFriendlyName[Lang] = "Invoice Details";					
		}

		/// <summary>
		/// Parameter entity for choosing an article for an invoice item. As in the
		/// assign-to-invoice parameter, the back-reference label is the raw entity name.
		/// </summary>
		public static void SetSetArticleToInvoiceDetailActionParamLocalization(EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Select Article";
			target.Relations["APP_Article"].FriendlyName[Lang] = "Article";
			target.Relations["APP_Article"].BackReferenceFriendlyName[Lang] = "SetArticleToInvoiceDetailActionParams";			
		}

		/// <summary>
		/// Parameters for printing time reports: a start and end date and a format. APP_IsPdf is
		/// labelled "Format" because it chooses the output format.
		/// </summary>
		public static void SetPrintTimeReportActionLocalization(EntityLocalizer target)
		{
			target.FriendlyName[Lang] = "Print Time Reports";
			target.Properties["APP_StartDate"].FriendlyName[Lang] = "Start";
			target.Properties["APP_EndDate"].FriendlyName[Lang] = "End";
			target.Properties["APP_IsPdf"].FriendlyName[Lang] = "Format";
		}
		
		/// <summary>
		/// Entry point for the English texts of the whole data model. Each line looks up one entity
		/// by key in targetLocalizer.Entities and passes that EntityLocalizer to its method. Every
		/// line addresses a different key.
		/// </summary>
		public static void SetLocalizations(DefaultLocalizer targetLocalizer)
		{
			// The full namespace is needed because, inside this class, the plain name Entities_en
			// refers to this class, not to the common UI layer's class of the same name.
			DaldaVia.UI.Common.DataModel.Localization.Entities_en.SetCalendarWeekRuleLocalization(targetLocalizer.Entities["APP_CalendarWeekRule"]);
			Entities_en.SetCompensatoryTimeLocalization(targetLocalizer.Entities["APP_CompensatoryTime"]);
			Entities_en.SetCountryLocalization(targetLocalizer.Entities["APP_Country"]);
			Entities_en.SetCreateInvoiceParameterLocalization(targetLocalizer.Entities["APP_CreateInvoiceParameter"]);
			DaldaVia.UI.Common.DataModel.Localization.Entities_en.SetCultureInfoLocalization(targetLocalizer.Entities["APP_CultureInfo"]);
			Entities_en.SetCustomerLocalization(targetLocalizer.Entities["APP_Customer"]);
			Entities_en.SetDepartmentLocalization(targetLocalizer.Entities["APP_Department"]);
			Entities_en.SetFormattingProfileLocalization(targetLocalizer.Entities["APP_FormattingProfile"]);
			Entities_en.SetFormattingProfileColorLocalization(targetLocalizer.Entities["APP_FormattingProfileColor"]);
			// The local global-settings and user-detail methods already call the common layer's
			// version first. That is why this method calls only the local ones for these two keys.
			Entities_en.SetGlobalSettingsLocalization(targetLocalizer.Entities["APP_GlobalSettings"]);
			DaldaVia.UI.Common.DataModel.Localization.Entities_en.SetImportDefinitionLocalization(targetLocalizer.Entities["APP_ImportDefinition"]);
			DaldaVia.UI.Common.DataModel.Localization.Entities_en.SetImportLogLocalization(targetLocalizer.Entities["APP_ImportLog"]);
			DaldaVia.UI.Common.DataModel.Localization.Entities_en.SetImportTaskStateLocalization(targetLocalizer.Entities["APP_ImportTaskState"]);
			Entities_en.SetInvoiceLocalization(targetLocalizer.Entities["APP_Invoice"]);
			Entities_en.SetLegalHolidayLocalization(targetLocalizer.Entities["APP_LegalHoliday"]);
			Entities_en.SetLegalHolidayCalendarLocalization(targetLocalizer.Entities["APP_LegalHolidayCalendar"]);
			Entities_en.SetMeansOfTransportLocalization(targetLocalizer.Entities["APP_MeansOfTransport"]);
			Entities_en.SetOvertimeCorrectionLocalization(targetLocalizer.Entities["APP_OvertimeCorrection"]);
			Entities_en.SetProjectLocalization(targetLocalizer.Entities["APP_Project"]);
			Entities_en.SetSickLeaveLocalization(targetLocalizer.Entities["APP_SickLeave"]);
			Entities_en.SetTaskLocalization(targetLocalizer.Entities["APP_Task"]);
			Entities_en.SetTemplateQueryLocalization(targetLocalizer.Entities["APP_TemplateQuery"]);
			Entities_en.SetTimesheetLocalization(targetLocalizer.Entities["APP_Timesheet"]);
			Entities_en.SetTimesheetTemplateLocalization(targetLocalizer.Entities["APP_TimesheetTemplate"]);
			Entities_en.SetUserDetailLocalization(targetLocalizer.Entities["APP_UserDetail"]);
			DaldaVia.UI.Common.DataModel.Localization.Entities_en.SetUserDetailRoleLocalization(targetLocalizer.Entities["APP_UserDetailRole"]);
			DaldaVia.UI.Common.DataModel.Localization.Entities_en.SetUserRoleLocalization(targetLocalizer.Entities["APP_UserRole"]);
			Entities_en.SetVacationLocalization(targetLocalizer.Entities["APP_Vacation"]);
			Entities_en.SetVacationEntitlementLocalization(targetLocalizer.Entities["APP_VacationEntitlement"]);
			Entities_en.SetWeeklyHoursOfWorkLocalization(targetLocalizer.Entities["APP_WeeklyHoursOfWork"]);
			Entities_en.SetWorkingTimeWeightLocalization(targetLocalizer.Entities["APP_WorkingTimeWeight"]);
			Entities_en.SetWorkingTimeLimitLocalization(targetLocalizer.Entities["APP_WorkingTimeLimit"]);
			Entities_en.SetUserNoteSignalLocalization(targetLocalizer.Entities["APP_UserNoteSignal"]);	
			// The entity key is APP_PrintTimeReportActionParam, while the method is named without
			// "Param". Search by key, not by method name, when tracing this entity.
			Entities_en.SetPrintTimeReportActionLocalization(targetLocalizer.Entities["APP_PrintTimeReportActionParam"]);
			Entities_en.SetAssignTimesheetToInvoiceActionParamLocalization(targetLocalizer.Entities["APP_AssignTimesheetToInvoiceActionParam"]);
			Entities_en.SetInvoiceNumberLocalization(targetLocalizer.Entities["APP_InvoiceNumber"]);
			Entities_en.SetSetInvoiceNumberParameterLocalization(targetLocalizer.Entities["APP_SetInvoiceNumberParameter"]);
			// The company, unit, article and invoice-item entities are set last. The article and
			// invoice-item methods label relations to units, and the invoice-item method labels
			// relations to invoices and tasks.
			Entities_en.SetCompanyLocalization(targetLocalizer.Entities["APP_Company"]);
			Entities_en.SetUnitLocalization(targetLocalizer.Entities["APP_Unit"]);			
			Entities_en.SetArticleLocalization(targetLocalizer.Entities["APP_Article"]);
			Entities_en.SetInvoiceDetailLocalization(targetLocalizer.Entities["APP_InvoiceDetail"]);
			Entities_en.SetSetArticleToInvoiceDetailActionParamLocalization(targetLocalizer.Entities["APP_SetArticleToInvoiceDetailActionParam"]);
		}
	}
}
