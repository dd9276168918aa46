/*
 * Fills one localizer with entity strings by running the English setup first and then the German
 * setup on the same object.
 */
using DaldaVia.Data.Localization.Default;

namespace DaldaVia.Programmability.DataModel.Localization
{
    public static class Entities
    {
        public static void SetLocalizations(DefaultLocalizer localizer)
        {
            Entities_en.SetLocalizations(localizer);
            Entities_de.SetLocalizations(localizer);
        }
    }
}
