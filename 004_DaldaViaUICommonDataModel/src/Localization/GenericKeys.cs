/*
 * Writes English and then German text for free-form UI keys into the localizer's generic key
 * collection.
 */
namespace DaldaVia.UI.Common.DataModel.Localization
{
    public static class GenericKeys
    {
        public static void SetLocalizations(DaldaVia.Data.Localization.Default.DefaultLocalizer localizer)
        {
            GenericKeys_en.SetLocalizations(localizer.GenericKeys);
            GenericKeys_de.SetLocalizations(localizer.GenericKeys);
        }
    }
}
