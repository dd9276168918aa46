/*
 * Builds the list of features the installer applies for this module. Nine features are built from
 * classes that expose their install batches through CreateBatches. Their dependencies are then
 * linked, using ExistingFeatureLastId as the starting point. Finally, the features declared in an
 * embedded XAML resource are appended to the same list.
 */
namespace DaldaVia.UI.Common.DataModel
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Reflection;

  using DaldaVia.Data.Install;
  using DaldaVia.UI.Common.Version;

  public static class DefaultCoFXFeatures
  {
    /// <summary>
    /// Feature id passed to FixFeatureDependencies, which uses it as the anchor when linking the
    /// code-built features.
    /// </summary>
    private static readonly Guid ExistingFeatureLastId = Guid.Parse("C0F2EB32-2596-4B16-A9E5-936114CF5C35");

    public static IList<Feature> Get(FeatureProviderParameters parameters)
    {
      var templates = new List<Feature>();
      templates.Add(FeatureProviderHelper.CreateFeatureFromType(typeof(UserDetailRole), UserDetailRole.CreateBatches()));
      templates.Add(FeatureProviderHelper.CreateFeatureFromType(typeof(DataModelI18N), DataModelI18N.CreateBatches()));
      templates.Add(FeatureProviderHelper.CreateFeatureFromType(typeof(ImporterIsTestImport), ImporterIsTestImport.CreateBatches()));
      templates.Add(FeatureProviderHelper.CreateFeatureFromType(typeof(NullableImportDefinitionTemplateMimeType), NullableImportDefinitionTemplateMimeType.CreateBatches()));
      templates.Add(FeatureProviderHelper.CreateFeatureFromType(typeof(UpdateImportViews), UpdateImportViews.CreateBatches()));
      templates.Add(FeatureProviderHelper.CreateFeatureFromType(typeof(EntityViewReport), EntityViewReport.CreateBatches()));
      templates.Add(FeatureProviderHelper.CreateFeatureFromType(typeof(UserDetailRoleViews), UserDetailRoleViews.CreateBatches()));
      templates.Add(FeatureProviderHelper.CreateFeatureFromType(typeof(ImportStateUpdate), ImportStateUpdate.CreateBatches()));
      templates.Add(FeatureProviderHelper.CreateFeatureFromType(typeof(GlobalSettings), GlobalSettings.CreateBatches()));
      // Runs before the XAML features are appended, so only the nine features built above are
      // linked here.
      FeatureProviderHelper.FixFeatureDependencies(templates, ExistingFeatureLastId);
      Assembly assembly = typeof(DefaultCoFXFeatures).Assembly;
      // The resource name is the assembly name plus ".DataModel.MinimalModel.xaml".
      using (var installationGroupStream = assembly.GetManifestResourceStream(assembly.GetName().Name + ".DataModel.MinimalModel.xaml"))
      {
        // OfType keeps only Feature components of the loaded group and drops any other kind. These
        // features end up after the nine built in code.
        templates.AddRange((System.Xaml.XamlServices.Load(installationGroupStream) as InstallationGroup).Components.OfType<Feature>().ToList());
      }

      return templates;
    }
  }
}
