/*
 * Supplies the installer with the list of NG features, each built from a class and the batch
 * delegates that class's CreateBatches method returns. The class is exported under the
 * IFeatureProvider contract with a shared creation policy, so a MEF container that discovers it
 * hands out one instance per container. GetFeatures builds the whole list on every call. It then
 * passes the list, together with a fixed Guid, to FeatureProviderHelper.FixFeatureDependencies and
 * returns that same list object. The entries reach that call in the order they are written, so
 * moving an entry changes what the helper receives.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using DaldaVia.Data.Install;
using DaldaVia.UI.Common.Version;
using DaldaVia.UI.Version.Common;

namespace DaldaVia.Programmability.DataModel
{
	/// <summary>All new NG features.</summary>
	[Export(typeof(IFeatureProvider))]
	[PartCreationPolicy(CreationPolicy.Shared)]
	public class FeatureProviderNG : IFeatureProvider
	{
		/// <summary>
		/// Builds a fresh list on each call: every CreateBatches call runs again and yields a new
		/// delegate array, and each Feature object comes from CreateFeatureFromType rather than
		/// from anything cached in this class.
		/// </summary>
		public IList<Feature> GetFeatures(FeatureProviderParameters parameters)
		{
		    // Each entry names one class twice, once through typeof and once through its
		    // CreateBatches call. The two must refer to the same class, or the batches end up
		    // under another class's feature. Versioned entries run in ascending order of their
		    // namespace number, from Version_1_10 through Version_1_66, with unversioned
		    // UI.Common.DataModel types placed between them; appending after Version_1_66 keeps
		    // that order.
		    var features = new List<Feature>
		    {
		        FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_10.DataModelI18N), Version_1_10.DataModelI18N.CreateBatches() ),
                FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_10.AddBreakToWorkingTimeWeight), Version_1_10.AddBreakToWorkingTimeWeight.CreateBatches() ),
                FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_10.MoveFormattingProfiles), Version_1_10.MoveFormattingProfiles.CreateBatches() ),
                FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_10.UpdateWebSiteMenuItems), Version_1_10.UpdateWebSiteMenuItems.CreateBatches( ) ),
                FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_10.UpdateTimesheetModuleNameFeature), Version_1_10.UpdateTimesheetModuleNameFeature.CreateBatches( ) ),
                FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_10.UpdateUserManagementModule), Version_1_10.UpdateUserManagementModule.CreateBatches( ) ),
                FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_10.LocalizeFormattingProfiles), Version_1_10.LocalizeFormattingProfiles.CreateBatches( ) ),
                FeatureProviderHelper.CreateFeatureFromType(typeof(UI.Common.DataModel.UserDetailRole), UI.Common.DataModel.UserDetailRole.CreateBatches()),
                FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_10.AddValidationRuleToTimeSheet), Version_1_10.AddValidationRuleToTimeSheet.CreateBatches()),
                FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_10.UpdateDefaultDisplayPropertyForOvertimeCorrection), Version_1_10.UpdateDefaultDisplayPropertyForOvertimeCorrection.CreateBatches()),
                FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_10.ImportDefinitionsHyperlink), Version_1_10.ImportDefinitionsHyperlink.CreateBatches()),
                FeatureProviderHelper.CreateFeatureFromType(typeof(UI.Common.DataModel.ImporterIsTestImport), UI.Common.DataModel.ImporterIsTestImport.CreateBatches()),
                FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_10.RemoveDefaultRelationLists), Version_1_10.RemoveDefaultRelationLists.CreateBatches()),
                FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_10.AddDefaultValueForTemplateQuery), Version_1_10.AddDefaultValueForTemplateQuery.CreateBatches()),
                FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_10.UpdateDefaultFormExpressionForImportDefinition), Version_1_10.UpdateDefaultFormExpressionForImportDefinition.CreateBatches()),
                FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_10.AddPropertiesToFormattingProfile), Version_1_10.AddPropertiesToFormattingProfile.CreateBatches()),
                FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_10.UpdateExistingFormattingProfiles), Version_1_10.UpdateExistingFormattingProfiles.CreateBatches()),
                FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_16.Feature), Version_1_16.Feature.CreateBatches() ),
                FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_17.Feature), Version_1_17.Feature.CreateBatches() ),
                FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_18.Feature), Version_1_18.Feature.CreateBatches() ),
                FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_20.Feature), Version_1_20.Feature.CreateBatches() ),
                FeatureProviderHelper.CreateFeatureFromType(typeof(UI.Common.DataModel.EntityViewReport), UI.Common.DataModel.EntityViewReport.CreateBatches()),
                FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_23.Feature), Version_1_23.Feature.CreateBatches() ),
                FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_25.Feature), Version_1_25.Feature.CreateBatches() ),
                FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_26.Feature), Version_1_26.Feature.CreateBatches() ),
                FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_29.Feature), Version_1_29.Feature.CreateBatches()),
                FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_30.Feature), Version_1_30.Feature.CreateBatches()),
                FeatureProviderHelper.CreateFeatureFromType(typeof(UI.Common.DataModel.NullableImportDefinitionTemplateMimeType), UI.Common.DataModel.NullableImportDefinitionTemplateMimeType.CreateBatches()),
                FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_31.Feature), Version_1_31.Feature.CreateBatches()),
                FeatureProviderHelper.CreateFeatureFromType(typeof(UI.Common.DataModel.UpdateImportViews), UI.Common.DataModel.UpdateImportViews.CreateBatches()),
                FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_33.Feature), Version_1_33.Feature.CreateBatches()),
                FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_37.Feature), Version_1_37.Feature.CreateBatches()),
                FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_39.Feature), Version_1_39.Feature.CreateBatches()),
                FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_40.Feature), Version_1_40.Feature.CreateBatches()),
                FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_41.Feature), Version_1_41.Feature.CreateBatches()),
                FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_46.Feature), Version_1_46.Feature.CreateBatches()),
                FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_48.Feature), Version_1_48.Feature.CreateBatches()),
                FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_49.Feature), Version_1_49.Feature.CreateBatches()),
                FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_51.Feature), Version_1_51.Feature.CreateBatches()),
                FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_54.Feature), Version_1_54.Feature.CreateBatches()),
                FeatureProviderHelper.CreateFeatureFromType(typeof(UI.Common.DataModel.ImportStateUpdate), UI.Common.DataModel.ImportStateUpdate.CreateBatches()),
                FeatureProviderHelper.CreateFeatureFromType(typeof(UI.Common.DataModel.GlobalSettings), UI.Common.DataModel.GlobalSettings.CreateBatches()),
                FeatureProviderHelper.CreateFeatureFromType(typeof(Version_1_55.Feature), Version_1_55.Feature.CreateBatches()),
                FeatureProviderHelper.CreateFeatureFromType(typeof(UI.Common.DataModel.SyncViews), UI.Common.DataModel.SyncViews.CreateBatches()),
                FeatureProviderHelper.CreateFeatureFromType(typeof(DataModel.Version_1_59.Feature), DataModel.Version_1_59.Feature.CreateBatches()),
                FeatureProviderHelper.CreateFeatureFromType(typeof(DataModel.Version_1_61.Feature), DataModel.Version_1_61.Feature.CreateBatches()),
                FeatureProviderHelper.CreateFeatureFromType(typeof(DataModel.Version_1_65.Feature), DataModel.Version_1_65.Feature.CreateBatches()),
                FeatureProviderHelper.CreateFeatureFromType(typeof(DataModel.Version_1_66.Feature), DataModel.Version_1_66.Feature.CreateBatches())
            };
            // Runs only after every entry exists, so the helper sees the full set of features at
            // once. Whatever it changes is done on this list object, because this object is the
            // one returned next.
            FeatureProviderHelper.FixFeatureDependencies(features, ExistingFeatureLastId);
			return features;
		}

	    /// <summary>
	    /// Parsed once when the class is initialized. The literal must stay in a format Guid.Parse
	    /// accepts, since a FormatException here would fail type initialization and every later use
	    /// of the class. It is read only by the FixFeatureDependencies call in GetFeatures.
	    /// </summary>
	    private static readonly Guid ExistingFeatureLastId = Guid.Parse("C0F2EB32-2596-4B16-A9E5-936114CF5C35");
	}
}
