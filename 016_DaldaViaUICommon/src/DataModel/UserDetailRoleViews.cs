/*
 * Two install batches for user detail role views. The first re-applies the default list and form
 * definitions and refreshes the generic key texts. The second creates the back-reference list,
 * fills and saves the generic key and entity view texts, and then updates the user detail form.
 * CreateBatches returns the two batches in that order.
 */
using DaldaVia.Data.DataModel;
using DaldaVia.UI.Common.DataModel.EntityViews;
using DaldaVia.UI.Common.Version;
using DaldaVia.UI.Common.DataModel.Localization;
using DaldaVia.Data.Install;
using DaldaVia.Data.Localization.Default;

namespace DaldaVia.UI.Common.DataModel
{
    [Feature("7652B757-2084-4A0F-8864-32CDD242D3A3", "Update UserDetailRole Views")]
    public class UserDetailRoleViews
    {
        [Batch("6AEC0070-7284-424C-818C-16928B9CA700", BatchMode.Install, false)]
        public static void UpdateViewsUserDetailIsHidden(BatchParameters parameters)
        {
            EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_DefaultUserDetailRoleList");
            EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_UserDetailRoleForm");
            // Localizations are loaded after both definitions have been re-applied, then filled
            // and saved in one pass.
            var localizer = DefaultLocalizationManager.GetApplicationLocalizations(parameters.DataContext);

            GenericKeys.SetLocalizations(localizer);

            DefaultLocalizationManager.SaveDirtyApplicationLocalizations(parameters.DataContext, localizer);
        }

        [Batch("A251511B-7FF8-4FF1-AF04-B2B056C4EF88", BatchMode.Install, false)]
        public static void AddUserDetailRoleBackRefList(BatchParameters parameters)
        {
            EntityViewDefinitions.CreateUserDetailRoleBackRefList(parameters.Model);

            var localizer = DefaultLocalizationManager.GetApplicationLocalizations(parameters.DataContext);

            GenericKeys.SetLocalizations(localizer);
            // Both text sets go into the same localizer, so a single save below stores them
            // together.
            Localization.EntityViews.SetLocalizations(localizer);

            DefaultLocalizationManager.SaveDirtyApplicationLocalizations(parameters.DataContext, localizer);

            // Runs last, after the back-reference list has been created and its texts saved.
            EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_UserDetailForm");
        }

        public static BatchDelegate[] CreateBatches()
        {
            // The array order sets the order in which the installer receives the two batches.
            return new[] { 
                    new BatchDelegate(UpdateViewsUserDetailIsHidden),
                    new BatchDelegate(AddUserDetailRoleBackRefList) 
            };
        }
    }
}
