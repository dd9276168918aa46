/*
 * Sets the English friendly names of the same ten actions on the localizer, using the language
 * code in Lang as the key into each FriendlyName.
 */
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Localization;
using DaldaVia.Data.Localization.Default;

namespace DaldaVia.Programmability.DataModel.Localization
{
    public static class Actions_en
    {
        /// <summary>
        /// Every assignment below stores its text under this key, next to the German texts set by
        /// Actions_de.
        /// </summary>
        private static readonly string Lang = "en";

        #region Localization

        public static void SetActionLocalizations(DefaultLocalizer target)
        {
            // Each line overwrites any English name already held for that action, so the last call
            // for a language decides the stored text.
            target.Actions["APP_CreateInvoiceAction"].FriendlyName[Lang] = "Create Invoice";
            target.Actions["APP_DeleteInvoiceAction"].FriendlyName[Lang] = "Delete Invoice";
            target.Actions["APP_PrintTimeReportAction"].FriendlyName[Lang] = "Print Time Reports";
            target.Actions["APP_CreateInvoiceReportAction"].FriendlyName[Lang] = "Download Invoice Document as PDF";
            target.Actions["APP_AssignTimesheetToInvoiceAction"].FriendlyName[Lang] = "Assign to Existing Outgoing Invoice";
            target.Actions["APP_SetInvoiceNumberAction"].FriendlyName[Lang] = "Set Individual";
            target.Actions["APP_SetInvoiceNumberAutomaticAction"].FriendlyName[Lang] = "Set Automatic";
            target.Actions["APP_SetArticleToInvoiceDetailAction"].FriendlyName[Lang] = "Select Article";
            target.Actions["APP_SortInvoiceDetailUpAction"].FriendlyName[Lang] = "Move Up";
            target.Actions["APP_SortInvoiceDetailDownAction"].FriendlyName[Lang] = "Move Down";
        }

        #endregion
    }
}
