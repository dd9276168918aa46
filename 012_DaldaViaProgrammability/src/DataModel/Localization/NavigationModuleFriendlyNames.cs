/*
 * Loads navigation display names into one localizer. It runs the German class's command, section
 * and module setups, then the English class's same three, all against the localizer passed in.
 * Each language class writes under its own language code, so the German and English calls fill
 * separate language slots.
 */
namespace DaldaVia.Programmability.DataModel.Localization {
    using DaldaVia.Data.Localization.Default;

    public static class NavigationModuleFriendlyNames {

        public static void SetNavigationModuleFriendlyNames(DefaultLocalizer app) {

            NavigationModuleFriendlyNames_de.CreateDefaultInvariantFriendlyNamesForCommands(app);
            NavigationModuleFriendlyNames_de.CreateDefaultInvariantFriendlyNamesForSections(app);
            NavigationModuleFriendlyNames_de.CreateDefaultInvariantFriendlyNamesForModules(app);

            NavigationModuleFriendlyNames_en.CreateDefaultInvariantFriendlyNamesForCommands(app);
            NavigationModuleFriendlyNames_en.CreateDefaultInvariantFriendlyNamesForSections(app);
            NavigationModuleFriendlyNames_en.CreateDefaultInvariantFriendlyNamesForModules(app);
        }

    }
}
