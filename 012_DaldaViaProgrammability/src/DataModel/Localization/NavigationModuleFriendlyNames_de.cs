/*
 * Writes German navigation captions into a localizer's generic keys at three levels. Modules are
 * keys such as "Navigation.BaseData", sections such as "Navigation.BaseData.Accounting", and
 * commands such as "Navigation.BaseData.Accounting.Invoice". Each key extends its parent's key by
 * one segment, and every command's section prefix and every section's module prefix has its own
 * entry here. The three methods share only the language code field and the localizer argument, and
 * none reads what another writes. Each needs a non-null localizer, since its first statement
 * dereferences it.
 */
namespace DaldaVia.Programmability.DataModel.Localization {
    using DaldaVia.Data;
    using DaldaVia.Data.Localization.Default;

    public static class NavigationModuleFriendlyNames_de {

        /// <summary>
        /// Second index for each assignment. The English class sets the same keys under its own
        /// code, so each key gets one text per language code.
        /// </summary>
        private static readonly string Lang = "de";
    
        /// <summary>
        /// Sets 32 command captions, the leaf level. Each key starts with a section key from
        /// CreateDefaultInvariantFriendlyNamesForSections; for example,
        /// "Navigation.UserManagement.Holiday.SickLeave" sits under
        /// "Navigation.UserManagement.Holiday". A command under a new section needs that section's
        /// caption added too, to keep the pattern.
        /// </summary>
        public static void CreateDefaultInvariantFriendlyNamesForCommands(DefaultLocalizer app) {

            app.GenericKeys["Navigation.BaseData.Accounting.Invoice"][Lang] = "Ausgangsrechnungen";
            app.GenericKeys["Navigation.BaseData.Accounting.UnbilledTimesheets"][Lang] = "Nicht verrechnete Zeitbuchungen";
            app.GenericKeys["Navigation.BaseData.Accounting.BudgetaryControlOfProjects"][Lang] = "Budgetkontrolle für Projekte";
            app.GenericKeys["Navigation.BaseData.Accounting.BudgetaryControlOfTasks"][Lang] = "Budgetkontrolle für Tätigkeiten";
            app.GenericKeys["Navigation.BaseData.CustomerProjectHierarchy.Customer"][Lang] = "Kunden";
            app.GenericKeys["Navigation.BaseData.CustomerProjectHierarchy.Project"][Lang] = "Projekte";
            app.GenericKeys["Navigation.BaseData.CustomerProjectHierarchy.Task"][Lang] = "Tätigkeiten";
            app.GenericKeys["Navigation.BaseData.CustomerProjectHierarchy.Timesheet"][Lang] = "Zeitbuchungen";
            app.GenericKeys["Navigation.BaseData.Journey.Country"][Lang] = "Länder";
            app.GenericKeys["Navigation.BaseData.Journey.MeansOfTransport"][Lang] = "Verkehrsmittel";
            app.GenericKeys["Navigation.BaseData.Settings.GlobalSettings"][Lang] = "Globale Einstellungen";
            app.GenericKeys["Navigation.BaseData.Settings.TimesheetTemplate"][Lang] = "Musterbuchungen";
			app.GenericKeys["Navigation.BaseData.Settings.TemplateQuery"][Lang] = "Musterabfragen";
			app.GenericKeys["Navigation.BaseData.Settings.ImportDefinitions"][Lang] = "Importdefinitionen";
			app.GenericKeys["Navigation.BaseData.Web.DaldaViaHelp"][Lang] = "daldavia Hilfe";
            app.GenericKeys["Navigation.BaseData.Web.DaldaViaHomepage"][Lang] = "daldavia Homepage";
            app.GenericKeys["Navigation.UserManagement.Holiday.LegalHolidayCalendar"][Lang] = "Feiertagskalender";
            app.GenericKeys["Navigation.UserManagement.Holiday.LegalHoliday"][Lang] = "Feiertage";
            app.GenericKeys["Navigation.UserManagement.Holiday.Vacation"][Lang] = "Urlaube";
            app.GenericKeys["Navigation.UserManagement.Holiday.VacationEntitlement"][Lang] = "Urlaubsanspruch";
            app.GenericKeys["Navigation.UserManagement.Holiday.VacationPerEffectiveDate"][Lang] = "Resturlaub";
            app.GenericKeys["Navigation.UserManagement.Holiday.SickLeave"][Lang] = "Krankenurlaube";
            app.GenericKeys["Navigation.UserManagement.Holiday.CompensatoryTime"][Lang] = "Zeitausgleich";
            app.GenericKeys["Navigation.UserManagement.Overtime.WorkingTimeWeight"][Lang] = "Arbeitszeitgewichtung";
            app.GenericKeys["Navigation.UserManagement.Overtime.OvertimeCorrection"][Lang] = "Überstundenkorrektur";
            // Key and caption are independent: the section key says Overtime, but the section's
            // caption is "Arbeitszeit", while this command reads "Überstunden". Lookups must use
            // the key.
            app.GenericKeys["Navigation.UserManagement.Overtime.OvertimePerEffectiveDate"][Lang] = "Überstunden";
            app.GenericKeys["Navigation.UserManagement.Overtime.TargetActualHoursComparison"][Lang] = "Soll-Ist-Vergleich";
            app.GenericKeys["Navigation.UserManagement.RoleManagement.AddRoles"][Lang] = "Rollen";
            app.GenericKeys["Navigation.UserManagement.RoleManagement.AssignRoles"][Lang] = "Rollen zuordnen";
            app.GenericKeys["Navigation.UserManagement.UserRelated.Department"][Lang] = "Abteilungen";
            app.GenericKeys["Navigation.UserManagement.UserRelated.UserDetails"][Lang] = "Benutzerdetails";
            app.GenericKeys["Navigation.UserManagement.UserRelated.UserDetailStatusList"][Lang] = "Benutzerstatusliste";
        }

		/// <summary>
		/// Sets the 9 section captions, the middle level. Each key is a module key plus one
		/// segment, and only the BaseData and UserManagement modules have sections here.
		/// </summary>
		public static void CreateDefaultInvariantFriendlyNamesForSections(DefaultLocalizer app) {

            app.GenericKeys["Navigation.BaseData.CustomerProjectHierarchy"][Lang] = "Kunden- und Projekthierarchie";
            app.GenericKeys["Navigation.UserManagement.UserRelated"][Lang] = "Daten über Benutzer";
            app.GenericKeys["Navigation.BaseData.Accounting"][Lang] = "Verrechnung";
            app.GenericKeys["Navigation.BaseData.Journey"][Lang] = "Reisedaten";
            app.GenericKeys["Navigation.UserManagement.Holiday"][Lang] = "Feiertage und Urlaube";
            app.GenericKeys["Navigation.BaseData.Web"][Lang] = "daldavia im Web";
            app.GenericKeys["Navigation.UserManagement.RoleManagement"][Lang] = "Rollenverwaltung";
            app.GenericKeys["Navigation.UserManagement.Overtime"][Lang] = "Arbeitszeit";
			app.GenericKeys["Navigation.BaseData.Settings"][Lang] = "Einstellungen";
        }

        /// <summary>
        /// Sets the 5 module captions, the top level, keyed by one segment after "Navigation.".
        /// Timesheet, SignalTrackerModule and Administration have no sections or commands set in
        /// this class.
        /// </summary>
        public static void CreateDefaultInvariantFriendlyNamesForModules(DefaultLocalizer app) {

            app.GenericKeys["Navigation.Timesheet"][Lang] = "Zeiterfassung";
            app.GenericKeys["Navigation.SignalTrackerModule"][Lang] = "Signal Tracker";
            app.GenericKeys["Navigation.Administration"][Lang] = "Anpassungen";
            app.GenericKeys["Navigation.BaseData"][Lang] = "Verwaltung";
            app.GenericKeys["Navigation.UserManagement"][Lang] = "Benutzer";
        }
    }
}
