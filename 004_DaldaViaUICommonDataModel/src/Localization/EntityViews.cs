/*
 * Applies the German and then the English list and form labels to the given localizer.
 */
namespace DaldaVia.UI.Common.DataModel.Localization
{
    public class EntityViews
    {
        public static void SetLocalizations(DaldaVia.Data.Localization.Default.DefaultLocalizer localizer)
        {
            EntityViews_de.SetLocalizations(localizer);
            EntityViews_en.SetLocalizations(localizer);
        }
    }
}
