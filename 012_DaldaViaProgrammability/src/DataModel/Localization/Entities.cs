/*
 * Registers entity localizations on one localizer by calling the English entity setter and then
 * the German one, in that order.
 */
using DaldaVia.Data.Localization.Default;

namespace DaldaVia.Programmability.DataModel.Localization
{
    public static class Entities
    {
        #region Localization
        /// <summary>
        /// Set Entity Localizations
        /// </summary>
        public static void SetLocalizations(DefaultLocalizer localizer)
        {
            Entities_en.SetLocalizations(localizer);
            Entities_de.SetLocalizations(localizer);
        }
        #endregion
    }
}
