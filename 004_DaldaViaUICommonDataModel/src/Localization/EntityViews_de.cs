/*
 * Sets German text under the key 'de' for five list and form views on the shared localizer. Four
 * views only get a friendly name equal to their internal name. The user role back-reference list
 * gets a German error message for its read permission, whose label is the permission key.
 */
namespace DaldaVia.UI.Common.DataModel.Localization
{
    public static class EntityViews_de
    {
        private static readonly string Lang = "de";

        public static void SetLocalizations(DaldaVia.Data.Localization.Default.DefaultLocalizer target)
        {
            target.EntityViews["APP_EntityViewReportAdminForm"].FriendlyName[Lang] = "EntityViewReportAdminForm";
            target.EntityViews["APP_EntityViewReportForm"].FriendlyName[Lang] = "EntityViewReportForm";
            target.EntityViews["APP_UserDetailRoleBackRefList"].Permissions["APP_ReadPermission"].FriendlyName[Lang] = "APP_ReadPermission";
            target.EntityViews["APP_UserDetailRoleBackRefList"].Permissions["APP_ReadPermission"].ErrorMessage[Lang] = "Sie haben keine Leseberechtigung für diese Liste.";
            target.EntityViews["APP_SyncDeviceStatusList"].FriendlyName[Lang] = "SyncDeviceStatusList";
            target.EntityViews["APP_DefaultEntityViewProfileForm"].FriendlyName[Lang] = "DefaultEntityViewProfileForm";
        }

    }
}
