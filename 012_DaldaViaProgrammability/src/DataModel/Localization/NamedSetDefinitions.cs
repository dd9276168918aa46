/*
 * Sets the English and German display names of the APP_CurrentUserRoles named set on a
 * DefaultLocalizer; the two classes write separate language slots of the same entry, so they can
 * be called in either order.
 */
using DaldaVia.Data.Localization.Default;

//Generated - do not change manually!
// ReSharper disable once CheckNamespace
namespace DaldaVia.Programmability.DataModel.Localization
{
    public static class NamedSetDefinitions_en
    {
        private static readonly string Lang = "en";

        public static void SetLocalizations(DefaultLocalizer target)
        {
            target.NamedSetDefinitions["APP_CurrentUserRoles"].FriendlyName[Lang] =
                "My User Roles";
        }
    }

    public static class NamedSetDefinitions_de
    {
        private static readonly string Lang = "de";

        public static void SetLocalizations(DefaultLocalizer target)
        {
            target.NamedSetDefinitions["APP_CurrentUserRoles"].FriendlyName[Lang] =
                "Meine Rollen";
        }
    }
}
