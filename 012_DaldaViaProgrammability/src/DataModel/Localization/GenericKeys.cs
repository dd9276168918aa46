/*
 * Hands only the localizer's GenericKeys collection to GenericKeys_en and then GenericKeys_de,
 * rather than the whole localizer.
 */
namespace DaldaVia.Programmability.DataModel.Localization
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
