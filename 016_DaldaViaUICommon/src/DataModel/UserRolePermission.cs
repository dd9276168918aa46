/*
 * Protects all default roles (Admin and User) instead of the administrator role alone: replaces the
 * permission APP_PreventDeletionOfAdminRole of APP_UserRole by APP_PreventModificationOfDefaultRoles.
 */
namespace DaldaVia.UI.Common.DataModel
{
    using System;
    using DaldaVia.Data.DataModel;
    using DaldaVia.Data.Install;
    using DaldaVia.Data.Localization.Default;
    using DaldaVia.Data.Security;
    using DaldaVia.UI.Common.DataModel.Localization;
    using DaldaVia.UI.Common.Version;

    /// <summary>
    /// The batch can run again on a model that already has the new permission: the removal and the
    /// addition are each guarded by a Contains check.
    /// </summary>
    [Feature("E1F3A5C7-9B2D-4E6F-8A0C-3B5D7F9A1C24", "UserRolePermission")]
    public class UserRolePermission
    {
        [Batch("0D2F4B6A-8C1E-4A3C-B5D7-9F1A3C5E7B69", BatchMode.Install)]
        public static void ProtectDefaultRoles(BatchParameters parameters)
        {
            var userRole = parameters.Model.Entities["APP_UserRole"];
            // The old permission is removed only when it is still present.
            if (userRole.Permissions.Contains("APP_PreventDeletionOfAdminRole"))
            {
                userRole.Permissions.Remove("APP_PreventDeletionOfAdminRole");
            }

            if (!userRole.Permissions.Contains("APP_PreventModificationOfDefaultRoles"))
            {
                // Write access is allowed only while the condition holds, which it does for every
                // role code except Admin and User. For example, a role coded Manager meets the
                // condition, while a role coded Admin does not, and the message names why it
                // cannot be changed.
                userRole.Permissions.Add(new Permission
                {
                    Name = "APP_PreventModificationOfDefaultRoles",
                    ElementGuid = new Guid("6C8E0A2B-4D6F-4B8A-9C1E-5A7C9E1B3D46"),
                    InvariantFriendlyName = "APP_PreventModificationOfDefaultRoles",
                    AccessType = PermissionType.Write,
                    Condition = "Current.Code <> 'Admin' And Current.Code <> 'User'",
                    Message = "The default roles must not be edited or deleted.",
                    Ownership = Ownership.ApplicationSpecific
                });
            }

            // Refreshes the application localizations so the new permission's name and message are
            // taken into them.
            var localizer = DefaultLocalizationManager.GetApplicationLocalizations(parameters.DataContext);
            Entities.SetLocalizations(localizer);
            DefaultLocalizationManager.SaveDirtyApplicationLocalizations(parameters.DataContext, localizer);
        }

        public static BatchDelegate[] CreateBatches()
        {
            // The feature has this one batch.
            return new BatchDelegate[] { ProtectDefaultRoles };
        }
    }
}
