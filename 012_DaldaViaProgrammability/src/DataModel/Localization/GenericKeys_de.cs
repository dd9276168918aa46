/*
 * Registers the German display text for every lookup key in a single pass. SetLocalizations
 * receives the shared key collection. For each entry it indexes the collection first by a dotted
 * key and then by the language code held in Lang, and assigns the German string. Keys are grouped
 * by their first segment into general texts, forms, lists, actions, formatting profiles, reports,
 * triggers and navigation. Apart from Lang the code holds no state, reads nothing back and returns
 * nothing, so calling the method again assigns the same texts to the same keys.
 */
using System;
using System.Collections.Generic;
using DaldaVia.Data.Localization;

namespace DaldaVia.Programmability.DataModel.Localization
{
  public static class GenericKeys_de
  {
    /// <summary>
    /// Used as the second index in every assignment below, so all texts go under this one language
    /// code. Changing the value would move the whole set to another language rather than add a
    /// second one.
    /// </summary>
    static readonly String Lang = "de";

    /// <summary>
    /// Each line goes through two indexers on target: the outer one picks the entry by its key, and
    /// the inner one picks the language. target must not be null, or the first indexer access
    /// throws NullReferenceException before any text is written. The assignments run strictly in
    /// source order and nothing is caught, so an exception part way through leaves only the earlier
    /// entries assigned.
    /// </summary>
    public static void SetLocalizations(Data.Localization.Default.GenericKeysCollection target)
    {
      // General keys carry no form or list name after the prefix, unlike the keys that follow. The
      // trailing ellipsis and the leading lower-case word in the third text are part of the string
      // itself.
      target["General.Open"][Lang] = "Öffnen";
      target["General.WorkingTimeViolations"][Lang] = "Arbeitszeitverletzungen";
      target["General.IsCreated"][Lang] = "wird erstellt ...";
      // Form keys follow the pattern Form, then the form name, then the element. The same element
      // name under different forms is a separate key with its own text. For example,
      // BillingSection is 'Verrechnungsinformationen' for the customer form, 'Einstellungen für
      // Ausgangsrechnungen' for global settings and 'Verrechnung' for the project form.
      target["Form.APP_CreateInvoiceParameterForm.CreateInvoice"][Lang] = "Rechnung anlegen";
      target["Form.APP_CustomerForm.AddressSection"][Lang] = "Adresse";
      target["Form.APP_CustomerForm.ContactSection"][Lang] = "Kontakt";
      target["Form.APP_CustomerForm.BillingSection"][Lang] = "Verrechnungsinformationen";
      target["Form.APP_EntityViewReportForm.AdvancedSettingsTab"][Lang] = "Erweiterte Einstellungen";
      target["Form.APP_FormattingProfileForm.KeyFigureSection"][Lang] = "Kennzahl";
      target["Form.APP_GlobalSettingsForm.TimesheetSection"][Lang] = "Einstellungen für Zeitbuchungen";
      target["Form.APP_GlobalSettingsForm.ListItemsSection"][Lang] = "Einstellungen für Listen";
      target["Form.APP_GlobalSettingsForm.BillingSection"][Lang] = "Einstellungen für Ausgangsrechnungen";
      // The project and task forms get identical Budget and billing captions, but each is set
      // separately. Changing one leaves the other as it is.
      target["Form.APP_ProjectForm.BudgetSection"][Lang] = "Budget";
      target["Form.APP_ProjectForm.BillingSection"][Lang] = "Verrechnung";
      target["Form.APP_TaskForm.BudgetSection"][Lang] = "Budget";
      target["Form.APP_TaskForm.BillingSection"][Lang] = "Verrechnung";
      target["Form.APP_TimesheetForm.Period"][Lang] = "Zeitraum";
      target["Form.APP_TimesheetForm.Duration"][Lang] = "Dauer";
      target["Form.APP_TimesheetForm.ProjectSection"][Lang] = "Projekt";
      target["Form.APP_TimesheetForm.BillingSection"][Lang] = "Verrechnung";
      // Tab and section keys on the timesheet form can share a text. WorkingTimeTab and
      // WorkingTimeSection both read 'Arbeitszeit', yet they remain two independent entries.
      target["Form.APP_TimesheetForm.JourneyTab"][Lang] = "Reise";
      target["Form.APP_TimesheetForm.WorkingTimeTab"][Lang] = "Arbeitszeit";
      target["Form.APP_TimesheetForm.WorkingTimeSection"][Lang] = "Arbeitszeit";
      target["Form.APP_UserDetailForm.EmploymentSection"][Lang] = "Anstellung";
      target["Form.APP_UserDetailForm.ConfigurationSection"][Lang] = "Einstellungen";
      // This tab's key speaks of violations, but its text is 'Höchstarbeitszeit'. It does not
      // reuse the General.WorkingTimeViolations wording; key and text are tied only by this
      // assignment.
      target["Form.APP_GlobalSettingsForm.WorkingTimeViolationsTab"][Lang] = "Höchstarbeitszeit";
      target["Form.APP_FormattingProfileForm.VisibleForAllUsers"][Lang] = "Alle Benutzer";
      // Two captions that name opposite choices on the invoice form: entering a number by hand, or
      // having a running one determined.
      target["Form.APP_InvoiceForm.SetIndividual"][Lang] = "Eigene festlegen";
      target["Form.APP_InvoiceForm.SetAutomatic"][Lang] = "Fortlaufende ermitteln";
      target["Form.APP_InvoiceForm.DiscountSection"][Lang] = "Skonto";
      target["Form.APP_InvoiceForm.InvoiceReportSection"][Lang] = "Rechnungsdokument";
      target["Form.APP_InvoiceForm.BillingAddressSection"][Lang] = "Rechnungsadresse";
      target["Form.APP_InvoiceForm.PaymentSection"][Lang] = "Bezahlung";
      // Company and invoice-detail form captions. They follow the same Form key pattern as the
      // entries above, even though they appear after the tab entry.
      target["Form.APP_CompanyForm.BankDetails"][Lang] = "Bankdaten";
      target["Form.APP_InvoiceDetailForm.SetArticleToInvoiceDetail"][Lang] = "Artikel auswählen";
      target["Form.APP_InvoiceDetailForm.Template"][Lang] = "Vorlage";

      // List keys follow the pattern List, then the list name, then the element. List.General
      // holds a text that carries no list name.
      target["List.General.ShowHidden"][Lang] = "Inkl. ausgeblendete";
      // Two-letter German weekday abbreviations, assigned Monday through Sunday. Each is keyed by
      // the English day name, not by a number.
      target["List.APP_WeeklyHoursOfWorkBackRefList.Monday"][Lang] = "Mo";
      target["List.APP_WeeklyHoursOfWorkBackRefList.Tuesday"][Lang] = "Di";
      target["List.APP_WeeklyHoursOfWorkBackRefList.Wednesday"][Lang] = "Mi";
      target["List.APP_WeeklyHoursOfWorkBackRefList.Thursday"][Lang] = "Do";
      target["List.APP_WeeklyHoursOfWorkBackRefList.Friday"][Lang] = "Fr";
      target["List.APP_WeeklyHoursOfWorkBackRefList.Saturday"][Lang] = "Sa";
      target["List.APP_WeeklyHoursOfWorkBackRefList.Sunday"][Lang] = "So";
      // Column captions and filter labels for the project budget list. A bracketed [%] or [h]
      // inside the text is the unit shown in the caption. Texts ending in 'lt. Zeitbuchungen' or
      // 'lt. Rechnungen' name the source of the figure.
      target["List.APP_BudgetaryControlOfProjectsList.Billable"][Lang] = "Verrechenbar";
      target["List.APP_BudgetaryControlOfProjectsList.Unbillable"][Lang] = "Nicht verrechenbar";
      target["List.APP_BudgetaryControlOfProjectsList.IncludeClosed"][Lang] = "Inkl. abgeschlossener Projekte und Tätigkeiten";
      target["List.APP_BudgetaryControlOfProjectsList.IncludeUnbillable"][Lang] = "Inkl. nicht verrechenbarer Projekte und Tätigkeiten";
      target["List.APP_BudgetaryControlOfProjectsList.ProjectProgress"][Lang] = "Geleistete Stunden [%]";
      target["List.APP_BudgetaryControlOfProjectsList.HoursWorked"][Lang] = "Geleistete Stunden";
      target["List.APP_BudgetaryControlOfProjectsList.HoursWorkedBillable"][Lang] = "Davon verrechenbar";
      target["List.APP_BudgetaryControlOfProjectsList.PercentBillableHours"][Lang] = "Verrechenbare Stunden [%]";
      target["List.APP_BudgetaryControlOfProjectsList.ActualHourlyRate"][Lang] = "Effektiver Stundensatz lt. Zeitbuchungen";
      target["List.APP_BudgetaryControlOfProjectsList.Costs"][Lang] = "Kosten lt. geleisteter Stunden";
      target["List.APP_BudgetaryControlOfProjectsList.Revenue"][Lang] = "Umsatz lt. Zeitbuchungen";
      target["List.APP_BudgetaryControlOfProjectsList.UnbilledHours"][Lang] = "Noch nicht verrechnete Stunden";
      target["List.APP_BudgetaryControlOfProjectsList.UnbilledRevenue"][Lang] = "Noch nicht verrechneter Umsatz lt. Zeitbuchungen";
      target["List.APP_BudgetaryControlOfProjectsList.Costs"][Lang] = "Kosten";
      target["List.APP_BudgetaryControlOfProjectsList.TimeSheetEntries"][Lang] = "Zeitbuchungen";
      target["List.APP_BudgetaryControlOfProjectsList.BilledRevenueFromInvoices"][Lang] = "Verrechneter Umsatz lt. Rechnungen";
      target["List.APP_BudgetaryControlOfProjectsList.UnbilledHoursFromInvoices"][Lang] = "Offenes Budget [h] lt. Rechnungen";
      // The task budget list reuses several project-list ideas, such as PercentBillableHours and
      // ActualHourlyRate, under its own keys. Its texts can therefore differ: here the hourly rate
      // caption has no 'lt. Zeitbuchungen' suffix.
      target["List.APP_BudgetaryControlOfTasksList.FromDate"][Lang] = "Enthält Buchungen ab";
      target["List.APP_BudgetaryControlOfTasksList.ToDate"][Lang] = "Enthält Buchungen bis";
      target["List.APP_BudgetaryControlOfTasksList.OnlyWithUnbilledHours"][Lang] = "Nur Tätigkeiten mit nicht verrechneten Buchungen";
      target["List.APP_BudgetaryControlOfTasksList.BillableHours"][Lang] = "Verrechenbar [h]";
      target["List.APP_BudgetaryControlOfTasksList.BillableOpenHoursInBudget"][Lang] = "Verrechenbar offen [h]";
      target["List.APP_BudgetaryControlOfTasksList.PercentBillableHours"][Lang] = "Verrechenbare Stunden [%]";
      target["List.APP_BudgetaryControlOfTasksList.PerformedHours"][Lang] = "Geleistet [h]";
      target["List.APP_BudgetaryControlOfTasksList.TotalOpenHoursInBudget"][Lang] = "Gesamt offen [h]";
      target["List.APP_BudgetaryControlOfTasksList.PercentPerformedHours"][Lang] = "Geleistet [%]";
      target["List.APP_BudgetaryControlOfTasksList.UnbilledBillableHours"][Lang] = "Noch nicht verrechnete Stunden lt. Zeitbuchungen";
      target["List.APP_BudgetaryControlOfTasksList.UnbilledBillableRevenue"][Lang] = "Nicht verrechneter Umsatz";
      target["List.APP_BudgetaryControlOfTasksList.ActualHourlyRate"][Lang] = "Effektiver Stundensatz";
      target["List.APP_BudgetaryControlOfTasksList.IncludeClosed"][Lang] = "Inkl. abgeschlossener Tätigkeiten";
      target["List.APP_BudgetaryControlOfTasksList.IncludeClosedProjects"][Lang] = "Inkl. abgeschlossener Projekte";
      target["List.APP_BudgetaryControlOfTasksList.BilledHoursFromInvoices"][Lang] = "Verrechnete Stunden lt. Rechnungen";
      // Lists with date filters get their own From and To keys, each set to 'Von' and 'Bis'. A
      // change to one list's label has to be repeated per list to stay consistent.
      target["List.APP_DefaultInvoiceList.Paid"][Lang] = "Bezahlt";
      target["List.APP_DefaultInvoiceList.From"][Lang] = "Von";
      target["List.APP_DefaultInvoiceList.To"][Lang] = "Bis";
      target["List.APP_DefaultProjectList.ClosedProjects"][Lang] = "Inkl. abgeschlossene Projekte";
      target["List.APP_DefaultProjectList.Tasks"][Lang] = "Tätigkeiten";
      // The text ends with a space, so anything appended directly after it, such as a project
      // name, stays separated. Trimming the space would join the words together.
      target["List.APP_DefaultProjectList.TasksForProject"][Lang] = "Tätigkeiten für Projekt ";
      target["List.APP_DefaultProjectList.Timesheets"][Lang] = "Zeitbuchungen";
      target["List.APP_DefaultProjectList.TimesheetsForProject"][Lang] = "Zeitbuchungen für Projekt ";
      target["List.APP_DefaultProjectList.Invoices"][Lang] = "Rechnungen";
      target["List.APP_DefaultProjectList.InvoicesForProject"][Lang] = "Rechnungen für Projekt ";
      target["List.APP_DefaultSickLeaveList.From"][Lang] = "Von";
      target["List.APP_DefaultSickLeaveList.To"][Lang] = "Bis";
      target["List.APP_DefaultTaskList.TimeSheets"][Lang] = "Zeitbuchungen";
      // Like the project variants above, this text keeps a trailing space so that appended text
      // stays separated.
      target["List.APP_DefaultTaskList.TimeSheetsForTask"][Lang] = "Zeitbuchungen für Tätigkeit ";
      target["List.APP_DefaultTaskList.IncludeClosedProjects"][Lang] = "Inkl. abgeschlossene Projekte";
      target["List.APP_DefaultTaskList.IncludeClosedTasks"][Lang] = "Inkl. abgeschlossene Tätigkeiten";
      target["List.APP_DefaultTimesheetList.From"][Lang] = "Von";
      target["List.APP_DefaultTimesheetList.To"][Lang] = "Bis";
      // Vacation quantities on this list are captioned in weeks ('Anzahl Wochen', 'Verbleibende
      // Wochen'), not in days.
      target["List.APP_DefaultVacationList.VacationEntitlement"][Lang] = "Urlaubsanspruch";
      target["List.APP_DefaultVacationList.NoEntries"][Lang] = "Keine Einträge vorhanden";
      target["List.APP_DefaultVacationList.From"][Lang] = "Von";
      target["List.APP_DefaultVacationList.To"][Lang] = "Bis";
      target["List.APP_DefaultVacationList.NumberOfWeeks"][Lang] = "Anzahl Wochen";
      target["List.APP_DefaultVacationList.RemainingWeeks"][Lang] = "Verbleibende Wochen";
      // 'Stichtag' is set separately for the overtime, user status and vacation lists, each under
      // its own key.
      target["List.APP_OvertimePerEffectiveDateList.EffectiveDate"][Lang] = "Stichtag";
      target["List.APP_OvertimePerEffectiveDateList.ShowHiddenUsers"][Lang] = "Inkl. ausgeblendeter Benutzer";
      target["List.APP_OvertimePerEffectiveDateList.Overtime"][Lang] = "Überstunden [h]";
      target["List.APP_UnbilledTimesheetsList.HourlyRate"][Lang] = "Stundensatz";
      target["List.APP_TargetActualHoursComparisonList.StartDate"][Lang] = "Startdatum";
      target["List.APP_TargetActualHoursComparisonList.EndDate"][Lang] = "Enddatum";
      target["List.APP_TargetActualHoursComparisonList.ConsiderWorkingTimeWeight"][Lang] = "Arbeitszeitgewichtung berücksichtigen";
      target["List.APP_TargetActualHoursComparisonList.ShowHiddenUsers"][Lang] = "Inkl. ausgeblendeter Benutzer";
      // Target and actual hour captions. The second target text adds 'inkl. Überstundenpauschale',
      // which distinguishes it from the plain target caption.
      target["List.APP_TargetActualHoursComparisonList.TargetHours"][Lang] = "Soll-Stunden";
      target["List.APP_TargetActualHoursComparisonList.TargetHoursIncludingOvertime"][Lang] = "Soll-Stunden inkl. Überstundenpauschale";
      target["List.APP_TargetActualHoursComparisonList.ActualHours"][Lang] = "Ist-Stunden";
      target["List.APP_TargetActualHoursComparisonList.Deviation"][Lang] = "Abweichung";
      target["List.APP_TargetActualHoursComparisonList.DeviationInPercent"][Lang] = "Abweichung [%]";
      target["List.APP_UserDetailStatusList.EffectiveDate"][Lang] = "Stichtag";
      target["List.APP_UserDetailStatusList.LastTimeSheet"][Lang] = "Letzte Zeitbuchung";
      target["List.APP_VacationPerEffectiveDateList.EffectiveDate"][Lang] = "Stichtag";
      target["List.APP_VacationPerEffectiveDateList.ShowHiddenUsers"][Lang] = "Inkl. ausgeblendeter Benutzer";
      target["List.APP_VacationPerEffectiveDateList.RemainingLeaveInWeeks"][Lang] = "Resturlaub in Wochen";
      // Time report list captions. Bracketed [h] marks hour values, and plain captions such as
      // Date or Code carry no unit.
      target["List.APP_DefaultTimeReportList.AttendanceTime"][Lang] = "Anwesend [h]";
      target["List.APP_DefaultTimeReportList.BreakTime"][Lang] = "Pausenzeit";
      target["List.APP_DefaultTimeReportList.Breaks"][Lang] = "Pause";
      target["List.APP_DefaultTimeReportList.Code"][Lang] = "Code";
      target["List.APP_DefaultTimeReportList.Date"][Lang] = "Datum";
      target["List.APP_DefaultTimeReportList.EndTime"][Lang] = "Ende";
      target["List.APP_DefaultTimeReportList.Fullname"][Lang] = "Mitarbeiter";
      // These two messages are full sentences, unlike the captions around them. The quoted 'Von'
      // and 'Bis' match the texts assigned to the From and To keys of the lists above.
      target["List.APP_DefaultTimeReportList.InvalidDateFilter"][Lang] = "Das 'Von' Datum muss vor dem 'Bis' Datum liegen.";
      target["List.APP_DefaultTimeReportList.PlannedWorkingHours"][Lang] = "Soll [h]";
      target["List.APP_DefaultTimeReportList.StartTime"][Lang] = "Beginn";
      target["List.APP_DefaultTimeReportList.Text"][Lang] = "Anmerkung";
      // The version number here is fixed text inside the message. It is not a placeholder and is
      // not filled in from elsewhere.
      target["List.APP_DefaultTimeReportList.UnsupportedVersion"][Lang] = "Dieser Bericht wird ab der Version 1.25 unterstützt.";
      target["List.APP_DefaultTimeReportList.WorkingTime"][Lang] = "Arbeitszeit [h]";
      target["List.APP_DefaultTimeReportList.UnequalYearsInFilter"][Lang] = "Das 'Von' und 'Bis' Datum muss im gleichen Jahr liegen.";
      target["List.APP_DefaultTimeReportList.Days"][Lang] = "Tage";
      // Violation messages carry composite-format placeholders: {0} for the day or week start, and
      // {1} directly before h for the hours. If these are passed to String.Format, a placeholder
      // with no matching argument throws FormatException, and a removed placeholder silently drops
      // its value. Translations must keep the same indexes. For example, {1} with 10.5 yields
      // '10.5h' under the invariant culture.
      target["List.APP_DefaultWorkingTimeViolationList.OnBreakViolation"][Lang] = "Die Pausenzeiten wurden am {0} nicht eingehalten.";
      target["List.APP_DefaultWorkingTimeViolationList.OnHoursPerDayViolation"][Lang] = "Überschreitung der täglichen Arbeitsstunden am {0}: {1}h";
      // The week messages differ only in the travel time they count. This key's text already says
      // active travel time, while the next key adds passive travel time as well. The day messages
      // follow the same split, with one extra key for the plain daily limit.
      target["List.APP_DefaultWorkingTimeViolationList.OnHoursPerWeekViolation"][Lang] = "Überschreitung der wöchentlichen Arbeitsstunden inkl. aktiver Reisezeit in der Woche ab {0}: {1}h";
      target["List.APP_DefaultWorkingTimeViolationList.OnHoursPerWeekIncludingActiveAndPassiveTravelTimeViolation"][Lang] = "Überschreitung der wöchentlichen Arbeitsstunden inkl. aktiver und passiver Reisezeit in der Woche ab {0}: {1}h";
      target["List.APP_DefaultWorkingTimeViolationList.OnHoursPerDayIncludingActiveTravelTimeViolation"][Lang] = "Überschreitung der täglichen Arbeitsstunden inkl. aktiver Reisezeit am {0}: {1}h";
      target["List.APP_DefaultWorkingTimeViolationList.OnHoursPerDayIncludingActiveAndPassiveTravelTimeViolation"][Lang] = "Überschreitung der täglichen Arbeitsstunden inkl. aktiver und passiver Reisezeit am {0}: {1}h";
      // Non-violation messages shown by the same list. One asks for an upgrade and one asks for a
      // maximum working time to be set in the global settings. WorkingtimeViolation is a short
      // caption rather than a sentence.
      target["List.APP_DefaultWorkingTimeViolationList.InstallRecent"][Lang] = "Um diese Funktion nutzen zu können müssen Sie auf die neueste Version von daldavia upgraden.";
      target["List.APP_DefaultWorkingTimeViolationList.SelectWorkingTimeLimit"][Lang] = "Bitte hinterlegen Sie in den globalen Einstellungen eine Höchstarbeitszeit.";
      target["List.APP_DefaultWorkingTimeViolationList.WorkingtimeViolation"][Lang] = "Arbeitszeitverletzung";

      // Action keys follow the pattern Action, then the action name, then the message. Most are
      // error texts raised when creating invoices. The PDF download key stops at the action name
      // and has no message segment.
      target["Action.APP_CreateInvoiceAction.HourlyRateIsMissing"][Lang] = "Nicht alle ausgewählten Zeitbuchungen haben einen Stundensatz hinterlegt.";
      target["Action.APP_CreateInvoiceAction.NoProjectAssigned"][Lang] = "Nicht alle ausgewählten Zeitbuchungen sind einem Projekt zugeordnet.";
      target["Action.APP_CreateInvoiceAction.AlreadyBilled"][Lang] = "Zeitbuchungen, die bereits verrechnet wurden, können nicht erneut verrechnet werden.";
      target["Action.APP_CreateInvoiceAction.ProjectsNotEqual"][Lang] = "Die ausgewählten Zeitbuchungen sind nicht dem gleichen Projekt zugeordnet.";
      // {0} is filled with the description of the timesheet entry, which the text wraps in single
      // quotes. Keep the placeholder and its quotes together.
      target["Action.APP_CreateInvoiceAction.NoProjectOrTaskAssigned"][Lang] = "Die Zeitbuchung mit der Beschreibung '{0}' kann nicht verrechnet werden, da kein Stundensatz hinterlegt ist.";
      // 'travelCosts' and 'serviceTime' are quoted article codes written as plain text. They are
      // not placeholders and are not translated.
      target["Action.APP_CreateInvoiceAction.TravelCostsArticleNotFound"][Lang] = "Der Artikel mit dem Code 'travelCosts' konnte nicht geladen werden.";
      target["Action.APP_CreateInvoiceAction.ServiceArticleNotFound"][Lang] = "Der Artikel mit dem Code 'serviceTime' konnte nicht geladen werden.";
      target["Action.APP_CreateInvoiceAction.DeviatingServicePeriod"][Lang] = "Abweichender Leistungszeitraum von Zeitbuchungen";
      target["Action.APP_CreateInvoiceAction.ProjectNotFound"][Lang] = "Das ausgewählte Projekt konnte nicht geladen werden.";
      // Several messages name configuration gaps: the company country here, and invoice number
      // settings further down. Each is a separate key that states the missing field in the text.
      target["Action.APP_CreateInvoiceAction.CountryOfCompanyIsMissing"][Lang] = "Ihre Gesellschaft ist noch nicht vollständig konfiguriert. Das Land ihrer Gesellschaft ist nicht angegeben.";
      target["Action.APP_CreateInvoiceReportAction"][Lang] = "Rechnungsdokument als PDF downloaden";
      target["Action.APP_AssignTimesheetToInvoiceAction.WrongOrNoProjectAssigned"][Lang] = "Nicht alle ausgewählten Zeitbuchungen sind dem richtigen Projekt zugeordnet.";
      target["Action.APP_AssignTimesheetToInvoiceAction.NoChangeOfInvoiceDetails"][Lang] = "Durch diese Aktion erfolgt keine automatische Aktualisierung der Rechnungspositionen der Ausgangsrechnung.";
      target["Action.APP_SetArticleToInvoiceDetailAction.OnlyOneEntryPossible"][Lang] = "Die Ausführung dieser Aktion ist nur für einen Eintrag möglich.";
      target["Action.APP_SetArticleToInvoiceDetailAction.NoArticleLoaded"][Lang] = "Der ausgewählte Artikel konnte nicht geladen werden.";
      // The field names quoted in these two messages are German captions written as fixed text.
      // They are not looked up from the settings form labels.
      target["Action.APP_SetInvoiceNumberAutomaticAction.InvoiceNumberStructureMissing"][Lang] = "Die Konfiguration in den Globalen Einstellungen ist nicht vollständig. Das Feld 'Struktur Präfix Rechnungsnummer' ist nicht ausgefüllt.";
      target["Action.APP_SetInvoiceNumberAutomaticAction.NumberOfInvoiceSequenceDigitsMissing"][Lang] = "Die Konfiguration in den Globalen Einstellungen ist nicht vollständig. Das Feld 'Anzahl Stellen in fortlaufender Sequenz' ist nicht ausgefüllt.";
      // Captions for moving an invoice detail up or down. Each is keyed under its own action name.
      target["Action.APP_SortInvoiceDetailUpAction.MoveUp"][Lang] = "Nach oben verschieben";
      target["Action.APP_SortInvoiceDetailDownAction.MoveDown"][Lang] = "Nach unten verschieben";

      // FormattingProfile keys can nest values under a profile. Billable has a caption of its own,
      // plus one text for each state, Billable and NotBillable. Its caption and its Billable state
      // share the same text.
      target["FormattingProfile.Standard"][Lang] = "Standard";
      target["FormattingProfile.Customer"][Lang] = "Kunde";
      target["FormattingProfile.Billable"][Lang] = "Verrechenbar";
      target["FormattingProfile.Billable.Billable"][Lang] = "Verrechenbar";
      target["FormattingProfile.Billable.NotBillable"][Lang] = "Nicht verrechenbar";

      // Report keys follow the pattern Report, then the report name, then the element. The Name
      // element holds the report title, and Report.General holds a text not tied to one report.
      target["Report.General.FullTextSearch"][Lang] = "Volltextsuche";
      target["Report.APP_RevenuePerCustomer.Name"][Lang] = "Umsatz pro Kunde";
      target["Report.APP_RevenuePerCustomer.SalesTrend"][Lang] = "Umsatzentwicklung";
      target["Report.APP_SalesTrend.Name"][Lang] = "Umsatzentwicklung";
      // The leading digits are part of the text. Under ordinal string ordering, '1 Offen' comes
      // before '2 Bezahlt', so editing or removing them changes how the two texts sort against
      // each other.
      target["Report.APP_SalesTrend.Paid"][Lang] = "2 Bezahlt";
      target["Report.APP_SalesTrend.Outstanding"][Lang] = "1 Offen";
      target["Report.APP_TimeReport.Name"][Lang] = "Stundenzettel";
      target["Report.APP_TimeReport.Signature"][Lang] = "Unterschrift";
      target["Report.APP_TimeReport.WorkingTime"][Lang] = "Arbeitszeit";
      target["Report.APP_TimeReport.PlannedWorkingHours"][Lang] = "Soll";
      target["Report.APP_TimeReport.AttendanceTime"][Lang] = "Anwesend";
      target["Report.APP_TimeReport.ActualHours"][Lang] = "Ist-Stunden";
      target["Report.APP_TimeReport.ActualOvertime"][Lang] = "Effektive Überstunden";
      target["Report.APP_TimeReport.LastOvertimeCorrectionText"][Lang] = "Manuelle Überstundenkorrektur am";
      target["Report.APP_TimeReport.NewVacationEntitlement"][Lang] = "Neuer Urlaubsanspruch";
      // OvertimeBeginOfPeriod and OvertimeInPeriod both read 'Überstunden'. The two keys remain
      // separate and can be given different texts.
      target["Report.APP_TimeReport.OvertimeBeginOfPeriod"][Lang] = "Überstunden";
      target["Report.APP_TimeReport.OvertimeInPeriod"][Lang] = "Überstunden";
      target["Report.APP_TimeReport.OvertimeLumpSum"][Lang] = "Pauschalierte Überstunden pro Monat";
      // The RemainingVacation key is given 'Urlaubsanspruch', the same wording as the entitlement
      // caption. Its text does not reuse the word 'Resturlaub' from the vacation list.
      target["Report.APP_TimeReport.RemainingVacation"][Lang] = "Urlaubsanspruch";
      target["Report.APP_TimeReport.TakenVacation"][Lang] = "Konsumierter Urlaub";
      target["Report.APP_TimeReport.TargetHours"][Lang] = "Soll-Stunden";

      target["Report.APP_InvoiceReport.Name"][Lang] = "Rechnungsdokument";
      target["Report.APP_InvoiceReport.Timesheets"][Lang] = "Zeitnachweis";
      // Abbreviations such as 'z.Hd.' and 'abzgl.' are stored with their dots, exactly as they are
      // to appear on the invoice document.
      target["Report.APP_InvoiceReport.FAO"][Lang] = "z.Hd.";
      target["Report.APP_InvoiceReport.Invoice"][Lang] = "Rechnung";
      target["Report.APP_InvoiceReport.InvoiceNumber"][Lang] = "Rechnungsnummer";
      target["Report.APP_InvoiceReport.ServicePeriod"][Lang] = "Leistungszeitraum";
      target["Report.APP_InvoiceReport.PaymentTarget"][Lang] = "Zahlungsziel";
      target["Report.APP_InvoiceReport.OnReceiptOfInvoice"][Lang] = "Bei Erhalt der Rechnung";
      target["Report.APP_InvoiceReport.Of"][Lang] = "von";
      target["Report.APP_InvoiceReport.InvoiceAmountNet"][Lang] = "Rechnungsbetrag netto";
      // The two amount captions are set apart only by 'netto' and 'brutto' in the text. The net
      // key has the Net suffix, while the gross key has none.
      target["Report.APP_InvoiceReport.InvoiceAmount"][Lang] = "Rechnungsbetrag brutto";
      target["Report.APP_InvoiceReport.Days"][Lang] = "Tage";
      // There are two reverse-charge texts, one under the Eu suffix and one under the NotEu
      // suffix. Both say the recipient must compute the tax; only the Eu text cites the
      // reverse-charge system.
      target["Report.APP_InvoiceReport.ReverseChargeTextEu"][Lang] = "Die oben angeführten Beträge verstehen sich gemäß dem Reverse-Charge-System exklusive Umsatzsteuer. Die Umsatzsteuer muss vom Empfänger der Leistung berechnet und abgeführt werden.";
      target["Report.APP_InvoiceReport.ReverseChargeTextNotEu"][Lang] = "Die oben angeführten Beträge verstehen sich ohne Umsatzsteuer. Die Umsatzsteuer muss vom Empfänger der Leistung berechnet und abgeführt werden.";
      target["Report.APP_InvoiceReport.OnPaymentUntil"][Lang] = "Bei Bezahlung bis";
      target["Report.APP_InvoiceReport.Reducing"][Lang] = "abzgl.";
      target["Report.APP_InvoiceReport.DiscountedPaymentAmount"][Lang] = "skontierter Zahlbetrag";
      target["Report.APP_InvoiceReport.OurBankAccount"][Lang] = "Unsere Bankverbindung";
      target["Report.APP_InvoiceReport.UsePaymentReference"][Lang] = "Bei Überweisung verwenden Sie bitte folgende Zahlungsreferenz";

      // Trigger keys usually follow the pattern Trigger, then the entity, then the trigger name,
      // then the message. Some keys leave out a segment: the overlap key ends at the trigger name,
      // and the global settings and company keys begin with a combined trigger name.
      target["Trigger.APP_TemplateQuery.APP_ValidateQueryAndPythonScript.ErrorMessage"][Lang] = "Geben Sie bitte entweder ein TCQL Query oder ein Python Script an.";
      target["Trigger.APP_WeeklyHoursOfWork.APP_PreventOverlapping"][Lang] = "Es existiert schon ein Eintrag für Wochenarbeitszeit in diesem Zeitraum.";
      target["Trigger.APP_Article.APP_PreventChangeDeleteDefault.DeleteNotAllowed"][Lang] = "Dieser Artikel darf nicht gelöscht werden.";
      target["Trigger.APP_Article.APP_PreventChangeDeleteDefault.ChangeOfCodeNotAllowed"][Lang] = "Der Code dieses Artikels darf nicht geändert werden.";
      target["Trigger.APP_GlobalSettingsBeforeSave.InvoiceNumberPrefixStructureIsIncorrect"][Lang] = "'Struktur Präfix Rechnungsnummer': Der Ausdruck ist syntaktisch nicht korrekt.";
      // Messages for the invoice save trigger cover three rules: unique invoice numbers, creation
      // or renumbering only on the server, and no mixing of a deviating net revenue with invoice
      // details.
      target["Trigger.APP_Invoice.APP_InsertUpdateBeforeSaveTrigger.InvoiceNumberNotUnique"][Lang] = "Es existiert bereits eine Rechnung mit dieser Ausgangsrechnungsnummer.";
      target["Trigger.APP_Invoice.APP_InsertUpdateBeforeSaveTrigger.OnlyServerAllowed"][Lang] = "Das Erstellen von Rechnungen oder Ändern von Rechnungsnummern ist nur am Server möglich.";
      target["Trigger.APP_Invoice.APP_InsertUpdateBeforeSaveTrigger.NoCombinationOfDeviatingRevenueAndGrossRevenueAllowed"][Lang] = "Die kombinierte Verwendung von 'Abweichender Netto Umsatz' und 'Rechnungspositionen' ist nicht erlaubt. Beliebige Umsätze können mittels 'Rechnungspositionen' erstellt werden.";
      target["Trigger.APP_CompanyOnInsertBeforeSaveTrigger.OnlyOneEntryPossible"][Lang] = "Es kann nur eine Gesellschaft erstellt werden.";

      // Navigation keys follow the menu path down to the entry and end this list of assignments.
      // Nothing runs after them in the method.
      target["Navigation.BaseData.Accounting.Article"][Lang] = "Artikel";
      target["Navigation.BaseData.Accounting.Unit"][Lang] = "Einheiten";
      target["Navigation.BaseData.Accounting.Company"][Lang] = "Gesellschaften";
    }
  }
}
