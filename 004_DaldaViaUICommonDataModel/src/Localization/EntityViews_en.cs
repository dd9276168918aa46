/*
 * Mirrors the German view localizer key for key under 'en'. The same five views get the same
 * internal-name labels, and only the read-permission message differs in wording. A view added in
 * one file needs a matching line in the other to have text in both languages.
 */
namespace DaldaVia.UI.Common.DataModel.Localization
{
    public class EntityViews_en
    {
        private static readonly string Lang = "en";

        public static void SetLocalizations(DaldaVia.Data.Localization.Default.DefaultLocalizer target)
        {
            target.EntityViews["APP_EntityViewReportAdminForm"].FriendlyName[Lang] = "EntityViewReportAdminForm";
            target.EntityViews["APP_EntityViewReportForm"].FriendlyName[Lang] = "EntityViewReportForm";
            target.EntityViews["APP_UserDetailRoleBackRefList"].Permissions["APP_ReadPermission"].FriendlyName[Lang] = "APP_ReadPermission";
            target.EntityViews["APP_UserDetailRoleBackRefList"].Permissions["APP_ReadPermission"].ErrorMessage[Lang] = "You are not allowed to view this list.";
            target.EntityViews["APP_SyncDeviceStatusList"].FriendlyName[Lang] = "SyncDeviceStatusList";
            target.EntityViews["APP_DefaultEntityViewProfileForm"].FriendlyName[Lang] = "DefaultEntityViewProfileForm";
        }

    }
}
