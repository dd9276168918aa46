/*
 * Moves hand-edited navigation display names into a user localization store and replaces each one
 * with a translation expression, for the "de" language. Three public static methods each work
 * through a fixed list of navigation commands, sections or modules. Each method finds every entity
 * with a lookup helper on NavigationModuleUpdateFriendlyNames and tests the entity's invariant
 * friendly-name member. A value that is null, empty or not starting with "=" is converted. If it
 * differs from a hard-coded expected name, it is first copied into user.GenericKeys under a dotted
 * Navigation key and the Lang slot. The member is then overwritten with "=:Translate('<key>')", so
 * a value already starting with "=" is left alone on a later call.
 */
using System;
using System.Collections.Generic;

using Microsoft.CSharp;

using DaldaVia.Common;
using DaldaVia.Programmability;
using DaldaVia.Data;
using DaldaVia.Data.Localization.Default;

namespace DaldaVia.Programmability.DataModel.Version_1_10
{
    /// <summary>
    /// Static holder of the three conversion methods. It keeps no state between calls apart from
    /// the Lang field, and everything it changes lives in the passed entity lists and in the user
    /// localizer.
    /// </summary>
    public static class NavigationModuleUpdateFriendlyNames_FromDe
    {
        #region Data Model Method

        /// <summary>
        /// Second-level index for every write into user.GenericKeys. Each recorded name goes into
        /// the "de" slot of its key, and changing this value moves the recorded names of all three
        /// methods at once.
        /// </summary>
        private static readonly string Lang = "de";

        /// <summary>
        /// Converts the invariant friendly name of a fixed set of navigation commands. Each block
        /// calls GetCommand with three names and writes under the key
        /// Navigation.&lt;third&gt;.&lt;second&gt;.&lt;first&gt;. For example, "Customer",
        /// "CustomerProjectHierarchy", "BaseData" gives
        /// Navigation.BaseData.CustomerProjectHierarchy.Customer. The same key string appears in
        /// both the GenericKeys write and the Translate expression of a block, so the two stay
        /// paired. The entities in commands are changed in place through SetMember.
        /// </summary>
        public static void UpdateInvariantFriendlyNameOfCommands(List<EntityObject> commands, DefaultLocalizer app, DefaultLocalizer user)
        {
            // Reused by every block below. Each block assigns command afresh before testing it, so
            // a null from one lookup never carries into the next block.
            EntityObject command = null;
            // Holds the member value only for the empty test and the "=" test. The comparison with
            // the expected name and the copy read the member again through GetMember.
            string newFriendlyName = null;

            // A null result from the lookup makes the whole block do nothing: no user entry is
            // written and no member is rewritten.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "Customer", "CustomerProjectHierarchy", "BaseData");
            if (command != null)
            {
                // The as cast turns a member value that is not a string into null, which the
                // following test treats the same as an empty name.
                newFriendlyName = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                // This gate makes the conversion run once per entity. A value starting with "="
                // counts as an expression, such as the Translate call written below, and is
                // skipped. Null and empty values pass the gate. For example, "=:Translate('x')" is
                // skipped, while "Kunden" and "Meine Kunden" both go on.
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    // String != in C# compares by value, ordinal and case-sensitive, so only the
                    // exact literal skips the copy. "kunden", or "Kunden" with a trailing space,
                    // is recorded as a user entry. A null or empty name also differs from the
                    // literal and is copied as it stands.
                    if ("Kunden" != command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string)
                    {
                        // Stores the differing name under this command's key and the Lang slot, so
                        // the text is kept in the user localizer instead of being lost. This must
                        // run before SetMember, because it reads the very member that SetMember
                        // overwrites. Traced: "Meine Kunden" becomes the "de" value of
                        // Navigation.BaseData.CustomerProjectHierarchy.Customer.
                        user.GenericKeys["Navigation.BaseData.CustomerProjectHierarchy.Customer"][Lang] = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                    }
                    // Replaces the name with an expression that names the same key used just
                    // above. It runs whether or not a copy was made. Afterwards the member starts
                    // with "=", so a later call skips this command at the gate.
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.BaseData.CustomerProjectHierarchy.Customer')");
                }
            }
            // Same steps for Project. The key is
            // Navigation.BaseData.CustomerProjectHierarchy.Project, and only the exact value
            // "Projekte" leaves the user localizer unchanged.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "Project", "CustomerProjectHierarchy", "BaseData");
            if (command != null)
            {
                newFriendlyName = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    if ("Projekte" != command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.BaseData.CustomerProjectHierarchy.Project"][Lang] = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.BaseData.CustomerProjectHierarchy.Project')");
                }
            }
            // Task sits in the same section as Customer and Project. Only the last key segment
            // differs, so each of these writes its own user entry.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "Task", "CustomerProjectHierarchy", "BaseData");
            if (command != null)
            {
                newFriendlyName = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    // The expected name contains a non-ASCII letter. Ordinal comparison sees a
                    // decomposed form (a plain letter plus a combining mark) as different from the
                    // precomposed one, so such a value would be recorded as an override.
                    if ("Tätigkeiten" != command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.BaseData.CustomerProjectHierarchy.Task"][Lang] = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.BaseData.CustomerProjectHierarchy.Task')");
                }
            }
            // "Timesheet" also names a module in UpdateInvariantFriendlyNameOfModules, but the
            // keys differ. Here the key is Navigation.BaseData.CustomerProjectHierarchy.Timesheet
            // and there it is Navigation.Timesheet, so neither write replaces the other.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "Timesheet", "CustomerProjectHierarchy", "BaseData");
            if (command != null)
            {
                newFriendlyName = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    if ("Zeitbuchungen" != command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.BaseData.CustomerProjectHierarchy.Timesheet"][Lang] = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.BaseData.CustomerProjectHierarchy.Timesheet')");
                }
            }
            // First command under UserManagement. The third lookup argument becomes the second key
            // segment, which gives Navigation.UserManagement.UserRelated.Department.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "Department", "UserRelated", "UserManagement");
            if (command != null)
            {
                newFriendlyName = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    if ("Abteilungen" != command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.UserManagement.UserRelated.Department"][Lang] = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.UserManagement.UserRelated.Department')");
                }
            }
            // Key Navigation.UserManagement.UserRelated.UserDetails. If the lookup returns null,
            // control goes straight on to the next lookup.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "UserDetails", "UserRelated", "UserManagement");
            if (command != null)
            {
                newFriendlyName = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    if ("Benutzerdetails" != command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.UserManagement.UserRelated.UserDetails"][Lang] = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.UserManagement.UserRelated.UserDetails')");
                }
            }
            // Key Navigation.UserManagement.UserRelated.UserDetailStatusList. The expected name is
            // a single word with no spaces, so any added spacing counts as a change.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "UserDetailStatusList", "UserRelated", "UserManagement");
            if (command != null)
            {
                newFriendlyName = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    if ("Benutzerstatusliste" != command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.UserManagement.UserRelated.UserDetailStatusList"][Lang] = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.UserManagement.UserRelated.UserDetailStatusList')");
                }
            }
            // First command of the Accounting section. Key Navigation.BaseData.Accounting.Invoice,
            // which shares its first two segments with the CustomerProjectHierarchy keys above.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "Invoice", "Accounting", "BaseData");
            if (command != null)
            {
                newFriendlyName = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    if ("Ausgangsrechnungen" != command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.BaseData.Accounting.Invoice"][Lang] = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.BaseData.Accounting.Invoice')");
                }
            }
            // The expected name contains spaces, and the comparison does not trim or normalise
            // them. A name with doubled or missing spaces is therefore copied into the user entry.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "UnbilledTimesheets", "Accounting", "BaseData");
            if (command != null)
            {
                newFriendlyName = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    // For a value equal to this literal, only the SetMember below runs, and the
                    // GenericKeys entry for this key is not assigned by this method.
                    if ("Nicht verrechnete Zeitbuchungen" != command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.BaseData.Accounting.UnbilledTimesheets"][Lang] = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.BaseData.Accounting.UnbilledTimesheets')");
                }
            }
            // The command name and the expected name need not look alike. Only the key built from
            // the lookup arguments links the user entry to this command:
            // Navigation.BaseData.Accounting.BudgetaryControlOfProjects.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "BudgetaryControlOfProjects", "Accounting", "BaseData");
            if (command != null)
            {
                newFriendlyName = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    if ("Budgetkontrolle" != command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.BaseData.Accounting.BudgetaryControlOfProjects"][Lang] = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.BaseData.Accounting.BudgetaryControlOfProjects')");
                }
            }
            // Holiday section of UserManagement. Key
            // Navigation.UserManagement.Holiday.LegalHolidayCalendar, distinct from the
            // LegalHoliday key written further down.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "LegalHolidayCalendar", "Holiday", "UserManagement");
            if (command != null)
            {
                newFriendlyName = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    if ("Feiertagskalender" != command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.UserManagement.Holiday.LegalHolidayCalendar"][Lang] = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.UserManagement.Holiday.LegalHolidayCalendar')");
                }
            }
            // Overtime section of UserManagement. Key
            // Navigation.UserManagement.Overtime.WorkingTimeWeight. The blocks are not grouped by
            // section; each one builds its key from its own arguments.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "WorkingTimeWeight", "Overtime", "UserManagement");
            if (command != null)
            {
                newFriendlyName = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    if ("Arbeitszeitgewichtung" != command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.UserManagement.Overtime.WorkingTimeWeight"][Lang] = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.UserManagement.Overtime.WorkingTimeWeight')");
                }
            }
            // Key Navigation.UserManagement.Holiday.SickLeave, another entry of the Holiday
            // section besides LegalHolidayCalendar.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "SickLeave", "Holiday", "UserManagement");
            if (command != null)
            {
                newFriendlyName = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    if ("Krankenurlaube" != command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.UserManagement.Holiday.SickLeave"][Lang] = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.UserManagement.Holiday.SickLeave')");
                }
            }
            // Journey section of BaseData. Key Navigation.BaseData.Journey.Country; like the Task
            // name, the expected name contains a non-ASCII letter and is compared ordinally.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "Country", "Journey", "BaseData");
            if (command != null)
            {
                newFriendlyName = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    if ("Länder" != command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.BaseData.Journey.Country"][Lang] = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.BaseData.Journey.Country')");
                }
            }
            // Key Navigation.BaseData.Journey.MeansOfTransport, the second command in the Journey
            // section.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "MeansOfTransport", "Journey", "BaseData");
            if (command != null)
            {
                newFriendlyName = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    if ("Verkehrsmittel" != command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.BaseData.Journey.MeansOfTransport"][Lang] = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.BaseData.Journey.MeansOfTransport')");
                }
            }
            // Key Navigation.UserManagement.Holiday.LegalHoliday. Its expected name "Feiertage"
            // also begins the Holiday section's expected name, but the two are compared against
            // different members and stored under different keys.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "LegalHoliday", "Holiday", "UserManagement");
            if (command != null)
            {
                newFriendlyName = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    if ("Feiertage" != command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.UserManagement.Holiday.LegalHoliday"][Lang] = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.UserManagement.Holiday.LegalHoliday')");
                }
            }
            // Key Navigation.UserManagement.Holiday.Vacation. A stored name here does not affect
            // VacationEntitlement or VacationPerEffectiveDate, which use their own keys.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "Vacation", "Holiday", "UserManagement");
            if (command != null)
            {
                newFriendlyName = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    if ("Urlaube" != command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.UserManagement.Holiday.Vacation"][Lang] = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.UserManagement.Holiday.Vacation')");
                }
            }
            // Web section of BaseData. The expected name starts with a lowercase letter, and
            // because the comparison is case-sensitive, a capitalised form counts as a user change
            // and is recorded.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "DaldaViaHelp", "Web", "BaseData");
            if (command != null)
            {
                newFriendlyName = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    if ("daldavia Hilfe" != command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.BaseData.Web.DaldaViaHelp"][Lang] = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.BaseData.Web.DaldaViaHelp')");
                }
            }
            // Key Navigation.BaseData.Web.DaldaViaHomepage. It is compared case-sensitively in the
            // same way as the help entry above.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "DaldaViaHomepage", "Web", "BaseData");
            if (command != null)
            {
                newFriendlyName = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    if ("daldavia Homepage" != command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.BaseData.Web.DaldaViaHomepage"][Lang] = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.BaseData.Web.DaldaViaHomepage')");
                }
            }
            // RoleManagement section of UserManagement. Key
            // Navigation.UserManagement.RoleManagement.AddRoles, even though its expected name is
            // the bare "Rollen".
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "AddRoles", "RoleManagement", "UserManagement");
            if (command != null)
            {
                newFriendlyName = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    if ("Rollen" != command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.UserManagement.RoleManagement.AddRoles"][Lang] = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.UserManagement.RoleManagement.AddRoles')");
                }
            }
            // Key Navigation.UserManagement.RoleManagement.AssignRoles. "Rollen" alone differs
            // from this expected name, so a name equal to the AddRoles default would be recorded
            // here.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "AssignRoles", "RoleManagement", "UserManagement");
            if (command != null)
            {
                newFriendlyName = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    if ("Rollen zuordnen" != command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.UserManagement.RoleManagement.AssignRoles"][Lang] = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.UserManagement.RoleManagement.AssignRoles')");
                }
            }
            // Key Navigation.UserManagement.Holiday.VacationEntitlement. The Holiday section is
            // touched again after the Journey, Web and RoleManagement blocks.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "VacationEntitlement", "Holiday", "UserManagement");
            if (command != null)
            {
                newFriendlyName = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    if ("Urlaubsanspruch" != command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.UserManagement.Holiday.VacationEntitlement"][Lang] = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.UserManagement.Holiday.VacationEntitlement')");
                }
            }
            // Key Navigation.UserManagement.Holiday.VacationPerEffectiveDate. Its expected name
            // shares no text with the command name, so only the key ties them together.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "VacationPerEffectiveDate", "Holiday", "UserManagement");
            if (command != null)
            {
                newFriendlyName = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    if ("Resturlaub" != command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.UserManagement.Holiday.VacationPerEffectiveDate"][Lang] = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.UserManagement.Holiday.VacationPerEffectiveDate')");
                }
            }
            // Key Navigation.UserManagement.Overtime.TargetActualHoursComparison. The expected
            // name contains hyphens, which must match exactly for the copy to be skipped.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "TargetActualHoursComparison", "Overtime", "UserManagement");
            if (command != null)
            {
                newFriendlyName = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    if ("Soll-Ist-Vergleich" != command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.UserManagement.Overtime.TargetActualHoursComparison"][Lang] = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.UserManagement.Overtime.TargetActualHoursComparison')");
                }
            }
            // Key Navigation.UserManagement.Overtime.OvertimeCorrection. The expected name starts
            // with a non-ASCII capital letter, which the ordinal comparison matches only in the
            // same Unicode form.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "OvertimeCorrection", "Overtime", "UserManagement");
            if (command != null)
            {
                newFriendlyName = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    if ("Überstundenkorrektur" != command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.UserManagement.Overtime.OvertimeCorrection"][Lang] = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.UserManagement.Overtime.OvertimeCorrection')");
                }
            }
            // This expected name equals the Overtime section's expected name in the sections
            // method. The keys Navigation.UserManagement.Overtime.OvertimePerEffectiveDate and
            // Navigation.UserManagement.Overtime keep the two user entries apart.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "OvertimePerEffectiveDate", "Overtime", "UserManagement");
            if (command != null)
            {
                newFriendlyName = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    if ("Überstunden" != command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.UserManagement.Overtime.OvertimePerEffectiveDate"][Lang] = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.UserManagement.Overtime.OvertimePerEffectiveDate')");
                }
            }
            // Settings section of BaseData. Key Navigation.BaseData.Settings.GlobalSettings.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "GlobalSettings", "Settings", "BaseData");
            if (command != null)
            {
                newFriendlyName = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    if ("Globale Einstellungen" != command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.BaseData.Settings.GlobalSettings"][Lang] = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.BaseData.Settings.GlobalSettings')");
                }
            }
            // Key Navigation.BaseData.Settings.TimesheetTemplate, separate from the Timesheet
            // command key and the Timesheet module key.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "TimesheetTemplate", "Settings", "BaseData");
            if (command != null)
            {
                newFriendlyName = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    if ("Musterbuchungen" != command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.BaseData.Settings.TimesheetTemplate"][Lang] = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.BaseData.Settings.TimesheetTemplate')");
                }
            }
            // Last command block. Key Navigation.BaseData.Settings.TemplateQuery; after it the
            // method returns with no further step.
            command = NavigationModuleUpdateFriendlyNames.GetCommand(commands, "TemplateQuery", "Settings", "BaseData");
            if (command != null)
            {
                newFriendlyName = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    if ("Musterabfragen" != command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.BaseData.Settings.TemplateQuery"][Lang] = command.GetMember("SYS_NavigationCommandInvariantFriendlyName") as string;
                    }
                    command.SetMember("SYS_NavigationCommandInvariantFriendlyName", "=:Translate('Navigation.BaseData.Settings.TemplateQuery')");
                }
            }
        }

        /// <summary>
        /// Same conversion for navigation sections, using the member
        /// SYS_NavigationSectionInvariantFriendlyName. GetSection takes two names and the key is
        /// Navigation.&lt;second&gt;.&lt;first&gt;; for example, "Accounting", "BaseData" gives
        /// Navigation.BaseData.Accounting. These keys are one level shorter than the command keys,
        /// so a section entry and a command entry never share a key.
        /// </summary>
        public static void UpdateInvariantFriendlyNameOfSections(List<EntityObject> sections, DefaultLocalizer app, DefaultLocalizer user)
        {
            // Reassigned by every block before it is tested, like command in the method above.
            EntityObject section = null;
            string newFriendlyName = null;

            // Key Navigation.BaseData.CustomerProjectHierarchy, the prefix of the Customer,
            // Project, Task and Timesheet command keys.
            section = NavigationModuleUpdateFriendlyNames.GetSection(sections, "CustomerProjectHierarchy", "BaseData");
            if (section != null)
            {
                // Reads the section-specific member. The gate, the comparison, the copy and the
                // rewrite in this block all use this same member name.
                newFriendlyName = section.GetMember("SYS_NavigationSectionInvariantFriendlyName") as string;
                // Same gate as for commands: a value already starting with "=" is left as it is,
                // so the section is converted at most once.
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    // The expected name contains spaces and a hyphen, and the ordinal comparison
                    // must match every character for the copy to be skipped.
                    if ("Kunden- und Projekthierarchie" != section.GetMember("SYS_NavigationSectionInvariantFriendlyName") as string)
                    {
                        // Written before the SetMember below, because that call replaces the value
                        // being copied.
                        user.GenericKeys["Navigation.BaseData.CustomerProjectHierarchy"][Lang] = section.GetMember("SYS_NavigationSectionInvariantFriendlyName") as string;
                    }
                    section.SetMember("SYS_NavigationSectionInvariantFriendlyName", "=:Translate('Navigation.BaseData.CustomerProjectHierarchy')");
                }
            }
            // Key Navigation.UserManagement.UserRelated, the parent of the Department, UserDetails
            // and UserDetailStatusList keys.
            section = NavigationModuleUpdateFriendlyNames.GetSection(sections, "UserRelated", "UserManagement");
            if (section != null)
            {
                newFriendlyName = section.GetMember("SYS_NavigationSectionInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    if ("Daten über Benutzer" != section.GetMember("SYS_NavigationSectionInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.UserManagement.UserRelated"][Lang] = section.GetMember("SYS_NavigationSectionInvariantFriendlyName") as string;
                    }
                    section.SetMember("SYS_NavigationSectionInvariantFriendlyName", "=:Translate('Navigation.UserManagement.UserRelated')");
                }
            }
            // Key Navigation.BaseData.Accounting. A null lookup skips the block, as in the command
            // method.
            section = NavigationModuleUpdateFriendlyNames.GetSection(sections, "Accounting", "BaseData");
            if (section != null)
            {
                newFriendlyName = section.GetMember("SYS_NavigationSectionInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    if ("Verrechnung" != section.GetMember("SYS_NavigationSectionInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.BaseData.Accounting"][Lang] = section.GetMember("SYS_NavigationSectionInvariantFriendlyName") as string;
                    }
                    section.SetMember("SYS_NavigationSectionInvariantFriendlyName", "=:Translate('Navigation.BaseData.Accounting')");
                }
            }
            // Key Navigation.BaseData.Journey, the parent of the Country and MeansOfTransport
            // command keys.
            section = NavigationModuleUpdateFriendlyNames.GetSection(sections, "Journey", "BaseData");
            if (section != null)
            {
                newFriendlyName = section.GetMember("SYS_NavigationSectionInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    if ("Reisedaten" != section.GetMember("SYS_NavigationSectionInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.BaseData.Journey"][Lang] = section.GetMember("SYS_NavigationSectionInvariantFriendlyName") as string;
                    }
                    section.SetMember("SYS_NavigationSectionInvariantFriendlyName", "=:Translate('Navigation.BaseData.Journey')");
                }
            }
            // Key Navigation.UserManagement.Holiday, which covers the most command keys of any
            // section in this data.
            section = NavigationModuleUpdateFriendlyNames.GetSection(sections, "Holiday", "UserManagement");
            if (section != null)
            {
                newFriendlyName = section.GetMember("SYS_NavigationSectionInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    if ("Feiertage und Urlaube" != section.GetMember("SYS_NavigationSectionInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.UserManagement.Holiday"][Lang] = section.GetMember("SYS_NavigationSectionInvariantFriendlyName") as string;
                    }
                    section.SetMember("SYS_NavigationSectionInvariantFriendlyName", "=:Translate('Navigation.UserManagement.Holiday')");
                }
            }
            // Key Navigation.BaseData.Web. Its expected name starts with a lowercase letter,
            // compared case-sensitively.
            section = NavigationModuleUpdateFriendlyNames.GetSection(sections, "Web", "BaseData");
            if (section != null)
            {
                newFriendlyName = section.GetMember("SYS_NavigationSectionInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    if ("daldavia im Web" != section.GetMember("SYS_NavigationSectionInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.BaseData.Web"][Lang] = section.GetMember("SYS_NavigationSectionInvariantFriendlyName") as string;
                    }
                    section.SetMember("SYS_NavigationSectionInvariantFriendlyName", "=:Translate('Navigation.BaseData.Web')");
                }
            }
            // Key Navigation.UserManagement.RoleManagement, the parent of the AddRoles and
            // AssignRoles keys.
            section = NavigationModuleUpdateFriendlyNames.GetSection(sections, "RoleManagement", "UserManagement");
            if (section != null)
            {
                newFriendlyName = section.GetMember("SYS_NavigationSectionInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    if ("Rollenverwaltung" != section.GetMember("SYS_NavigationSectionInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.UserManagement.RoleManagement"][Lang] = section.GetMember("SYS_NavigationSectionInvariantFriendlyName") as string;
                    }
                    section.SetMember("SYS_NavigationSectionInvariantFriendlyName", "=:Translate('Navigation.UserManagement.RoleManagement')");
                }
            }
            // Key Navigation.UserManagement.Overtime. Its expected name matches that of the
            // OvertimePerEffectiveDate command, but the entries are stored separately.
            section = NavigationModuleUpdateFriendlyNames.GetSection(sections, "Overtime", "UserManagement");
            if (section != null)
            {
                newFriendlyName = section.GetMember("SYS_NavigationSectionInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    if ("Überstunden" != section.GetMember("SYS_NavigationSectionInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.UserManagement.Overtime"][Lang] = section.GetMember("SYS_NavigationSectionInvariantFriendlyName") as string;
                    }
                    section.SetMember("SYS_NavigationSectionInvariantFriendlyName", "=:Translate('Navigation.UserManagement.Overtime')");
                }
            }
            // Last section block. Key Navigation.BaseData.Settings, the parent of the
            // GlobalSettings, TimesheetTemplate and TemplateQuery keys.
            section = NavigationModuleUpdateFriendlyNames.GetSection(sections, "Settings", "BaseData");
            if (section != null)
            {
                newFriendlyName = section.GetMember("SYS_NavigationSectionInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    if ("Einstellungen" != section.GetMember("SYS_NavigationSectionInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.BaseData.Settings"][Lang] = section.GetMember("SYS_NavigationSectionInvariantFriendlyName") as string;
                    }
                    section.SetMember("SYS_NavigationSectionInvariantFriendlyName", "=:Translate('Navigation.BaseData.Settings')");
                }
            }
        }


        /// <summary>
        /// Same conversion for top-level modules, using the member
        /// SYS_UIModuleInvariantFriendlyName. GetModule takes one name and the key is
        /// Navigation.&lt;name&gt;; for example, "BaseData" gives Navigation.BaseData, the first
        /// two segments of the section and command keys under that module.
        /// </summary>
        public static void UpdateInvariantFriendlyNameOfModules(List<EntityObject> modules, DefaultLocalizer app, DefaultLocalizer user)
        {
            // Reassigned by every block, so a module missing from modules affects only its own
            // block.
            EntityObject module = null;
            string newFriendlyName = null;

            // Key Navigation.Timesheet, one level above the section keys, distinct from the
            // Timesheet command key.
            module = NavigationModuleUpdateFriendlyNames.GetModule(modules, "Timesheet");
            if (module != null)
            {
                // Reads the module member, which has a different name from the navigation command
                // and section members.
                newFriendlyName = module.GetMember("SYS_UIModuleInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    if ("Zeiterfassung" != module.GetMember("SYS_UIModuleInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.Timesheet"][Lang] = module.GetMember("SYS_UIModuleInvariantFriendlyName") as string;
                    }
                    module.SetMember("SYS_UIModuleInvariantFriendlyName", "=:Translate('Navigation.Timesheet')");
                }
            }
            // The key keeps the lookup argument verbatim, including its suffix:
            // Navigation.SignalTrackerModule.
            module = NavigationModuleUpdateFriendlyNames.GetModule(modules, "SignalTrackerModule");
            if (module != null)
            {
                newFriendlyName = module.GetMember("SYS_UIModuleInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    // The expected name has a space between its two words, so the joined form of
                    // the name is recorded as a change.
                    if ("Signal Tracker" != module.GetMember("SYS_UIModuleInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.SignalTrackerModule"][Lang] = module.GetMember("SYS_UIModuleInvariantFriendlyName") as string;
                    }
                    module.SetMember("SYS_UIModuleInvariantFriendlyName", "=:Translate('Navigation.SignalTrackerModule')");
                }
            }
            // Key Navigation.Administration. No section or command block in this class writes
            // below this key.
            module = NavigationModuleUpdateFriendlyNames.GetModule(modules, "Administration");
            if (module != null)
            {
                newFriendlyName = module.GetMember("SYS_UIModuleInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    if ("Anpassungen" != module.GetMember("SYS_UIModuleInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.Administration"][Lang] = module.GetMember("SYS_UIModuleInvariantFriendlyName") as string;
                    }
                    module.SetMember("SYS_UIModuleInvariantFriendlyName", "=:Translate('Navigation.Administration')");
                }
            }
            // Key Navigation.BaseData, the shared prefix of the Settings, Web, Journey, Accounting
            // and CustomerProjectHierarchy keys.
            module = NavigationModuleUpdateFriendlyNames.GetModule(modules, "BaseData");
            if (module != null)
            {
                newFriendlyName = module.GetMember("SYS_UIModuleInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    if ("Verwaltung" != module.GetMember("SYS_UIModuleInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.BaseData"][Lang] = module.GetMember("SYS_UIModuleInvariantFriendlyName") as string;
                    }
                    module.SetMember("SYS_UIModuleInvariantFriendlyName", "=:Translate('Navigation.BaseData')");
                }
            }
            // Last module block. Key Navigation.UserManagement, the shared prefix of the
            // UserRelated, Holiday, Overtime and RoleManagement keys.
            module = NavigationModuleUpdateFriendlyNames.GetModule(modules, "UserManagement");
            if (module != null)
            {
                newFriendlyName = module.GetMember("SYS_UIModuleInvariantFriendlyName") as string;
                if (string.IsNullOrEmpty(newFriendlyName) || !newFriendlyName.StartsWith("="))
                {
                    if ("Mitarbeiter" != module.GetMember("SYS_UIModuleInvariantFriendlyName") as string)
                    {
                        user.GenericKeys["Navigation.UserManagement"][Lang] = module.GetMember("SYS_UIModuleInvariantFriendlyName") as string;
                    }
                    // After this call the module member starts with "=", so a repeated call to
                    // this method leaves it unchanged.
                    module.SetMember("SYS_UIModuleInvariantFriendlyName", "=:Translate('Navigation.UserManagement')");
                }
            }
        }

        #endregion
    }
}
