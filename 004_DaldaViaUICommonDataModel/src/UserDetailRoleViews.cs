/*
 * Two batches refresh the user role assignment screens. The first re-applies the definitions of
 * the role assignment list and form. The second adds a back-reference list of role assignments and
 * then refreshes the user detail form. Each batch saves its translations through a single
 * localizer object.
 */
using DaldaVia.Data;
using DaldaVia.Data.Install;
using DaldaVia.Data.Localization.Default;
using DaldaVia.UI.Common.DataModel.EntityViews;
using DaldaVia.UI.Common.DataModel.Localization;
using DaldaVia.UI.Common.Version;

namespace DaldaVia.UI.Common.DataModel
{
    [Feature("7652B757-2084-4A0F-8864-32CDD242D3A3", "Update UserDetailRole Views")]
    public class UserDetailRoleViews
    {
        [Batch("6AEC0070-7284-424C-818C-16928B9CA700", BatchMode.UpdateAndInstall)]
        public static void UpdateViewsUserDetailIsHidden(BatchParameters parameters)
        {
            EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_DefaultUserDetailRoleList");
            EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_UserDetailRoleForm");

            DefaultLocalizer app = DefaultLocalizationManager.GetApplicationLocalizations(parameters.DataContext);
            GenericKeys.SetLocalizations(app);
            DefaultLocalizationManager.SaveDirtyApplicationLocalizations(parameters.DataContext, app);
        }

        [Batch("A251511B-7FF8-4FF1-AF04-B2B056C4EF88", BatchMode.UpdateAndInstall)]
        public static void AddUserDetailRoleBackRefList(BatchParameters parameters)
        {
            // The back-reference list is created first and its generic and entity view
            // translations are saved. Only then is the user detail form refreshed, so the refresh
            // runs on a model that already contains the new list.
            EntityViewDefinitions.CreateUserDetailRoleBackRefList(parameters.Model);

            DefaultLocalizer app = DefaultLocalizationManager.GetApplicationLocalizations(parameters.DataContext);
            GenericKeys.SetLocalizations(app);
            Localization.EntityViews.SetLocalizations(app);
            DefaultLocalizationManager.SaveDirtyApplicationLocalizations(parameters.DataContext, app);

            EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_UserDetailForm");
        }

        public static BatchDelegate[] CreateBatches() => new BatchDelegate[] {
            UpdateViewsUserDetailIsHidden,
            AddUserDetailRoleBackRefList
        };

    }
}
