/*
 * Sets the German friendly names of the invoicing and time report actions on the localizer's
 * action entries, keyed by the language code held in Lang.
 */
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Localization;
using DaldaVia.Data.Localization.Default;

namespace DaldaVia.Programmability.DataModel.Localization
{
    public static class Actions_de
    {
        /// <summary>
        /// Language key under which every name in this class is stored in each action's
        /// FriendlyName.
        /// </summary>
        private static readonly string Lang = "de";

        #region Localization

        public static void SetActionLocalizations(DefaultLocalizer target)
        {
            // The ten action keys match those set in Actions_en. An action added or renamed here
            // needs the same change there to keep both languages in step.
            target.Actions["APP_CreateInvoiceAction"].FriendlyName[Lang] = "Ausgangsrechnung anlegen";
            target.Actions["APP_DeleteInvoiceAction"].FriendlyName[Lang] = "Ausgangsrechnung löschen";
            target.Actions["APP_PrintTimeReportAction"].FriendlyName[Lang] = "Stundenzettel drucken";
            target.Actions["APP_CreateInvoiceReportAction"].FriendlyName[Lang] = "Rechnungsdokument als PDF downloaden";
            target.Actions["APP_AssignTimesheetToInvoiceAction"].FriendlyName[Lang] = "Zu vorhandener Ausgangsrechnung zuordnen";
            target.Actions["APP_SetInvoiceNumberAction"].FriendlyName[Lang] = "Eigene festlegen";
            target.Actions["APP_SetInvoiceNumberAutomaticAction"].FriendlyName[Lang] = "Automatisch festlegen";
            target.Actions["APP_SetArticleToInvoiceDetailAction"].FriendlyName[Lang] = "Artikel auswählen";
            target.Actions["APP_SortInvoiceDetailUpAction"].FriendlyName[Lang] = "Nach oben verschieben";
            target.Actions["APP_SortInvoiceDetailDownAction"].FriendlyName[Lang] = "Nach unten verschieben";
        }

        #endregion
    }
}
