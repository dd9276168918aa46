/*
 * Builds the full list of installable features. Fourteen feature classes become Feature objects
 * through their batch lists, and the list is passed with a fixed Guid to FixFeatureDependencies.
 * After that, the features declared in an embedded XAML minimal model are appended. The
 * initializer order is the order the dependency step receives, and the minimal-model features are
 * added only after that step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xaml;

using DaldaVia.Data.Install;
using DaldaVia.UI.Common.Version;

namespace DaldaVia.UI.Common.DataModel
{
	public static class DefaultCoFXFeatures
	{
		/// <summary>
		/// Fixed Guid passed only to FixFeatureDependencies along with the feature list.
		/// </summary>
		private static readonly Guid ExistingFeatureLastId = Guid.Parse("C0F2EB32-2596-4B16-A9E5-936114CF5C35");
		public static IList<Feature> Get(FeatureProviderParameters parameters)
		{
			List<Feature> features = new List<Feature>()
			{
				FeatureProviderHelper.CreateFeatureFromType(typeof(UserDetailRole), UserDetailRole.CreateBatches()),
				FeatureProviderHelper.CreateFeatureFromType(typeof(DataModelI18N), DataModelI18N.CreateBatches()),
				FeatureProviderHelper.CreateFeatureFromType(typeof(ImporterIsTestImport), ImporterIsTestImport.CreateBatches()),
				FeatureProviderHelper.CreateFeatureFromType(typeof(NullableImportDefinitionTemplateMimeType), NullableImportDefinitionTemplateMimeType.CreateBatches()),
				FeatureProviderHelper.CreateFeatureFromType(typeof(UpdateImportViews), UpdateImportViews.CreateBatches()),
				FeatureProviderHelper.CreateFeatureFromType(typeof(EntityViewReport), EntityViewReport.CreateBatches()),
				FeatureProviderHelper.CreateFeatureFromType(typeof(UserDetailRoleViews), UserDetailRoleViews.CreateBatches()),
				FeatureProviderHelper.CreateFeatureFromType(typeof(ImportStateUpdate), ImportStateUpdate.CreateBatches()),
				FeatureProviderHelper.CreateFeatureFromType(typeof(GlobalSettings), GlobalSettings.CreateBatches()),
				FeatureProviderHelper.CreateFeatureFromType(typeof(CultureInfoSpecificRequired), CultureInfoSpecificRequired.CreateBatches()),
				FeatureProviderHelper.CreateFeatureFromType(typeof(UserManagement), UserManagement.CreateBatches()),
				FeatureProviderHelper.CreateFeatureFromType(typeof(UserDetail), UserDetail.CreateBatches()),
				FeatureProviderHelper.CreateFeatureFromType(typeof(UserRolePermission), UserRolePermission.CreateBatches()),
				FeatureProviderHelper.CreateFeatureFromType(typeof(PersistableColumnLayout), PersistableColumnLayout.CreateBatches()),
			};
			FeatureProviderHelper.FixFeatureDependencies(features, ExistingFeatureLastId);

			Type type = typeof(DefaultCoFXFeatures);
			System.Reflection.Assembly assembly = type.Assembly;
			// The resource name is the assembly's short name plus a fixed suffix, so an assembly
			// named Foo looks up Foo.DataModel.MinimalModel.xaml; renaming the assembly or moving
			// the file changes the name looked up.
			using (Stream stream = assembly.GetManifestResourceStream(assembly.GetName().Name + ".DataModel.MinimalModel.xaml"))
			{
				// If the loaded root is not an InstallationGroup, the as-cast gives null and
				// reading Components throws; OfType keeps only Feature components.
				features.AddRange((XamlServices.Load(stream) as InstallationGroup).Components.OfType<Feature>().ToList());
			}

			return features;
		}
	}
}
