/*
 * Hands one localizer to EntityViews_de and then to EntityViews_en, calling their SetLocalizations
 * in that order.
 */
namespace DaldaVia.Programmability.DataModel.Localization
{
    public static class EntityViews
    {
        public static void SetLocalizations(DaldaVia.Data.Localization.Default.DefaultLocalizer localizer)
        {
            EntityViews_de.SetLocalizations(localizer);
            EntityViews_en.SetLocalizations(localizer);
        }
    }
}
