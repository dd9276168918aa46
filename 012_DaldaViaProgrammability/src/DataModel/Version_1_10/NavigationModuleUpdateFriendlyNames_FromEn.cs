/*
 * Turns the stored friendly names of navigation commands, sections and modules into translation
 * expressions, while keeping any custom English label as a user translation. Each of the three
 * static methods works through a fixed list of entries and finds each entry with the lookup
 * helpers of NavigationModuleUpdateFriendlyNames. It leaves an entry alone if the lookup gives
 * null or if the name already starts with "=". For any other entry, a name that differs from the
 * listed default text is written into the user localizer under the entry's navigation key for the
 * Lang culture, and the name member is then overwritten with "=:Translate('key')". Each method
 * writes only keys of its own level (two, three or four dotted parts), so the three can run in any
 * order.
 */
using System;
using System.Collections.Generic;
using DaldaVia.Data;
using DaldaVia.Windows.Controls;
using DaldaVia.UI.Common.Interfaces;

using DaldaVia.Data.Localization.Default;

namespace DaldaVia.Programmability.DataModel.Version_1_10
{
	/// <summary>
	/// All members are static and no instance state is kept, so callers pass the entity lists and
	/// both localizers into each call.
	/// </summary>
	public class NavigationModuleUpdateFriendlyNames_FromEn
	{
		/// <summary>
		/// Culture index used for every write to GenericKeys in this class, so a kept label is
		/// filed as the English text for its key.
		/// </summary>
		public static readonly string Lang = "en";

		/// <summary>
		/// Handles the navigation commands. GetCommand receives the command, section and module
		/// names in that order, and the translation key lists the same three names in reverse, as
		/// Navigation.&lt;module&gt;.&lt;section&gt;.&lt;command&gt;. The entities in the list are
		/// changed in place and nothing is returned.
		/// </summary>
		public static void UpdateInvariantFriendlyNameOfCommands(List<EntityObject> commands, DefaultLocalizer app, DefaultLocalizer user)
		{

			// Both locals are shared by every block below. Each block reassigns them before
			// reading, so no value carries over from the previous command.
			EntityObject command = null;
			string friendlyName = null;

            // Worked case: a Customer command named "Clients" gets "Clients" stored under
            // Navigation.BaseData.CustomerProjectHierarchy.Customer for "en", and its member set
            // to the Translate expression. One named exactly "Customers" only has its member
            // replaced. One already holding "=:Translate(...)" is skipped.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "Customer", "CustomerProjectHierarchy", "BaseData");
            // A null lookup result skips just this command, and the blocks that follow still run.
            if (command != null) {
                // The cast throws InvalidCastException if the member holds a value that is not a
                // string, and a null member simply becomes a null string.
                friendlyName = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                // A leading "=" marks a value that is already an expression, such as the one
                // written below. Converted entries are therefore skipped, and a second run leaves
                // both the member and the stored user text as they are. Null and empty names fall
                // through to the conversion.
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    // The string != operator compares by value, case-sensitively, so only an exact
                    // match of the default is dropped and "customers" counts as custom. A null or
                    // empty name also differs, so that null or empty value is what gets written to
                    // the user key.
                    if ("Customers" != (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName")) {
                        // The member is read again here instead of using friendlyName. This read
                        // has to come before the SetMember below, because afterwards the member
                        // would return the Translate expression instead of the custom label.
                        user.GenericKeys["Navigation.BaseData.CustomerProjectHierarchy.Customer"][Lang] = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                    }
                    // The expression names the same key that the custom label was just stored
                    // under.
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.BaseData.CustomerProjectHierarchy.Customer')");
                }
            }

            // Same section as Customer. A singular label "Project" does not equal the default
            // "Projects", so it would be stored as user text.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "Project", "CustomerProjectHierarchy", "BaseData");
            if (command != null) {
                friendlyName = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    if ("Projects" != (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.BaseData.CustomerProjectHierarchy.Project"][Lang] = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.BaseData.CustomerProjectHierarchy.Project')");
                }
            }

            // Every block repeats the same read, compare, store and rewrite steps. A change to
            // that rule has to be made in each block here and in the section and module methods.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "Task", "CustomerProjectHierarchy", "BaseData");
            if (command != null) {
                friendlyName = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    if ("Tasks" != (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.BaseData.CustomerProjectHierarchy.Task"][Lang] = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.BaseData.CustomerProjectHierarchy.Task')");
                }
            }

            // The default "Time Sheets" has a space that the key segment lacks. A stored
            // "Timesheets" therefore differs and would be kept as user text.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "Timesheet", "CustomerProjectHierarchy", "BaseData");
            if (command != null) {
                friendlyName = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    if ("Time Sheets" != (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.BaseData.CustomerProjectHierarchy.Timesheet"][Lang] = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.BaseData.CustomerProjectHierarchy.Timesheet')");
                }
            }

            // First command under the UserManagement module. The arguments keep the command,
            // section, module order, and the key starts Navigation.UserManagement.UserRelated.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "Department", "UserRelated", "UserManagement");
            if (command != null) {
                friendlyName = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    if ("Departments" != (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.UserManagement.UserRelated.Department"][Lang] = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.UserManagement.UserRelated.Department')");
                }
            }

            // Only the exact two-word default "User Details" is treated as unchanged.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "UserDetails", "UserRelated", "UserManagement");
            if (command != null) {
                friendlyName = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    if ("User Details" != (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.UserManagement.UserRelated.UserDetails"][Lang] = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.UserManagement.UserRelated.UserDetails')");
                }
            }

            // The default "User Status" is much shorter than the key segment. The comparison uses
            // only the literal, so the key name has no effect on which labels are kept.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "UserDetailStatusList", "UserRelated", "UserManagement");
            if (command != null) {
                friendlyName = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    if ("User Status" != (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.UserManagement.UserRelated.UserDetailStatusList"][Lang] = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.UserManagement.UserRelated.UserDetailStatusList')");
                }
            }

            // The default here is "Outgoing Invoices". A stored "Invoices" is not equal to it, so
            // it is copied into the user localizer before the member is rewritten.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "Invoice", "Accounting", "BaseData");
            if (command != null) {
                friendlyName = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    if ("Outgoing Invoices" != (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.BaseData.Accounting.Invoice"][Lang] = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.BaseData.Accounting.Invoice')");
                }
            }

            // The default "Unbilled Time Sheets" follows the spaced spelling of the Timesheet
            // command, not the single word of the key.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "UnbilledTimesheets", "Accounting", "BaseData");
            if (command != null) {
                friendlyName = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    if ("Unbilled Time Sheets" != (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.BaseData.Accounting.UnbilledTimesheets"][Lang] = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.BaseData.Accounting.UnbilledTimesheets')");
                }
            }

            // The default "Budgetary Control" drops the rest of the key segment, so a label
            // reading "Budgetary Control of Projects" would be kept as user text.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "BudgetaryControlOfProjects", "Accounting", "BaseData");
            if (command != null) {
                friendlyName = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    if ("Budgetary Control" != (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.BaseData.Accounting.BudgetaryControlOfProjects"][Lang] = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.BaseData.Accounting.BudgetaryControlOfProjects')");
                }
            }

            // Holiday section entry whose default is "Public Holiday Calendar". Block order does
            // not matter, because each block touches only its own entity and its own key.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "LegalHolidayCalendar", "Holiday", "UserManagement");
            if (command != null) {
                friendlyName = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    if ("Public Holiday Calendar" != (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.UserManagement.Holiday.LegalHolidayCalendar"][Lang] = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.UserManagement.Holiday.LegalHolidayCalendar')");
                }
            }

            // An Overtime section command placed among Holiday commands. Its key still uses the
            // Overtime segment passed to GetCommand, not the position in this list.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "WorkingTimeWeight", "Overtime", "UserManagement");
            if (command != null) {
                friendlyName = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    if ("Working Time Weight" != (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.UserManagement.Overtime.WorkingTimeWeight"][Lang] = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.UserManagement.Overtime.WorkingTimeWeight')");
                }
            }

            // The plural "Sick Leaves" is the default, so a singular "Sick Leave" label is stored
            // as user text.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "SickLeave", "Holiday", "UserManagement");
            if (command != null) {
                friendlyName = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    if ("Sick Leaves" != (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.UserManagement.Holiday.SickLeave"][Lang] = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.UserManagement.Holiday.SickLeave')");
                }
            }

            // The default "Countries" is compared exactly, and any other casing or wording is
            // kept.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "Country", "Journey", "BaseData");
            if (command != null) {
                friendlyName = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    if ("Countries" != (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.BaseData.Journey.Country"][Lang] = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.BaseData.Journey.Country')");
                }
            }

            // The default uses a lower-case "of", so "Means Of Transport" differs and would be
            // stored under the key.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "MeansOfTransport", "Journey", "BaseData");
            if (command != null) {
                friendlyName = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    if ("Means of Transport" != (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.BaseData.Journey.MeansOfTransport"][Lang] = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.BaseData.Journey.MeansOfTransport')");
                }
            }

            // The default "Holidays" belongs to this command's four-part key. The Holiday section
            // has its own three-part key and a different default, so a label kept for one does not
            // touch the other.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "LegalHoliday", "Holiday", "UserManagement");
            if (command != null) {
                friendlyName = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    if ("Holidays" != (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.UserManagement.Holiday.LegalHoliday"][Lang] = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.UserManagement.Holiday.LegalHoliday')");
                }
            }

            // A label equal to "Vacations" needs no user entry, and the member is redirected
            // either way.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "Vacation", "Holiday", "UserManagement");
            if (command != null) {
                friendlyName = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    if ("Vacations" != (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.UserManagement.Holiday.Vacation"][Lang] = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.UserManagement.Holiday.Vacation')");
                }
            }

            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "DaldaViaHelp", "Web", "BaseData");
            if (command != null) {
                friendlyName = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    // The shipped default here is all lower case. A label such as "Daldavia Help"
                    // therefore differs from it and is kept as a user translation.
                    if ("daldavia help" != (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.BaseData.Web.DaldaViaHelp"][Lang] = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.BaseData.Web.DaldaViaHelp')");
                }
            }

            // Same lower-case style of default as the help entry above, so any capitalised label
            // is kept as user text.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "DaldaViaHomepage", "Web", "BaseData");
            if (command != null) {
                friendlyName = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    if ("daldavia homepage" != (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.BaseData.Web.DaldaViaHomepage"][Lang] = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.BaseData.Web.DaldaViaHomepage')");
                }
            }

            // The default "Roles" is not derived from the key segment, so a label reading "Add
            // Roles" counts as custom.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "AddRoles", "RoleManagement", "UserManagement");
            if (command != null) {
                friendlyName = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    if ("Roles" != (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.UserManagement.RoleManagement.AddRoles"][Lang] = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.UserManagement.RoleManagement.AddRoles')");
                }
            }

            // The default "Assign roles" has a lower-case "r", unlike most defaults here, so
            // "Assign Roles" would be stored.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "AssignRoles", "RoleManagement", "UserManagement");
            if (command != null) {
                friendlyName = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    if ("Assign roles" != (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.UserManagement.RoleManagement.AssignRoles"][Lang] = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.UserManagement.RoleManagement.AssignRoles')");
                }
            }

            // Only an exact "Vacation Entitlement" is dropped, and the member is rewritten in
            // every case that reaches this point.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "VacationEntitlement", "Holiday", "UserManagement");
            if (command != null) {
                friendlyName = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    if ("Vacation Entitlement" != (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.UserManagement.Holiday.VacationEntitlement"][Lang] = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.UserManagement.Holiday.VacationEntitlement')");
                }
            }

            // The default "Remaining Leave" shares no words with the key segment. Only the literal
            // decides whether the label is kept.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "VacationPerEffectiveDate", "Holiday", "UserManagement");
            if (command != null) {
                friendlyName = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    if ("Remaining Leave" != (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.UserManagement.Holiday.VacationPerEffectiveDate"][Lang] = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.UserManagement.Holiday.VacationPerEffectiveDate')");
                }
            }

            // The slash in "Target/Actual Comparison" is part of the literal and is matched
            // character for character.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "TargetActualHoursComparison", "Overtime", "UserManagement");
            if (command != null) {
                friendlyName = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    if ("Target/Actual Comparison" != (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.UserManagement.Overtime.TargetActualHoursComparison"][Lang] = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.UserManagement.Overtime.TargetActualHoursComparison')");
                }
            }

            // A label equal to "Overtime Correction" leaves the user localizer untouched for this
            // key.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "OvertimeCorrection", "Overtime", "UserManagement");
            if (command != null) {
                friendlyName = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    if ("Overtime Correction" != (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.UserManagement.Overtime.OvertimeCorrection"][Lang] = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.UserManagement.Overtime.OvertimeCorrection')");
                }
            }

            // The default "Overtime" is the same text as the Overtime section default, but the
            // member and key are separate, so each is judged and stored independently.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "OvertimePerEffectiveDate", "Overtime", "UserManagement");
            if (command != null) {
                friendlyName = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    if ("Overtime" != (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.UserManagement.Overtime.OvertimePerEffectiveDate"][Lang] = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.UserManagement.Overtime.OvertimePerEffectiveDate')");
                }
            }

            // A custom label here lands under Navigation.BaseData.Settings.GlobalSettings. The
            // Settings section entry uses the shorter key without the last segment.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "GlobalSettings", "Settings", "BaseData");
            if (command != null) {
                friendlyName = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    if ("Global Settings" != (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.BaseData.Settings.GlobalSettings"][Lang] = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.BaseData.Settings.GlobalSettings')");
                }
            }

            // The default writes "Timesheet" as one word, unlike "Time Sheets" above, so each
            // block must be checked against its own literal.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "TimesheetTemplate", "Settings", "BaseData");
            if (command != null) {
                friendlyName = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    if ("Timesheet Templates" != (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.BaseData.Settings.TimesheetTemplate"][Lang] = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.BaseData.Settings.TimesheetTemplate')");
                }
            }

            // Last command handled. Commands not listed in this method keep whatever name they
            // hold.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "TemplateQuery", "Settings", "BaseData");
            if (command != null) {
                friendlyName = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    if ("Template Queries" != (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.BaseData.Settings.TemplateQuery"][Lang] = (string)command.GetMember("SYS_NavigationCommandInvariantFriendlyName");
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.BaseData.Settings.TemplateQuery')");
                }
            }

		}

		/// <summary>
		/// Handles the navigation sections with the same steps, on
		/// SYS_NavigationSectionInvariantFriendlyName. GetSection receives the section and module
		/// names, and the keys take the form Navigation.&lt;module&gt;.&lt;section&gt;, which are
		/// the prefixes of the command keys above.
		/// </summary>
		public static void UpdateInvariantFriendlyNameOfSections(List<EntityObject> sections, DefaultLocalizer app, DefaultLocalizer user)
		{

			// Shared by all section blocks, and reassigned in each before it is read.
			EntityObject section = null;
			string friendlyName = null;

			// Worked case: a section named "Customers and Projects" differs from the default and
			// is stored under Navigation.BaseData.CustomerProjectHierarchy. A section already
			// holding an "=" expression is left alone.
			section = NavigationModuleUpdateFriendlyNames.GetSection(sections, "CustomerProjectHierarchy", "BaseData");
            if (section != null) {
                // Same cast rule as for commands: a non-string member throws and a null member
                // yields null.
                friendlyName = (string)section.GetMember("SYS_NavigationSectionInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    // The member is read again before being overwritten, so the stored text is the
                    // original label and not the expression.
                    if ("Customer and Project Hierarchy" != (string)section.GetMember("SYS_NavigationSectionInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.BaseData.CustomerProjectHierarchy"][Lang] = (string)section.GetMember("SYS_NavigationSectionInvariantFriendlyName");
                    }
                    section.SetMember("SYS_NavigationSectionInvariantFriendlyName", "=:Translate('Navigation.BaseData.CustomerProjectHierarchy')");
                }
            }

            // The default "User Information" does not follow the key segment, so a label "User
            // Related" would be kept.
            section = NavigationModuleUpdateFriendlyNames.GetSection(sections, "UserRelated", "UserManagement");
            if (section != null) {
                friendlyName = (string)section.GetMember("SYS_NavigationSectionInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    if ("User Information" != (string)section.GetMember("SYS_NavigationSectionInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.UserManagement.UserRelated"][Lang] = (string)section.GetMember("SYS_NavigationSectionInvariantFriendlyName");
                    }
                    section.SetMember("SYS_NavigationSectionInvariantFriendlyName", "=:Translate('Navigation.UserManagement.UserRelated')");
                }
            }

            // Worked case: a section still named "Accounting" is not the default "Billing".
            // "Accounting" is stored as the English user text, then the member is redirected.
            section = NavigationModuleUpdateFriendlyNames.GetSection(sections, "Accounting", "BaseData");
            if (section != null) {
                friendlyName = (string)section.GetMember("SYS_NavigationSectionInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    if ("Billing" != (string)section.GetMember("SYS_NavigationSectionInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.BaseData.Accounting"][Lang] = (string)section.GetMember("SYS_NavigationSectionInvariantFriendlyName");
                    }
                    section.SetMember("SYS_NavigationSectionInvariantFriendlyName", "=:Translate('Navigation.BaseData.Accounting')");
                }
            }

            // The default "Journey Data" is matched exactly, and "Journeys" or "Journey" would be
            // kept as custom.
            section = NavigationModuleUpdateFriendlyNames.GetSection(sections, "Journey", "BaseData");
            if (section != null) {
                friendlyName = (string)section.GetMember("SYS_NavigationSectionInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    if ("Journey Data" != (string)section.GetMember("SYS_NavigationSectionInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.BaseData.Journey"][Lang] = (string)section.GetMember("SYS_NavigationSectionInvariantFriendlyName");
                    }
                    section.SetMember("SYS_NavigationSectionInvariantFriendlyName", "=:Translate('Navigation.BaseData.Journey')");
                }
            }

            // Section default "Holidays and Vacations", which is separate from the LegalHoliday
            // command's "Holidays" even though the key prefix is shared.
            section = NavigationModuleUpdateFriendlyNames.GetSection(sections, "Holiday", "UserManagement");
            if (section != null) {
                friendlyName = (string)section.GetMember("SYS_NavigationSectionInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    if ("Holidays and Vacations" != (string)section.GetMember("SYS_NavigationSectionInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.UserManagement.Holiday"][Lang] = (string)section.GetMember("SYS_NavigationSectionInvariantFriendlyName");
                    }
                    section.SetMember("SYS_NavigationSectionInvariantFriendlyName", "=:Translate('Navigation.UserManagement.Holiday')");
                }
            }

            // The default "daldavia online" is all lower case, so a capitalised label differs and
            // is stored.
            section = NavigationModuleUpdateFriendlyNames.GetSection(sections, "Web", "BaseData");
            if (section != null) {
                friendlyName = (string)section.GetMember("SYS_NavigationSectionInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    // A stored user text and the lower-case default cannot both be present for
                    // this key after the run. Either the label equalled the literal and nothing
                    // was written, or it differed and was written.
                    if ("daldavia online" != (string)section.GetMember("SYS_NavigationSectionInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.BaseData.Web"][Lang] = (string)section.GetMember("SYS_NavigationSectionInvariantFriendlyName");
                    }
                    section.SetMember("SYS_NavigationSectionInvariantFriendlyName", "=:Translate('Navigation.BaseData.Web')");
                }
            }

            // The default "Rolemanagement" is one word with a lower-case "m", so "Role Management"
            // would be kept as user text.
            section = NavigationModuleUpdateFriendlyNames.GetSection(sections, "RoleManagement", "UserManagement");
            if (section != null) {
                friendlyName = (string)section.GetMember("SYS_NavigationSectionInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    if ("Rolemanagement" != (string)section.GetMember("SYS_NavigationSectionInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.UserManagement.RoleManagement"][Lang] = (string)section.GetMember("SYS_NavigationSectionInvariantFriendlyName");
                    }
                    section.SetMember("SYS_NavigationSectionInvariantFriendlyName", "=:Translate('Navigation.UserManagement.RoleManagement')");
                }
            }

            // Matches "Overtime" exactly, the same literal as the OvertimePerEffectiveDate
            // command, but this block writes only the three-part key.
            section = NavigationModuleUpdateFriendlyNames.GetSection(sections, "Overtime", "UserManagement");
            if (section != null) {
                friendlyName = (string)section.GetMember("SYS_NavigationSectionInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    if ("Overtime" != (string)section.GetMember("SYS_NavigationSectionInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.UserManagement.Overtime"][Lang] = (string)section.GetMember("SYS_NavigationSectionInvariantFriendlyName");
                    }
                    section.SetMember("SYS_NavigationSectionInvariantFriendlyName", "=:Translate('Navigation.UserManagement.Overtime')");
                }
            }

            // The last section handled. A section label equal to "Settings" only has its member
            // replaced.
            section = NavigationModuleUpdateFriendlyNames.GetSection(sections, "Settings", "BaseData");
            if (section != null) {
                friendlyName = (string)section.GetMember("SYS_NavigationSectionInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    if ("Settings" != (string)section.GetMember("SYS_NavigationSectionInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.BaseData.Settings"][Lang] = (string)section.GetMember("SYS_NavigationSectionInvariantFriendlyName");
                    }
                    section.SetMember("SYS_NavigationSectionInvariantFriendlyName", "=:Translate('Navigation.BaseData.Settings')");
                }
            }

		}

		/// <summary>
		/// Handles the top-level modules, on SYS_UIModuleInvariantFriendlyName. GetModule takes
		/// only the module name, and the keys are Navigation.&lt;module&gt;, the shortest level, so
		/// they never collide with the section or command keys.
		/// </summary>
		public static void UpdateInvariantFriendlyNameOfModules(List<EntityObject> modules, DefaultLocalizer app, DefaultLocalizer user)
		{

			// Shared by all module blocks and reassigned in each one before use.
			EntityObject module = null;
			string friendlyName = null;

			// The module default "Time Sheet" is singular, unlike the plural command default. A
			// module label "Time Sheets" would therefore be stored as user text.
			module = NavigationModuleUpdateFriendlyNames.GetModule(modules, "Timesheet");
            if (module != null) {
                friendlyName = (string)module.GetMember("SYS_UIModuleInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    // String comparison is exact and case-sensitive here too, so only the literal
                    // "Time Sheet" avoids the write below.
                    if ("Time Sheet" != (string)module.GetMember("SYS_UIModuleInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.Timesheet"][Lang] = (string)module.GetMember("SYS_UIModuleInvariantFriendlyName");
                    }
                    module.SetMember("SYS_UIModuleInvariantFriendlyName", "=:Translate('Navigation.Timesheet')");
                }
            }

            // The key keeps the full name passed to GetModule, including its suffix, so it reads
            // Navigation.SignalTrackerModule.
            module = NavigationModuleUpdateFriendlyNames.GetModule(modules, "SignalTrackerModule");
            if (module != null) {
                friendlyName = (string)module.GetMember("SYS_UIModuleInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    if ("Signal Tracker" != (string)module.GetMember("SYS_UIModuleInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.SignalTrackerModule"][Lang] = (string)module.GetMember("SYS_UIModuleInvariantFriendlyName");
                    }
                    module.SetMember("SYS_UIModuleInvariantFriendlyName", "=:Translate('Navigation.SignalTrackerModule')");
                }
            }

            // Worked case: a module named "Administration" is not the default "Customization". It
            // is written under Navigation.Administration for "en", and the member becomes the
            // Translate expression.
            module = NavigationModuleUpdateFriendlyNames.GetModule(modules, "Administration");
            if (module != null) {
                friendlyName = (string)module.GetMember("SYS_UIModuleInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    if ("Customization" != (string)module.GetMember("SYS_UIModuleInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.Administration"][Lang] = (string)module.GetMember("SYS_UIModuleInvariantFriendlyName");
                    }
                    module.SetMember("SYS_UIModuleInvariantFriendlyName", "=:Translate('Navigation.Administration')");
                }
            }

            // The default for this module is "Management", so a label "Base Data" would be kept as
            // user text.
            module = NavigationModuleUpdateFriendlyNames.GetModule(modules, "BaseData");
            if (module != null) {
                friendlyName = (string)module.GetMember("SYS_UIModuleInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    if ("Management" != (string)module.GetMember("SYS_UIModuleInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.BaseData"][Lang] = (string)module.GetMember("SYS_UIModuleInvariantFriendlyName");
                    }
                    module.SetMember("SYS_UIModuleInvariantFriendlyName", "=:Translate('Navigation.BaseData')");
                }
            }

            // The last module handled. Only an exact "Users" skips the user write, and the member
            // is redirected in every case that reaches this point.
            module = NavigationModuleUpdateFriendlyNames.GetModule(modules, "UserManagement");
            if (module != null) {
                friendlyName = (string)module.GetMember("SYS_UIModuleInvariantFriendlyName");
                if (string.IsNullOrEmpty(friendlyName) || !friendlyName.StartsWith("=")) {
                    if ("Users" != (string)module.GetMember("SYS_UIModuleInvariantFriendlyName")) {
                        user.GenericKeys["Navigation.UserManagement"][Lang] = (string)module.GetMember("SYS_UIModuleInvariantFriendlyName");
                    }
                    module.SetMember("SYS_UIModuleInvariantFriendlyName", "=:Translate('Navigation.UserManagement')");
                }
            }

		}

	}
}
