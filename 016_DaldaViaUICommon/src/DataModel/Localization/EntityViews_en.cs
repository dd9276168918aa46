/*
 * Sets friendly names and one permission's error message for a few entity views, in German and
 * English. EntityViews.SetLocalizations runs the German setter and then the English one on the
 * same DefaultLocalizer. Each writes only under its own Lang key, so the two fill separate
 * entries. Both language classes set the same five entries. Only the read-permission error message
 * differs between them; the other entries repeat the raw identifiers.
 */
using DaldaVia.Data.Localization;
using DaldaVia.Data.Localization.Default;

namespace DaldaVia.UI.Common.DataModel.Localization {
  using System.Diagnostics.CodeAnalysis;


  [ExcludeFromCodeCoverage]
  public class EntityViews {
    public static void SetLocalizations(DefaultLocalizer localizer) {
      EntityViews_de.SetLocalizations(localizer);
      EntityViews_en.SetLocalizations(localizer);
    }
  }

  [ExcludeFromCodeCoverage]
  public class EntityViews_en {
    private static readonly string Lang = "en";

    public static void SetLocalizations(DefaultLocalizer target) {
      target.EntityViews["APP_EntityViewReportAdminForm"].FriendlyName[Lang] = "EntityViewReportAdminForm";
      target.EntityViews["APP_EntityViewReportForm"].FriendlyName[Lang] = "EntityViewReportForm";
      // This permission is reached through the entity view's own Permissions, not through an
      // entity localizer.
      target.EntityViews["APP_UserDetailRoleBackRefList"].Permissions["APP_ReadPermission"].FriendlyName[Lang] = "APP_ReadPermission";
      target.EntityViews["APP_UserDetailRoleBackRefList"].Permissions["APP_ReadPermission"].ErrorMessage[Lang] = "You are not allowed to view this list.";
      target.EntityViews["APP_SyncDeviceStatusList"].FriendlyName[Lang] = "SyncDeviceStatusList";
    }
  }

  [ExcludeFromCodeCoverage]
  public static class EntityViews_de {
    private static readonly string Lang = "de";

    public static void SetLocalizations(DefaultLocalizer target) {
      target.EntityViews["APP_EntityViewReportAdminForm"].FriendlyName[Lang] = "EntityViewReportAdminForm";
      target.EntityViews["APP_EntityViewReportForm"].FriendlyName[Lang] = "EntityViewReportForm";
      target.EntityViews["APP_UserDetailRoleBackRefList"].Permissions["APP_ReadPermission"].FriendlyName[Lang] = "APP_ReadPermission";
      target.EntityViews["APP_UserDetailRoleBackRefList"].Permissions["APP_ReadPermission"].ErrorMessage[Lang] = "Sie haben keine Leseberechtigung für diese Liste.";
      target.EntityViews["APP_SyncDeviceStatusList"].FriendlyName[Lang] = "SyncDeviceStatusList";
    }
  }
}
