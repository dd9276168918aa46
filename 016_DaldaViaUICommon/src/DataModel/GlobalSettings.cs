/*
 * Adds an optional support e-mail address property to the existing APP_GlobalSettings entity in an
 * UpgradeOnce batch. Afterwards it refreshes the generic and entity localizations and saves the
 * changed entries.
 */
namespace DaldaVia.UI.Common.DataModel {
    using DaldaVia.Data.DataModel;
    using DaldaVia.Data.Install;
    using DaldaVia.Data.Localization.Default;
    using DaldaVia.UI.Common.DataModel.Localization;
    using DaldaVia.UI.Common.Version;
    
    [Feature("A48BD687-0095-4F75-930D-18274B1A8245", "GlobalSettings", false)]
    public class GlobalSettings {

      [Batch("B38EF038-5F79-47B2-A6FD-09A0B99E50B8", BatchMode.UpgradeOnce, false)]
      public static void AddSupportEmailAddress(BatchParameters parameters)
      {
        var model = parameters.Model;
        // Uses the indexer, so APP_GlobalSettings must already be in the model.
        var properties = model.Entities["APP_GlobalSettings"].Properties;
        // No existence check comes before this Add. The property is marked Ownership.Manual,
        // unlike the ApplicationSpecific elements in the other batches, and is given no
        // ElementGuid.
        properties.Add(new TextProperty { Name = "APP_SupportEmailAddress", MaxStorageSize = 100, IsNullable = true, InvariantFriendlyName = "Support E-Mail Address", Ownership = Ownership.Manual });
        var localizations = DefaultLocalizationManager.GetApplicationLocalizations(parameters.DataContext);
        GenericKeys.SetLocalizations(localizations);
        Entities.SetLocalizations(localizations);
        DefaultLocalizationManager.SaveDirtyApplicationLocalizations(parameters.DataContext, localizations);
      }

      public static BatchDelegate[] CreateBatches()
      {
        return new BatchDelegate[]
                 {
                   AddSupportEmailAddress
                 };
      }
    }
}
