/*
 * Fills a DefaultLocalizer by handing the same instance to several registrars in turn, and defines
 * the German and English texts for the invoice actions. The Actions registrar passes the localizer
 * to the German setter first and then to the English one.
 */
using DaldaVia.Data.Localization.Default;

// ReSharper disable once CheckNamespace
namespace DaldaVia.Programmability.DataModel.Localization
{
    public static class Localizations
    {
        public static void SetLocalizations(DefaultLocalizer localizer)
        {
            // Every registrar writes into the same object, so a later call would overwrite any
            // slot an earlier one already set; the order only matters if two of them touch the
            // same key and language.
            Actions.SetLocalizations(localizer);
            Entities.SetLocalizations(localizer);
            EntityViews.SetLocalizations(localizer);
            GenericKeys.SetLocalizations(localizer);
            NamedSetDefinitions.SetLocalizations(localizer);
            NavigationModuleFriendlyNames.SetNavigationModuleFriendlyNames(localizer);
        }
    }

    public static class Actions
    {
        public static void SetLocalizations(DefaultLocalizer localizer)
        {
            Actions_de.SetActionLocalizations(localizer);
            Actions_en.SetActionLocalizations(localizer);
        }
    }

    public static class Actions_en
    {
        private static readonly string Lang = "en";

        public static void SetActionLocalizations(DefaultLocalizer target)
        {
            target.Actions["APP_CreateInvoiceAction"].FriendlyName[Lang]
                = "Create Invoice";
            target.Actions["APP_DeleteInvoiceAction"].FriendlyName[Lang]
                = "Delete Invoice";
        }
    }

    public static class Actions_de
    {
        private static readonly string Lang = "de";

        public static void SetActionLocalizations(DefaultLocalizer target)
        {
            target.Actions["APP_CreateInvoiceAction"].FriendlyName[Lang]
                = "Ausgangsrechnung anlegen";
            target.Actions["APP_DeleteInvoiceAction"].FriendlyName[Lang]
                = "Ausgangsrechnung löschen";
        }
    }
}
