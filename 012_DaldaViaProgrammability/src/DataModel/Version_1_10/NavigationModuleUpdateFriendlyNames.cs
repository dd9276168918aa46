/*
 * Loads every navigation command together with its section and that section's UI module, and also
 * loads all UI modules. It then passes them to the matching _FromDe or _FromEn methods for the
 * tenant language and saves every loaded module, section and command. The name helpers read name
 * members from entities, following the command, section, module links and returning null when a
 * link is empty. The lookup methods use these helpers to find an entity by its chain of names.
 */
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Data;
using DaldaVia.Data.Localization.Default;

namespace DaldaVia.Programmability.DataModel.Version_1_10
{
    public static class NavigationModuleUpdateFriendlyNames
    {
        public static void UpdateModules(DataContext dataContext, DefaultLocalizer app, DefaultLocalizer user, string tenantLanguage)
        {
            var navCommands = dataContext.Select("From C In SYS_NavigationCommand.Include('SYS_NavigationSection').Include('SYS_NavigationSection.SYS_UIModule') Select C").ToList();

            // Sections come only from the loaded commands, so a section with no command is never
            // updated or saved here. Distinct collapses repeated section references according to
            // EntityObject equality.
            var navSections = navCommands.Select(c => (EntityObject) c.GetMember("SYS_NavigationSection")).Distinct().ToList();

            var modules = dataContext.Select("From M In SYS_UIModule.Include(*) Select M").ToList();

            // For any other value, including null, no update method runs, but the loaded objects
            // are still saved below.
            if (tenantLanguage == "de")
            {
                NavigationModuleUpdateFriendlyNames_FromDe.UpdateInvariantFriendlyNameOfCommands(navCommands, app, user);
                NavigationModuleUpdateFriendlyNames_FromDe.UpdateInvariantFriendlyNameOfSections(navSections, app, user);
                NavigationModuleUpdateFriendlyNames_FromDe.UpdateInvariantFriendlyNameOfModules(modules, app, user);
            }
            else if (tenantLanguage == "en")
            {
                NavigationModuleUpdateFriendlyNames_FromEn.UpdateInvariantFriendlyNameOfCommands(navCommands, app, user);
                NavigationModuleUpdateFriendlyNames_FromEn.UpdateInvariantFriendlyNameOfSections(navSections, app, user);
                NavigationModuleUpdateFriendlyNames_FromEn.UpdateInvariantFriendlyNameOfModules(modules, app, user);
            }

            // Saves run in a fixed order: modules, then sections, then commands.
            foreach (var module in modules)
            {
                dataContext.SaveObject(module);
            }

            foreach (var navSection in navSections)
            {
                dataContext.SaveObject(navSection);
            }

            foreach (var navCommand in navCommands)
            {
                dataContext.SaveObject(navCommand);
            }
        }

        public static string GetCommandNameFromCommand(EntityObject command)
        {
            return (string) command.GetMember("SYS_NavigationCommandName");
        }

        public static string GetSectionNameFromCommand(EntityObject command)
        {
            var section = (EntityObject) command.GetMember("SYS_NavigationSection");

            // A missing section gives null rather than an exception, so a lookup with a null
            // section name matches commands that have no section.
            return section == null ? null : GetSectionNameFromSection(section);
        }

        public static string GetModuleNameFromCommand(EntityObject command)
        {
            var section = (EntityObject) command.GetMember("SYS_NavigationSection");

            return section == null ? null : GetModuleNameFromSection(section);
        }

        public static string GetSectionNameFromSection(EntityObject section)
        {
            return (string) section.GetMember("SYS_NavigationSectionName");
        }

        public static string GetModuleNameFromSection(EntityObject section)
        {
            var module = (EntityObject) section.GetMember("SYS_UIModule");

            return module == null ? null : GetModuleNameFromModule(module);
        }

        public static string GetModuleNameFromModule(EntityObject module)
        {
            return (string) module.GetMember("SYS_UIModuleName");
        }

        /// <summary>
        /// Each filter compares by string equality, and the first match is returned, or null if
        /// nothing matches. For example, a lookup for command "Open", section "Main" and module
        /// null finds a command "Open" whose section "Main" has no module.
        /// </summary>
        public static EntityObject GetCommand(IEnumerable<EntityObject> commands, string commandName, string sectionName, string moduleName)
        {
            return commands.Where(h => GetCommandNameFromCommand(h) == commandName)
                .Where(h => GetSectionNameFromCommand(h) == sectionName)
                .Where(h => GetModuleNameFromCommand(h) == moduleName).FirstOrDefault();
        }

        /// <summary>
        /// Returns the first section whose own name and whose module's name both match, or null if
        /// none does.
        /// </summary>
        public static EntityObject GetSection(IEnumerable<EntityObject> sections, string sectionName, string moduleName)
        {
            return sections.Where(s => GetSectionNameFromSection(s) == sectionName)
                .Where(s => GetModuleNameFromSection(s) == moduleName).FirstOrDefault();
        }

        /// <summary>
        /// A null moduleName matches modules whose name member is null.
        /// </summary>
        public static EntityObject GetModule(IEnumerable<EntityObject> modules, string moduleName)
        {
            return modules.Where(m => GetModuleNameFromModule(m) == moduleName).FirstOrDefault();
        }
    }
}
