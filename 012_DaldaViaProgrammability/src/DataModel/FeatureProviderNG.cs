/*
 * Supplies the complete ordered list of data-model upgrade steps to whatever imports
 * IFeatureProvider through MEF. GetFeatures builds one Feature per step type, pairing the type
 * with the batch delegates from that same type's own CreateBatches, in the order the steps are
 * written. Once the list is complete, it is passed with the fixed ExistingFeatureLastId to
 * FixFeatureDependencies, and that same list is returned. No state is kept between calls, and
 * every call builds a fresh list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using DaldaVia.Data.Install;
using DaldaVia.UI.Common.DataModel;
using DaldaVia.UI.Common.Version;
using DaldaVia.UI.Version.Common;

namespace DaldaVia.Programmability.DataModel
{
    /// <summary>
    /// MEF exports this class under the IFeatureProvider contract, and the shared creation policy
    /// makes a container hand one instance to every importer. The class holds no instance state, so
    /// sharing it leaves each caller's result independent of the others.
    /// </summary>
    [Export(typeof(IFeatureProvider)), PartCreationPolicy(CreationPolicy.Shared)]
    public class FeatureProviderNG : IFeatureProvider
    {
        /// <summary>
        /// Fixed identifier whose only use is as the second argument to FixFeatureDependencies
        /// below. Being static readonly, it is parsed once for the type and is the same on every
        /// call. Changing it changes what FixFeatureDependencies receives for the whole list, not
        /// just for one step.
        /// </summary>
        private static readonly Guid ExistingFeatureLastId = Guid.Parse("C0F2EB32-2596-4B16-A9E5-936114CF5C35");

        #region IFeatureProvider Members

        /// <summary>
        /// Returns the upgrade steps in the order of the initializer below, from the 1.10 entries
        /// through the Version_1_80 entry. FixFeatureDependencies only sees the list after it is
        /// complete, so any ordering it relies on is the order written here. A new step therefore
        /// belongs at the end, and existing entries should keep their place.
        /// </summary>
        public IList<Feature> GetFeatures(FeatureProviderParameters parameters)
        {
            // Each entry calls CreateFeatureFromType with a step type and the result of that same
            // type's static CreateBatches, so both arguments must name one type. For example, the
            // last entry passes typeof(Version_1_80.Feature) together with the one-element array
            // holding Version_1_80.Feature.FeatureChanges. Every CreateBatches call runs each time
            // GetFeatures is called, before any dependency fixing. Some steps use types without a
            // Version_ prefix, such as UserDetailRole or SyncViews, and sit among the entries of
            // one version. The version comments only group the entries and have no effect on the
            // result.
            var featureList = new List<Feature>
                           {
                               // Features added in 1.10
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_10.DataModelI18N), Version_1_10.DataModelI18N.CreateBatches()),
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_10.AddBreakToWorkingTimeWeight), Version_1_10.AddBreakToWorkingTimeWeight.CreateBatches()),
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_10.MoveFormattingProfiles), Version_1_10.MoveFormattingProfiles.CreateBatches()),
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_10.UpdateWebSiteMenuItems), Version_1_10.UpdateWebSiteMenuItems.CreateBatches()),
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_10.UpdateTimesheetModuleNameFeature), Version_1_10.UpdateTimesheetModuleNameFeature.CreateBatches()),
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_10.UpdateUserManagementModule), Version_1_10.UpdateUserManagementModule.CreateBatches()),
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_10.LocalizeFormattingProfiles), Version_1_10.LocalizeFormattingProfiles.CreateBatches()),
                               FeatureProviderHelper.CreateFeatureFromType(typeof(UserDetailRole), UserDetailRole.CreateBatches()),
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_10.AddValidationRuleToTimeSheet), Version_1_10.AddValidationRuleToTimeSheet.CreateBatches()),
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_10.UpdateDefaultDisplayPropertyForOvertimeCorrection), Version_1_10.UpdateDefaultDisplayPropertyForOvertimeCorrection.CreateBatches()),
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_10.ImportDefinitionsHyperlink), Version_1_10.ImportDefinitionsHyperlink.CreateBatches()),
                               FeatureProviderHelper.CreateFeatureFromType(typeof(ImporterIsTestImport), ImporterIsTestImport.CreateBatches()),
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_10.RemoveDefaultRelationLists), Version_1_10.RemoveDefaultRelationLists.CreateBatches()),
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_10.AddDefaultValueForTemplateQuery), Version_1_10.AddDefaultValueForTemplateQuery.CreateBatches()),
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_10.UpdateDefaultFormExpressionForImportDefinition), Version_1_10.UpdateDefaultFormExpressionForImportDefinition.CreateBatches()),
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_10.AddPropertiesToFormattingProfile), Version_1_10.AddPropertiesToFormattingProfile.CreateBatches()),
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_10.UpdateExistingFormattingProfiles), Version_1_10.UpdateExistingFormattingProfiles.CreateBatches()),
                               // Features added in 1.16
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_16.Feature), Version_1_16.Feature.CreateBatches()),
                               // Features added in 1.17
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_17.Feature), Version_1_17.Feature.CreateBatches()),
                               // Features added in 1.18
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_18.Feature), Version_1_18.Feature.CreateBatches()),
                               // Features added in 1.20
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_20.Feature), Version_1_20.Feature.CreateBatches()),
                               // Features added in 1.22
                               FeatureProviderHelper.CreateFeatureFromType(typeof(EntityViewReport), EntityViewReport.CreateBatches()),
                               // Features added in 1.23
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_23.Feature), Version_1_23.Feature.CreateBatches()),
                               // Features added in 1.25
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_25.Feature), Version_1_25.Feature.CreateBatches()),
                               // Features added in 1.26
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_26.Feature), Version_1_26.Feature.CreateBatches()),
                               // Features added in 1.29
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_29.Feature), Version_1_29.Feature.CreateBatches()),
                               // Features added in 1.30
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_30.Feature), Version_1_30.Feature.CreateBatches()),
                               FeatureProviderHelper.CreateFeatureFromType(typeof(NullableImportDefinitionTemplateMimeType), NullableImportDefinitionTemplateMimeType.CreateBatches()),
                               // Features added in 1.31
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_31.Feature), Version_1_31.Feature.CreateBatches()),
                               FeatureProviderHelper.CreateFeatureFromType(typeof(UpdateImportViews), UpdateImportViews.CreateBatches()),
                               // Features added in 1.33
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_33.Feature), Version_1_33.Feature.CreateBatches()),
                               // Features added in 1.37
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_37.Feature), Version_1_37.Feature.CreateBatches()),
                               // Features added in 1.39
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_39.Feature), Version_1_39.Feature.CreateBatches()),
                               // Features added in 1.40
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_40.Feature), Version_1_40.Feature.CreateBatches()),
                               // Features added in 1.41
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_41.Feature), Version_1_41.Feature.CreateBatches()),
                               // Features added in 1.46
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_46.Feature), Version_1_46.Feature.CreateBatches()),
                               // Features added in 1.48
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_48.Feature), Version_1_48.Feature.CreateBatches()),
                               // Features added in 1.49
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_49.Feature), Version_1_49.Feature.CreateBatches()),
                               // Features added in 1.51
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_51.Feature), Version_1_51.Feature.CreateBatches()),
                               // Features added in 1.54
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_54.Feature), Version_1_54.Feature.CreateBatches()),
                               FeatureProviderHelper.CreateFeatureFromType(typeof(ImportStateUpdate), ImportStateUpdate.CreateBatches()),
                               FeatureProviderHelper.CreateFeatureFromType(typeof(GlobalSettings), GlobalSettings.CreateBatches()),
                               // Features added in 1.55
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_55.Feature), Version_1_55.Feature.CreateBatches()),
                               FeatureProviderHelper.CreateFeatureFromType(typeof(SyncViews), SyncViews.CreateBatches()),
                               // Features added in 1.59
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_59.Feature), Version_1_59.Feature.CreateBatches()),
                               // Features added in 1.61
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_61.Feature), Version_1_61.Feature.CreateBatches()),
                               // Features added in 1.65
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_65.Feature), Version_1_65.Feature.CreateBatches()),
                               // Features added in 1.66
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_66.Feature), Version_1_66.Feature.CreateBatches()),
                               FeatureProviderHelper.CreateFeatureFromType(typeof(CultureInfoSpecificRequired), CultureInfoSpecificRequired.CreateBatches()),
                               // Features added in 1.70
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_70.Feature), Version_1_70.Feature.CreateBatches()),
                               // Features added in 1.72
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_72.Feature), Version_1_72.Feature.CreateBatches()),
                               // Features added in 1.73
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_73.Feature), Version_1_73.Feature.CreateBatches()),
                               // Features added in 1.75
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_75.Feature), Version_1_75.Feature.CreateBatches()),
                               // Features added in 1.76
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_76.Feature), Version_1_76.Feature.CreateBatches()),
                               FeatureProviderHelper.CreateFeatureFromType(typeof(UserManagement), UserManagement.CreateBatches()),
                               FeatureProviderHelper.CreateFeatureFromType(typeof(UserDetail), UserDetail.CreateBatches()),
                               // Features added in 1.77
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_77.Feature), Version_1_77.Feature.CreateBatches()),
                               FeatureProviderHelper.CreateFeatureFromType(typeof(UserRolePermission), UserRolePermission.CreateBatches()),
                               FeatureProviderHelper.CreateFeatureFromType(typeof(PersistableColumnLayout), PersistableColumnLayout.CreateBatches()),
                               // Features added in 1.78
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_78.Feature), Version_1_78.Feature.CreateBatches()),
                               // Features added in 1.80
                               FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_80.Feature), Version_1_80.Feature.CreateBatches())
                            };

            // This runs only after every entry is in the list, so steps appended to the
            // initializer are included. It receives the same list object that is returned, so
            // whatever it adjusts is what the caller sees.
            FeatureProviderHelper.FixFeatureDependencies(featureList, ExistingFeatureLastId);
            // A new List is built on every call. A caller that adds, removes or reorders items
            // changes only its own list, not the result of later calls.
            return featureList;
        }

        #endregion
    }
}
