/*
 * Registers localized action names for every supported language on one localizer by delegating to
 * the German setter and then the English setter.
 */
using System;

using DaldaVia.Data.DataModel;
using DaldaVia.Data.Localization;
using DaldaVia.Data.Localization.Default;

namespace DaldaVia.Programmability.DataModel.Localization
{
    public static class Actions
    {
        #region Localization
        /// <summary>
        /// Set Action Localizations
        /// </summary>
        public static void SetLocalizations(DefaultLocalizer localizer)
        {
            Actions_de.SetActionLocalizations(localizer);
            Actions_en.SetActionLocalizations(localizer);
        }
        #endregion
    }
}
