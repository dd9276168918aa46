/*
 * Fills a generic key collection with German display texts for forms, lists, invoice actions,
 * formatting profiles, reports, one trigger and general labels. SetLocalizations indexes the
 * collection first by a dotted key string and then by the language code held in Lang, assigning
 * one text per statement. Each key names the kind of element first, then the element, then the
 * item within it. The method only writes and returns nothing, and GenericKeys calls it right after
 * GenericKeys_en on the same collection.
 */
namespace DaldaVia.Programmability.DataModel.Localization
{
    public static class GenericKeys_de
    {
        /// <summary>
        /// Language code that every assignment in this class uses as its second index, so changing
        /// it would file all of these texts under another language; being static readonly, it is
        /// fixed once the class is initialized.
        /// </summary>
        private static readonly string Lang = "de";

        /// <summary>
        /// Takes the collection the caller reaches through the localizer's GenericKeys property.
        /// Each statement uses target[key] to pick the entry for a key and [Lang] to pick that
        /// entry's German slot. Keys are spelled out in full as string literals, so a key must
        /// match, character for character, the string used wherever the text is read.
        /// </summary>
        public static void SetLocalizations(DaldaVia.Data.Localization.Default.GenericKeysCollection target)
        {
            // Form keys have three parts: the Form prefix, the form name and a section, tab or
            // field of that form, as in Form.APP_TimesheetForm.JourneyTab.
            target["Form.APP_CreateInvoiceParameterForm.CreateInvoice"][Lang] = "Rechnung anlegen";
            target["Form.APP_CustomerForm.AddressSection"][Lang] = "Adresse";
            target["Form.APP_CustomerForm.ContactSection"][Lang] = "Kontakt";
            target["Form.APP_CustomerForm.BillingSection"][Lang] = "Verrechnungsinformationen";
            target["Form.APP_EntityViewReportForm.AdvancedSettingsTab"][Lang] = "Erweiterte Einstellungen";
            target["Form.APP_FormattingProfileForm.KeyFigureSection"][Lang] = "Kennzahl";
            target["Form.APP_GlobalSettingsForm.TimesheetSection"][Lang] = "Einstellungen für Zeitbuchungen";
            target["Form.APP_GlobalSettingsForm.ListItemsSection"][Lang] = "Einstellungen für Listen";
            // Project and task forms have separate BudgetSection and BillingSection keys with
            // identical German text, so the wording for one form can be changed here without
            // touching the other.
            target["Form.APP_ProjectForm.BudgetSection"][Lang] = "Budget";
            target["Form.APP_ProjectForm.BillingSection"][Lang] = "Verrechnung";
            target["Form.APP_TaskForm.BudgetSection"][Lang] = "Budget";
            target["Form.APP_TaskForm.BillingSection"][Lang] = "Verrechnung";
            target["Form.APP_TimesheetForm.Period"][Lang] = "Zeitraum";
            target["Form.APP_TimesheetForm.Duration"][Lang] = "Dauer";
            target["Form.APP_TimesheetForm.ProjectSection"][Lang] = "Projekt";
            target["Form.APP_TimesheetForm.BillingSection"][Lang] = "Verrechnung";
            target["Form.APP_TimesheetForm.JourneyTab"][Lang] = "Reise";
            target["Form.APP_TimesheetForm.WorkingTimeTab"][Lang] = "Arbeitszeit";
            // WorkingTimeTab and WorkingTimeSection carry the same text under different keys, one
            // for the tab and one for the section inside it.
            target["Form.APP_TimesheetForm.WorkingTimeSection"][Lang] = "Arbeitszeit";
            target["Form.APP_UserDetailForm.EmploymentSection"][Lang] = "Anstellung";
            target["Form.APP_GlobalSettingsForm.WorkingTimeViolationsTab"][Lang] = "Höchstarbeitszeit";

            // List keys follow the same three-part pattern with the List prefix; they cover filter
            // captions such as IncludeClosed as well as column headings such as HoursWorked.
            target["List.APP_BudgetaryControlOfProjectsList.Billable"][Lang] = "Verrechenbar";
            target["List.APP_BudgetaryControlOfProjectsList.Unbillable"][Lang] = "Nicht verrechenbar";
            target["List.APP_BudgetaryControlOfProjectsList.IncludeClosed"][Lang] = "Inkl. abgeschlossener Projekte und Tätigkeiten";
            target["List.APP_BudgetaryControlOfProjectsList.IncludeUnbillable"][Lang] = "Inkl. nicht verrechenbarer Projekte und Tätigkeiten";
            // The bracketed [%] and [h] suffixes are part of the stored text, so a heading shows
            // its unit with no extra formatting step.
            target["List.APP_BudgetaryControlOfProjectsList.ProjectProgress"][Lang] = "Geleistete Stunden [%]";
            target["List.APP_BudgetaryControlOfProjectsList.HoursWorked"][Lang] = "Geleistete Stunden";
            target["List.APP_BudgetaryControlOfProjectsList.HoursWorkedBillable"][Lang] = "Davon verrechenbar";
            target["List.APP_BudgetaryControlOfProjectsList.PercentBillableHours"][Lang] = "Verrechenbare Stunden [%]";
            target["List.APP_BudgetaryControlOfProjectsList.ActualHourlyRate"][Lang] = "Effektiver Stundensatz";
            target["List.APP_BudgetaryControlOfProjectsList.Costs"][Lang] = "Kosten lt. geleisteter Stunden";
            target["List.APP_BudgetaryControlOfProjectsList.Revenue"][Lang] = "Umsatz lt. Zeitbuchungen";
            target["List.APP_BudgetaryControlOfProjectsList.UnbilledHours"][Lang] = "Noch nicht verrechnete Stunden";
            target["List.APP_BudgetaryControlOfProjectsList.UnbilledRevenue"][Lang] = "Noch nicht verrechneter Umsatz";
            target["List.APP_BudgetaryControlOfProjectsList.Costs"][Lang] = "Kosten";
            target["List.APP_BudgetaryControlOfProjectsList.TimeSheetEntries"][Lang] = "Zeitbuchungen";

            // The task-level budget list has its own keys, some with the same German text as the
            // project list, such as PercentBillableHours and ActualHourlyRate, so the two lists
            // can be worded independently.
            target["List.APP_BudgetaryControlOfTasksList.FromDate"][Lang] = "Enthält Buchungen ab";
            target["List.APP_BudgetaryControlOfTasksList.ToDate"][Lang] = "Enthält Buchungen bis";
            target["List.APP_BudgetaryControlOfTasksList.OnlyWithUnbilledHours"][Lang] = "Nur Tätigkeiten mit nicht verrechneten Buchungen";
            target["List.APP_BudgetaryControlOfTasksList.BillableHours"][Lang] = "Verrechenbar [h]";
            target["List.APP_BudgetaryControlOfTasksList.BillableOpenHoursInBudget"][Lang] = "Verrechenbar offen [h]";
            target["List.APP_BudgetaryControlOfTasksList.PercentBillableHours"][Lang] = "Verrechenbare Stunden [%]";
            target["List.APP_BudgetaryControlOfTasksList.PerformedHours"][Lang] = "Geleistet [h]";
            target["List.APP_BudgetaryControlOfTasksList.TotalOpenHoursInBudget"][Lang] = "Gesamt offen [h]";
            target["List.APP_BudgetaryControlOfTasksList.PercentPerformedHours"][Lang] = "Geleistet [%]";
            target["List.APP_BudgetaryControlOfTasksList.UnbilledBillableHours"][Lang] = "Nicht verrechnet [h]";
            target["List.APP_BudgetaryControlOfTasksList.UnbilledBillableRevenue"][Lang] = "Nicht verrechneter Umsatz";
            target["List.APP_BudgetaryControlOfTasksList.ActualHourlyRate"][Lang] = "Effektiver Stundensatz";
            target["List.APP_BudgetaryControlOfTasksList.IncludeClosed"][Lang] = "Inkl. abgeschlossener Tätigkeiten";
            target["List.APP_BudgetaryControlOfTasksList.IncludeClosedProjects"][Lang] = "Inkl. abgeschlossener Projekte";

            // Invoice, sick leave, timesheet and vacation lists each have their own From and To
            // keys with the same German text, so one list's caption can change without affecting
            // the others.
            target["List.APP_DefaultInvoiceList.Paid"][Lang] = "Bezahlt";
            target["List.APP_DefaultInvoiceList.From"][Lang] = "Von";
            target["List.APP_DefaultInvoiceList.To"][Lang] = "Bis";

            target["List.APP_DefaultProjectList.ClosedProjects"][Lang] = "Inkl. abgeschlossene Projekte";
            target["List.APP_DefaultProjectList.Tasks"][Lang] = "Tätigkeiten";
            // TasksForProject, TimesheetsForProject and InvoicesForProject end with a space that
            // belongs to the value, so text appended after them is separated by one space;
            // trimming the value would run the words together.
            target["List.APP_DefaultProjectList.TasksForProject"][Lang] = "Tätigkeiten für Projekt ";
            target["List.APP_DefaultProjectList.Timesheets"][Lang] = "Zeitbuchungen";
            target["List.APP_DefaultProjectList.TimesheetsForProject"][Lang] = "Zeitbuchungen für Projekt ";
            target["List.APP_DefaultProjectList.Invoices"][Lang] = "Rechnungen";
            target["List.APP_DefaultProjectList.InvoicesForProject"][Lang] = "Rechnungen für Projekt ";

            target["List.APP_DefaultSickLeaveList.From"][Lang] = "Von";
            target["List.APP_DefaultSickLeaveList.To"][Lang] = "Bis";

            target["List.APP_DefaultTaskList.TimeSheets"][Lang] = "Zeitbuchungen";
            // TimeSheetsForTask also ends with a space for the same reason as the project variants
            // above.
            target["List.APP_DefaultTaskList.TimeSheetsForTask"][Lang] = "Zeitbuchungen für Tätigkeit ";
            target["List.APP_DefaultTaskList.IncludeClosedProjects"][Lang] = "Inkl. abgeschlossene Projekte";
            target["List.APP_DefaultTaskList.IncludeClosedTasks"][Lang] = "Inkl. abgeschlossene Tätigkeiten";

            target["List.APP_DefaultTimesheetList.From"][Lang] = "Von";
            target["List.APP_DefaultTimesheetList.To"][Lang] = "Bis";

            // NoEntries is a message rather than a column or filter caption, but it uses the same
            // List key pattern as the other vacation list texts.
            target["List.APP_DefaultVacationList.VacationEntitlement"][Lang] = "Urlaubsanspruch";
            target["List.APP_DefaultVacationList.NoEntries"][Lang] = "Keine Einträge vorhanden";
            target["List.APP_DefaultVacationList.From"][Lang] = "Von";
            target["List.APP_DefaultVacationList.To"][Lang] = "Bis";
            target["List.APP_DefaultVacationList.NumberOfWeeks"][Lang] = "Anzahl Wochen";
            target["List.APP_DefaultVacationList.RemainingWeeks"][Lang] = "Verbleibende Wochen";

            // The overtime, target-versus-actual and vacation lists each define their own
            // EffectiveDate or ShowHiddenUsers key with matching text, so each list keeps a
            // separate entry.
            target["List.APP_OvertimePerEffectiveDateList.EffectiveDate"][Lang] = "Stichtag";
            target["List.APP_OvertimePerEffectiveDateList.ShowHiddenUsers"][Lang] = "Inkl. ausgeblendeter Benutzer";
            target["List.APP_OvertimePerEffectiveDateList.Overtime"][Lang] = "Überstunden [h]";

            target["List.APP_UnbilledTimesheetsList.HourlyRate"][Lang] = "Stundensatz";

            target["List.APP_TargetActualHoursComparisonList.StartDate"][Lang] = "Startdatum";
            target["List.APP_TargetActualHoursComparisonList.EndDate"][Lang] = "Enddatum";
            target["List.APP_TargetActualHoursComparisonList.ConsiderWorkingTimeWeight"][Lang] = "Arbeitszeitgewichtung berücksichtigen";
            target["List.APP_TargetActualHoursComparisonList.ShowHiddenUsers"][Lang] = "Inkl. ausgeblendeter Benutzer";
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


            // The single quotes around Von and Bis in InvalidDateFilter are ordinary characters in
            // a C# string and need no escaping; the text has no braces, so it contains no format
            // placeholders.
            target["List.APP_DefaultTimeReportList.AttendanceTime"][Lang] = "Anwesend [h]";
            target["List.APP_DefaultTimeReportList.BreakTime"][Lang] = "Pausenzeit";
            target["List.APP_DefaultTimeReportList.Breaks"][Lang] = "Pause";
            target["List.APP_DefaultTimeReportList.Code"][Lang] = "Code";
            target["List.APP_DefaultTimeReportList.Date"][Lang] = "Datum";
            target["List.APP_DefaultTimeReportList.EndTime"][Lang] = "Ende";
            target["List.APP_DefaultTimeReportList.Fullname"][Lang] = "Mitarbeiter";
            target["List.APP_DefaultTimeReportList.InvalidDateFilter"][Lang] = "Das 'Von' Datum muss vor dem 'Bis' Datum liegen.";
            target["List.APP_DefaultTimeReportList.PlannedWorkingHours"][Lang] = "Soll [h]";
            target["List.APP_DefaultTimeReportList.StartTime"][Lang] = "Beginn";
            target["List.APP_DefaultTimeReportList.Text"][Lang] = "Anmerkung";
            target["List.APP_DefaultTimeReportList.UnsupportedVersion"][Lang] = "Dieser Bericht wird ab der Version 1.25 unterstützt.";
            target["List.APP_DefaultTimeReportList.WorkingTime"][Lang] = "Arbeitszeit [h]";

            // Violation texts are composite format strings: {0} sits where the day or the week
            // start appears and {1} before the h unit. For example, a formatted day and 10.5
            // passed to OnHoursPerDayViolation yield a text ending in ': 10.5h'. If these are
            // passed to string.Format, each placeholder index must stay within the supplied
            // arguments, otherwise a FormatException is thrown.
            target["List.APP_DefaultWorkingTimeViolationList.OnBreakViolation"][Lang] = "Die Pausenzeiten wurden am {0} nicht eingehalten.";
            target["List.APP_DefaultWorkingTimeViolationList.OnHoursPerDayViolation"][Lang] = "Überschreitung der täglichen Arbeitsstunden am {0}: {1}h";
            target["List.APP_DefaultWorkingTimeViolationList.OnHoursPerWeekViolation"][Lang] = "Überschreitung der wöchentlichen Arbeitsstunden inkl. aktiver Reisezeit in der Woche ab {0}: {1}h";
            target["List.APP_DefaultWorkingTimeViolationList.OnHoursPerWeekIncludingActiveAndPassiveTravelTimeViolation"][Lang] = "Überschreitung der wöchentlichen Arbeitsstunden inkl. aktiver und passiver Reisezeit in der Woche ab {0}: {1}h";
            target["List.APP_DefaultWorkingTimeViolationList.OnHoursPerDayIncludingActiveTravelTimeViolation"][Lang] = "Überschreitung der täglichen Arbeitsstunden inkl. aktiver Reisezeit am {0}: {1}h";
            target["List.APP_DefaultWorkingTimeViolationList.OnHoursPerDayIncludingActiveAndPassiveTravelTimeViolation"][Lang] = "Überschreitung der täglichen Arbeitsstunden inkl. aktiver und passiver Reisezeit am {0}: {1}h";
            // InstallRecent, SelectWorkingTimeLimit and WorkingtimeViolation contain no
            // placeholders and read as complete texts on their own.
            target["List.APP_DefaultWorkingTimeViolationList.InstallRecent"][Lang] = "Um diese Funktion nutzen zu können müssen Sie auf die neueste Version von daldavia upgraden.";
            target["List.APP_DefaultWorkingTimeViolationList.SelectWorkingTimeLimit"][Lang] = "Bitte hinterlegen Sie in den globalen Einstellungen eine Höchstarbeitszeit.";
            target["List.APP_DefaultWorkingTimeViolationList.WorkingtimeViolation"][Lang] = "Arbeitszeitverletzung";

            // Action keys name the action and the validation message; all of these texts are plain
            // sentences except NoProjectOrTaskAssigned, which takes one argument.
            target["Action.APP_CreateInvoiceAction.HourlyRateIsMissing"][Lang] = "Nicht alle ausgewählten Zeitbuchungen haben einen Stundensatz hinterlegt.";
            target["Action.APP_CreateInvoiceAction.NoProjectAssigned"][Lang] = "Nicht alle ausgewählten Zeitbuchungen sind einem Projekt zugeordnet.";
            target["Action.APP_CreateInvoiceAction.AlreadyBilled"][Lang] = "Zeitbuchungen, die bereits verrechnet wurden, können nicht erneut verrechnet werden.";
            target["Action.APP_CreateInvoiceAction.ProjectsNotEqual"][Lang] = "Die ausgewählten Zeitbuchungen sind nicht dem gleichen Projekt zugeordnet.";
            // Only the braces in {0} take part in formatting; the single quotes around it stay
            // literal, so a description Travel yields ... Beschreibung 'Travel' kann nicht ... in
            // the result.
            target["Action.APP_CreateInvoiceAction.NoProjectOrTaskAssigned"][Lang] = "Die Zeitbuchung mit der Beschreibung '{0}' kann nicht verrechnet werden, da kein Stundensatz hinterlegt ist.";

            // FormattingProfile.Billable and FormattingProfile.Billable.Billable are distinct key
            // strings even though one begins with the other, and both are set here with the same
            // text.
            target["FormattingProfile.Standard"][Lang] = "Standard";
            target["FormattingProfile.Customer"][Lang] = "Kunde";
            target["FormattingProfile.Billable"][Lang] = "Verrechenbar";
            target["FormattingProfile.Billable.Billable"][Lang] = "Verrechenbar";
            target["FormattingProfile.Billable.NotBillable"][Lang] = "Nicht verrechenbar";

            // This key uses General in place of a report name, unlike the per-report keys that
            // follow.
            target["Report.General.FullTextSearch"][Lang] = "Volltextsuche";

            target["Report.APP_RevenuePerCustomer.Name"][Lang] = "Umsatz pro Kunde";
            target["Report.APP_RevenuePerCustomer.SalesTrend"][Lang] = "Umsatzentwicklung";
            target["Report.APP_SalesTrend.Name"][Lang] = "Umsatzentwicklung";
            // The leading 2 and 1 are literal characters of these two texts, so anything that
            // displays, compares or orders the strings sees them; removing them changes that
            // result.
            target["Report.APP_SalesTrend.Paid"][Lang] = "2 Bezahlt";
            target["Report.APP_SalesTrend.Outstanding"][Lang] = "1 Offen";
            // Time report keys are set here apart from the DefaultTimeReportList keys, so the
            // report and the list can word items such as WorkingTime and AttendanceTime
            // differently.
            target["Report.APP_TimeReport.Name"][Lang] = "Stundenzettel";
            target["Report.APP_TimeReport.Signature"][Lang] = "Unterschrift";
            target["Report.APP_TimeReport.WorkingTime"][Lang] = "Arbeitszeit";
            target["Report.APP_TimeReport.PlannedWorkingHours"][Lang] = "Soll";
            target["Report.APP_TimeReport.AttendanceTime"][Lang] = "Anwesend";
            target["Report.APP_TimeReport.ActualHours"][Lang] = "Ist-Stunden";
            target["Report.APP_TimeReport.ActualOvertime"][Lang] = "Effektive Überstunden";
            // LastOvertimeCorrectionText ends in am with no placeholder and no trailing space, so
            // any value shown after it is not part of this text.
            target["Report.APP_TimeReport.LastOvertimeCorrectionText"][Lang] = "Manuelle Überstundenkorrektur am";
            target["Report.APP_TimeReport.NewVacationEntitlement"][Lang] = "Neuer Urlaubsanspruch";
            // OvertimeBeginOfPeriod and OvertimeInPeriod share the text Überstunden but stay
            // separate keys, so either can be reworded on its own.
            target["Report.APP_TimeReport.OvertimeBeginOfPeriod"][Lang] = "Überstunden";
            target["Report.APP_TimeReport.OvertimeInPeriod"][Lang] = "Überstunden";
            target["Report.APP_TimeReport.OvertimeLumpSum"][Lang] = "Pauschalierte Überstunden pro Monat";
            target["Report.APP_TimeReport.RemainingVacation"][Lang] = "Urlaubsanspruch";
            target["Report.APP_TimeReport.TakenVacation"][Lang] = "Konsumierter Urlaub";
            target["Report.APP_TimeReport.TargetHours"][Lang] = "Soll-Stunden";

            // Trigger keys have four parts: the Trigger prefix, the template query element, the
            // validation trigger name and the message item; the whole dotted string is still a
            // single key.
            target["Trigger.APP_TemplateQuery.APP_ValidateQueryAndPythonScript.ErrorMessage"][Lang] = "Geben Sie bitte entweder ein TCQL Query oder ein Python Script an.";

            // General keys have only two parts, the prefix and the item, and are not tied to any
            // form, list or report name.
            target["General.Open"][Lang] = "Öffnen";
            target["General.WorkingTimeViolations"][Lang] = "Arbeitszeitverletzungen";
        }
    }
}
