/*
 * Writes English navigation captions for the same module, section and command keys the German
 * class sets: 32 commands, 9 sections and 5 modules, matching one for one. Keys grow one segment
 * per level, so "Navigation.BaseData" is the parent of "Navigation.BaseData.Accounting", which is
 * the parent of "Navigation.BaseData.Accounting.Invoice". The three methods share only the
 * language code field and the localizer argument, and none reads another's output. Each
 * dereferences the localizer in its first statement, so a null argument throws before any text is
 * set.
 */
namespace DaldaVia.Programmability.DataModel.Localization {
    using DaldaVia.Data;
    using DaldaVia.Data.Localization.Default;
    using System;

    public static class NavigationModuleFriendlyNames_en {

        /// <summary>
        /// Second index of every assignment here. Keeping it distinct from the German class's code
        /// is what lets both classes write the same keys without sharing a language slot.
        /// </summary>
        private static readonly string Lang = "en";

        /// <summary>
        /// Sets the 32 command captions. A key added here should also be added in the German class,
        /// so that both languages cover the same commands. Its section prefix needs a caption in
        /// CreateDefaultInvariantFriendlyNamesForSections; for example,
        /// "Navigation.BaseData.Settings.GlobalSettings" sits under "Navigation.BaseData.Settings".
        /// </summary>
        public static void CreateDefaultInvariantFriendlyNamesForCommands(DefaultLocalizer app) {

            app.GenericKeys["Navigation.BaseData.Accounting.Invoice"][Lang] = "Outgoing Invoices";
            app.GenericKeys["Navigation.BaseData.Accounting.UnbilledTimesheets"][Lang] = "Unbilled Time Sheets";
            app.GenericKeys["Navigation.BaseData.Accounting.BudgetaryControlOfProjects"][Lang] = "Budgetary Control of Projects";
            app.GenericKeys["Navigation.BaseData.Accounting.BudgetaryControlOfTasks"][Lang] = "Budgetary Control of Tasks";
            app.GenericKeys["Navigation.BaseData.CustomerProjectHierarchy.Customer"][Lang] = "Customers";
            app.GenericKeys["Navigation.BaseData.CustomerProjectHierarchy.Project"][Lang] = "Projects";
            app.GenericKeys["Navigation.BaseData.CustomerProjectHierarchy.Task"][Lang] = "Tasks";
            app.GenericKeys["Navigation.BaseData.CustomerProjectHierarchy.Timesheet"][Lang] = "Time Sheets";
            app.GenericKeys["Navigation.BaseData.Journey.Country"][Lang] = "Countries";
            app.GenericKeys["Navigation.BaseData.Journey.MeansOfTransport"][Lang] = "Means of Transport";
            app.GenericKeys["Navigation.BaseData.Settings.GlobalSettings"][Lang] = "Global Settings";
            app.GenericKeys["Navigation.BaseData.Settings.TimesheetTemplate"][Lang] = "Timesheet Templates";
			app.GenericKeys["Navigation.BaseData.Settings.TemplateQuery"][Lang] = "Template Queries";
			app.GenericKeys["Navigation.BaseData.Settings.ImportDefinitions"][Lang] = "Import Definitions";
			app.GenericKeys["Navigation.BaseData.Web.DaldaViaHelp"][Lang] = "daldavia help";
            app.GenericKeys["Navigation.BaseData.Web.DaldaViaHomepage"][Lang] = "daldavia homepage";
            app.GenericKeys["Navigation.UserManagement.Holiday.LegalHolidayCalendar"][Lang] = "Public Holiday Calendar";
            app.GenericKeys["Navigation.UserManagement.Holiday.LegalHoliday"][Lang] = "Holidays";
            app.GenericKeys["Navigation.UserManagement.Holiday.Vacation"][Lang] = "Vacations";
            app.GenericKeys["Navigation.UserManagement.Holiday.VacationEntitlement"][Lang] = "Vacation Entitlement";
            app.GenericKeys["Navigation.UserManagement.Holiday.VacationPerEffectiveDate"][Lang] = "Remaining Leave";
            app.GenericKeys["Navigation.UserManagement.Holiday.SickLeave"][Lang] = "Sick Leaves";
            app.GenericKeys["Navigation.UserManagement.Holiday.CompensatoryTime"][Lang] = "Compensatory Time";
            app.GenericKeys["Navigation.UserManagement.Overtime.WorkingTimeWeight"][Lang] = "Working Time Weight";
            app.GenericKeys["Navigation.UserManagement.Overtime.OvertimeCorrection"][Lang] = "Overtime Correction";
            // The section key says Overtime, but its caption is "Working Time", while this
            // command's caption is "Overtime". Captions can change freely as long as lookups keep
            // using the keys.
            app.GenericKeys["Navigation.UserManagement.Overtime.OvertimePerEffectiveDate"][Lang] = "Overtime";
            app.GenericKeys["Navigation.UserManagement.Overtime.TargetActualHoursComparison"][Lang] = "Target/Actual Comparison";
            app.GenericKeys["Navigation.UserManagement.RoleManagement.AddRoles"][Lang] = "Roles";
            app.GenericKeys["Navigation.UserManagement.RoleManagement.AssignRoles"][Lang] = "Assign roles";
            app.GenericKeys["Navigation.UserManagement.UserRelated.Department"][Lang] = "Departments";
            app.GenericKeys["Navigation.UserManagement.UserRelated.UserDetails"][Lang] = "User Details";
            app.GenericKeys["Navigation.UserManagement.UserRelated.UserDetailStatusList"][Lang] = "User Status";
        }
		
		/// <summary>
		/// Sets the 9 section captions. Each key is "Navigation.BaseData" or
		/// "Navigation.UserManagement" plus one segment, and every command key above has its prefix
		/// among them.
		/// </summary>
		public static void CreateDefaultInvariantFriendlyNamesForSections(DefaultLocalizer app) {

            app.GenericKeys["Navigation.BaseData.CustomerProjectHierarchy"][Lang] = "Customer and Project Hierarchy";
            app.GenericKeys["Navigation.UserManagement.UserRelated"][Lang] = "User Information";
            // The Accounting section is captioned "Billing", so the key and the English text
            // differ; the key is what groups the invoice and budget commands.
            app.GenericKeys["Navigation.BaseData.Accounting"][Lang] = "Billing";
            app.GenericKeys["Navigation.BaseData.Journey"][Lang] = "Journey Data";
            app.GenericKeys["Navigation.UserManagement.Holiday"][Lang] = "Holidays and Vacations";
            app.GenericKeys["Navigation.BaseData.Web"][Lang] = "daldavia online";
            app.GenericKeys["Navigation.UserManagement.RoleManagement"][Lang] = "Rolemanagement";
            app.GenericKeys["Navigation.UserManagement.Overtime"][Lang] = "Working Time";
			app.GenericKeys["Navigation.BaseData.Settings"][Lang] = "Settings";
		}
		
        /// <summary>
        /// Sets the 5 module captions, one segment after "Navigation.". Only BaseData and
        /// UserManagement have sections and commands beneath them in this class.
        /// </summary>
        public static void CreateDefaultInvariantFriendlyNamesForModules(DefaultLocalizer app) {
            
            app.GenericKeys["Navigation.Timesheet"][Lang] = "Time Sheet";
            app.GenericKeys["Navigation.SignalTrackerModule"][Lang] = "Signal Tracker";
            app.GenericKeys["Navigation.Administration"][Lang] = "Customization";
            app.GenericKeys["Navigation.BaseData"][Lang] = "Management";
            app.GenericKeys["Navigation.UserManagement"][Lang] = "Users";
        }
    }
}
